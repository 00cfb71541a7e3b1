using System.ComponentModel;

namespace PropTradingProtocol;

using System.Collections.Generic;
using System.ComponentModel;

using ProtoBuf;

/// <summary>
/// Envelope for every server message. Each kind sits under its own tag; the repeated ones are lists that are never null, but for BalanceInfoes, which stays null when a message carries no balance, as the connector reads it. Written from the connector's calls; the tag numbers are not known and are taken in the order the fields are used.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class ServerResponseMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]
  public LoginResponseMsg? LoginMsg { get; set; }

  [global::ProtoBuf.ProtoMember(2)]
  public PingMsg? Pong { get; set; }

  [global::ProtoBuf.ProtoMember(3)]
  public LoggedOffMsg? LoggedOff { get; set; }

  [global::ProtoBuf.ProtoMember(4)]
  public InfoRespMsg? InfoMsg { get; set; }

  [global::ProtoBuf.ProtoMember(5, Name = @"BalanceInfo")]
  public List<BalanceMsg>? BalanceInfoes { get; set; }

  [global::ProtoBuf.ProtoMember(6, Name = @"DailyPl")]
  public List<DailyPlRespMsg> DailyPls { get; } = new List<DailyPlRespMsg>();

  [global::ProtoBuf.ProtoMember(7)]
  public ContractRespMsg? ContractMsg { get; set; }

  [global::ProtoBuf.ProtoMember(8, Name = @"OrderInfo")]
  public List<OrderInfoMsg> OrderInfoes { get; } = new List<OrderInfoMsg>();

  [global::ProtoBuf.ProtoMember(9)]
  public SymbolLookupRespMsg? SymbolLookup { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
