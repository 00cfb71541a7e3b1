/*
 * Login data with a Token and an OtpCode, both empty strings by default; it travels in
 * ClientRequestMsg.LoginReq.
 */
using System.ComponentModel;

namespace PropTradingProtocol;

using System.ComponentModel;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class LoginRequestMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  /// <summary>
  /// An empty value is not written, so a receiver cannot tell an empty token from a missing one.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1)]
  [global::System.ComponentModel.DefaultValue("")]

  public string Token { get; set; } = "";

  [global::ProtoBuf.ProtoMember(2)]
  [global::System.ComponentModel.DefaultValue("")]

  public string OtpCode { get; set; } = "";

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
