/*
 * Describes one contract: name, symbol, exchange and description strings, tick size and tick value
 * as doubles, a ZigZag-encoded margin, commission settings, a stock flag and a feed symbol.
 * ContractRespMsg carries it as contractInfo.
 */
using System.ComponentModel;

namespace PropTradingProtocol;

using System.ComponentModel;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class ContractInfoMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  /// <summary>
  /// Each string member equals its DefaultValue when empty, so empty strings are skipped on write
  /// and read back as "" from the initializer.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1)]
  [global::System.ComponentModel.DefaultValue("")]
  public string ContractName { get; set; } = "";

  [global::ProtoBuf.ProtoMember(2)]
  [global::System.ComponentModel.DefaultValue("")]
  public string Symbol { get; set; } = "";

  [global::ProtoBuf.ProtoMember(3)]
  [global::System.ComponentModel.DefaultValue("")]
  public string Exchange { get; set; } = "";

  [global::ProtoBuf.ProtoMember(4)]
  [global::System.ComponentModel.DefaultValue("")]
  public string Description { get; set; } = "";

  [global::ProtoBuf.ProtoMember(5)]

  public double TickSize { get; set; }

  [global::ProtoBuf.ProtoMember(6)]

  public double TickValue { get; set; }

  /// <summary>
  /// Margin is a whole-number long, unlike the other amounts here, which are doubles.
  /// </summary>
  [global::ProtoBuf.ProtoMember(7, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long Margin { get; set; }

  [global::ProtoBuf.ProtoMember(8)]

  public double OrderCommission { get; set; }

  [global::ProtoBuf.ProtoMember(9)]

  public bool IsCommissionPerContract { get; set; }

  [global::ProtoBuf.ProtoMember(10)]

  public bool IsStock { get; set; }

  /// <summary>
  /// Matches the FeedSymbol field in ContractReqMsg and ContractRespMsg, though it sits under field
  /// number 11 here rather than 1.
  /// </summary>
  [global::ProtoBuf.ProtoMember(11)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FeedSymbol { get; set; } = "";

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
