/*
 * Protobuf-net message carrying a balance as a double, the account number it belongs to and a
 * description; field numbers 1 to 3 fix the wire layout, so renumbering breaks existing readers.
 */
using System.ComponentModel;

namespace PropTradingProtocol;



using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class BalanceMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]

  public double Value { get; set; }

  /// <summary>
  /// ZigZag-encoded, which keeps negative numbers compact.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long AccNumber { get; set; }

  [global::ProtoBuf.ProtoMember(3)]
  [global::System.ComponentModel.DefaultValue("")]
  public string Description { get; set; } = "";

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
