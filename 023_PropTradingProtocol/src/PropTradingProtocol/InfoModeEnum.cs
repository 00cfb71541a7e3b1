namespace PropTradingProtocol;

/// <summary>
/// What an InfoReqMsg asks for: the accounts, or the orders and positions. The numbers are not known; taken in the order of use.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public enum InfoModeEnum
{
  [global::ProtoBuf.ProtoEnum(Name = @"Account")]
  Account = 0,
  [global::ProtoBuf.ProtoEnum(Name = @"OrdAndPos")]
  OrdAndPos = 1
}
