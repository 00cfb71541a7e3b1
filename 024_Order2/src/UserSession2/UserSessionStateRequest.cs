/*
 * Carries a single required session token, field 1 named session_token, in a protobuf-net message
 * asking for a session's state; fields the contract does not declare are kept in a lazily created
 * extension object.
 */
using ProtoBuf;

namespace UserSession2
{
  /// <summary>
  ///  Returns the current state of the user session
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class UserSessionStateRequest : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Session token
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"session_token")]
    public string SessionToken
    {
      get { return __pbn__SessionToken; }
      set { __pbn__SessionToken = value; }
    }
    private string __pbn__SessionToken;

    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// protobuf-net calls this to reach unknown-field storage, which is only allocated when
    /// createIfMissing is true.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }
}
