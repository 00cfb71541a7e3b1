/*
 * Daily P&L answer: the contract, account and request id it relates to, a feed symbol, and two
 * figures, DailyPl and DailyNetPl, as doubles.
 */
using System.ComponentModel;

namespace PropTradingProtocol;

using System.ComponentModel;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class DailyPlRespMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;
  [global::ProtoBuf.ProtoMember(1, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long ContractId { get; set; }

  [global::ProtoBuf.ProtoMember(2, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long AccNumber { get; set; }

  [global::ProtoBuf.ProtoMember(3)]

  public double DailyPl { get; set; }

  [global::ProtoBuf.ProtoMember(4)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FeedSymbol { get; set; } = "";

  /// <summary>
  /// Uses the same ZigZag encoding as RequestId in DailyPlReqMsg.
  /// </summary>
  [global::ProtoBuf.ProtoMember(5, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long RequestId { get; set; }

  /// <summary>
  /// Field numbers, not declaration order, fix the wire layout, so any new field needs a new
  /// number.
  /// </summary>
  [global::ProtoBuf.ProtoMember(6)]

  public double DailyNetPl { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
