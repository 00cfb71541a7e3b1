/*
 * Information request with a single InfoModeEnum Mode field.
 */
namespace PropTradingProtocol;



using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class InfoReqMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;
  /// <summary>
  /// Name sets only the schema name "mode"; field number 1 decides the wire layout.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, Name = @"mode")]

  public InfoModeEnum Mode { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
