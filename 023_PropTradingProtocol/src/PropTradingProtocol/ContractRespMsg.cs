/*
 * Reply to ContractReqMsg: fields 1 to 3 mirror that request's feed symbol, category and contract
 * id, and field 4 carries the contract details.
 */
using System.ComponentModel;

namespace PropTradingProtocol;

using System.ComponentModel;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class ContractRespMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FeedSymbol { get; set; } = "";

  [global::ProtoBuf.ProtoMember(2)]

  public SymbolCategoryEnum Category { get; set; }

  [global::ProtoBuf.ProtoMember(3, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long ContractId { get; set; }

  /// <summary>
  /// Stays null when field 4 is absent from the input, so readers must check it before use.
  /// </summary>
  [global::ProtoBuf.ProtoMember(4)]

  public ContractInfoMsg? contractInfo { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
