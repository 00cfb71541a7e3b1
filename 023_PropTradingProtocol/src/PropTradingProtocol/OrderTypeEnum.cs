namespace PropTradingProtocol;

/// <summary>
/// Order type of OrderInsertMsg. The numbers are not known; taken in the order the connector maps them.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public enum OrderTypeEnum
{
  [global::ProtoBuf.ProtoEnum(Name = @"Limit")]
  Limit = 0,
  [global::ProtoBuf.ProtoEnum(Name = @"Market")]
  Market = 1,
  [global::ProtoBuf.ProtoEnum(Name = @"Stop")]
  Stop = 2,
  [global::ProtoBuf.ProtoEnum(Name = @"StopLimit")]
  StopLimit = 3
}
