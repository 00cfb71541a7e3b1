/*
 * Asks for a contract's details by feed symbol, symbol category and contract id; ContractRespMsg
 * repeats these three fields under the same numbers and adds the contract info.
 */
using System.ComponentModel;

namespace PropTradingProtocol;

using System.ComponentModel;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class ContractReqMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;
  [global::ProtoBuf.ProtoMember(1)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FeedSymbol { get; set; } = "";

  /// <summary>
  /// Encoded on the wire as the enum's underlying integer.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2)]

  public SymbolCategoryEnum Category { get; set; }

  [global::ProtoBuf.ProtoMember(3, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long ContractId { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
