/*
 * Login result with a Success flag and a Reason text, whose schema names are set in lower case.
 */
using System.ComponentModel;

namespace PropTradingProtocol;

using System.ComponentModel;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class LoginResponseMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  /// <summary>
  /// False is the default, so it can be left off the wire; a message without field 1 also reads as
  /// false.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, Name = @"success")]
  public bool Success { get; set; }

  [global::ProtoBuf.ProtoMember(2, Name = @"reason")]
  [global::System.ComponentModel.DefaultValue("")]
  public string Reason { get; set; } = "";

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
