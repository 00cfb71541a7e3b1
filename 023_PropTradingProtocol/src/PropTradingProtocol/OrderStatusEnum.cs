namespace PropTradingProtocol;

/// <summary>
/// State of an order in OrderInfoMsg. The numbers are not known; taken in the order of an order's life.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public enum OrderStatusEnum
{
  [global::ProtoBuf.ProtoEnum(Name = @"Active")]
  Active = 0,
  [global::ProtoBuf.ProtoEnum(Name = @"Filled")]
  Filled = 1,
  [global::ProtoBuf.ProtoEnum(Name = @"Cancelled")]
  Cancelled = 2,
  [global::ProtoBuf.ProtoEnum(Name = @"Rejected")]
  Rejected = 3
}
