/*
 * Protobuf-net contract for one account's header: a signed account number, a header string and a
 * description string. Unknown fields from the input are kept in the extension object, so they are
 * written back when the message is re-serialized.
 */
using System.ComponentModel;

namespace PropTradingProtocol;

using System.ComponentModel;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class AccountHeaderMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  /// <summary>
  /// ZigZag keeps negative values short on the wire; changing the data format or field number
  /// breaks compatibility with existing peers.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long accountNumber { get; set; }

  /// <summary>
  /// An empty string equals the DefaultValue and is not written; a reader that lacks the field gets
  /// "" from the initializer.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2)]
  [global::System.ComponentModel.DefaultValue("")]
  public string accountHeader { get; set; } = "";

  [global::ProtoBuf.ProtoMember(3)]
  [global::System.ComponentModel.DefaultValue("")]
  public string accountDescription { get; set; } = "";

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
