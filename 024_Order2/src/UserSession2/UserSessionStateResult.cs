/*
 * Describes the protobuf-net reply to a session state request: the echoed session token and a
 * numeric result code are always written, while user ID and username are optional. Each optional
 * field is backed by a nullable or null-able field, so absence can be told apart from a default
 * value. A ShouldSerialize method per optional field lets protobuf-net skip unset fields, and a
 * matching Reset method returns the field to absent. The nested ResultCode enum lists the known
 * code values, but result_code is stored as a plain uint.
 */
using System.ComponentModel;
using ProtoBuf;

namespace UserSession2
{
  /// <summary>
  /// Result of the user session state request.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class UserSessionStateResult : global::ProtoBuf.IExtensible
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

    /// <summary>
    /// Result code
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true)]
    public uint result_code
    {
      get { return __pbn__result_code; }
      set { __pbn__result_code = value; }
    }
    private uint __pbn__result_code;
    
    /// <summary>
    /// Internal user ID
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"user_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int UserId
    {
      // An absent user ID reads as 0, so callers must check ShouldSerializeUserId to tell a real 0
      // from no value; ZigZag encoding keeps small negatives short, for example -1 is written as
      // 1.
      get { return __pbn__UserId ?? default(int); }
      set { __pbn__UserId = value; }
    }
    /// <summary>
    /// protobuf-net writes field 3 only when this returns true, meaning after any set, including a
    /// set to 0.
    /// </summary>
    public bool ShouldSerializeUserId() => __pbn__UserId != null;
    public void ResetUserId() => __pbn__UserId = null;
    private int? __pbn__UserId;
    
    /// <summary>
    /// Username
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"username")]
    [global::System.ComponentModel.DefaultValue("")]
    public string Username
    {
      // An unset username reads as an empty string, yet it is still left out on serialization
      // because the backing field stays null.
      get { return __pbn__Username ?? string.Empty; }
      set { __pbn__Username = value; }
    }
    public bool ShouldSerializeUsername() => __pbn__Username != null;
    public void ResetUsername() => __pbn__Username = null;
    private string __pbn__Username;

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    /// <summary>
    /// Since result_code is a uint, a received value such as 102 has to be cast to compare with
    /// ResultCodeUnknownSession; values outside this list are not rejected.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum ResultCode
    {
      [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_SUCCESS")]
      ResultCodeSuccess = 0,
      [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_FAILURE")]
      ResultCodeFailure = 101,
      [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_UNKNOWN_SESSION")]
      ResultCodeUnknownSession = 102,
      [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_ACCESS_DENIED")]
      ResultCodeAccessDenied = 103
    }

  }
}
