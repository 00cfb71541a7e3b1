/*
 * Defines protobuf-net messages for modifying and reading named user attributes. Each request is
 * paired with a result through a request id, and ModifyUserAttributes ties attribute changes to a
 * chain order id and account. All of them share the UserAttribute item. Results carry a numeric
 * code, an optional text message and, for reads, the attributes returned. Optional values keep a
 * nullable backing, so unset differs from the default, and protobuf-net consults their
 * ShouldSerialize and Reset methods. Lists are created once and are read-only, so callers add
 * items to them rather than replacing them.
 */
namespace UserAttribute2;

using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class ModifyUserAttributeRequest : IExtensible
{
  /// <summary>
  /// Keeps unknown wire fields so they round-trip; every message below repeats this pattern.
  /// </summary>
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  /// <summary>
  /// Required, so it is written even when 0; ModifyUserAttributeResult has its own RequestId under
  /// the same field number.
  /// </summary>
  private uint _request_id;
  [global::ProtoBuf.ProtoMember(1, Name = @"request_id", IsRequired = true)]
  public uint RequestId
  {
    get => this._request_id;
    set => this._request_id = value;
  }
  /// <summary>
  /// Readonly and never null; protobuf-net adds decoded items to this same list, and an empty list
  /// puts nothing on the wire.
  /// </summary>
  private readonly List<UserAttribute> _user_attributes = new List<UserAttribute>();

  [global::ProtoBuf.ProtoMember(2, Name = @"user_attributes")]
  public List<UserAttribute> UserAttributes => this._user_attributes;
}

[global::ProtoBuf.ProtoContract()]
public class ModifyUserAttributeResult : IExtensible
{
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  /// <summary>
  /// Named values for result_code: 0 for success and 101 to 103 for the failures listed;
  /// result_code is a plain uint, so it must be cast to compare it with these members.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public enum ResultCode
  {
    [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_SUCCESS")]
    ResultCodeSuccess = 0,
    [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_FAILURE")]
    ResultCodeFailure = 101,
    [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_REQUEST_RATE_LIMIT_VIOLATION")]
    ResultCodeRequestRateLimitViolation = 102,
    [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_STORAGE_SPACE_LIMIT_VIOLATION")]
    ResultCodeStorageSpaceLimitViolation = 103,
  }

  private uint _request_id;
  [global::ProtoBuf.ProtoMember(1, Name = @"request_id", IsRequired = true)]
  public uint RequestId
  {
    get => this._request_id;
    set => this._request_id = value;
  }

  private uint _result_code;
  /// <summary>
  /// Required, so a success code of 0 is still written.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2, IsRequired = true)]
  public uint result_code
  {
    get => this._result_code;
    set => this._result_code = value;
  }

  private string _text_message;
  [global::ProtoBuf.ProtoMember(3, Name = @"text_message")]
  [global::System.ComponentModel.DefaultValue("")]
  public string TextMessage
  {
    // Unset reads as an empty string; ShouldSerializeTextMessage tests the backing field, so
    // assigning "" counts as set until ResetTextMessage clears it.
    get => this._text_message ?? string.Empty;
    set => this._text_message = value;
  }
  public bool ShouldSerializeTextMessage() => this._text_message != null;
  public void ResetTextMessage() => this._text_message = null;
}

[global::ProtoBuf.ProtoContract()]
public class ModifyUserAttributes : IExtensible
{
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  /// <summary>
  /// A required string with no null fallback: the getter returns null until a value is assigned.
  /// </summary>
  private string _chain_order_id;
  [global::ProtoBuf.ProtoMember(1, Name = @"chain_order_id", IsRequired = true)]
  public string ChainOrderId
  {
    get => this._chain_order_id;
    set => this._chain_order_id = value;
  }

  private int _account_id;
  /// <summary>
  /// ZigZag keeps negative account ids short instead of taking ten bytes as a plain varint.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2, Name = @"account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = true)]
  public int AccountId
  {
    get => this._account_id;
    set => this._account_id = value;
  }
  private readonly List<UserAttribute> _user_attributes = new List<UserAttribute>();

  [global::ProtoBuf.ProtoMember(3, Name = @"user_attributes")]
  public List<UserAttribute> UserAttributes => this._user_attributes;

  private bool? _is_checked;

  [global::ProtoBuf.ProtoMember(4, Name = @"is_checked")]
  public bool IsChecked
  {
    // Unset reads as false; only an assigned value, false included, makes ShouldSerializeIsChecked
    // return true.
    get => this._is_checked ?? default(bool);
    set => this._is_checked = value;
  }
  public bool ShouldSerializeIsChecked() => this._is_checked != null;
  public void ResetIsChecked() => this._is_checked = null;
}

[global::ProtoBuf.ProtoContract()]
public class ReadUserAttributeRequest : IExtensible
{
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  private uint _request_id;
  [global::ProtoBuf.ProtoMember(1, Name = @"request_id", IsRequired = true)]
  public uint RequestId
  {
    get => this._request_id;
    set => this._request_id = value;
  }
  /// <summary>
  /// Starts empty, and decoding appends the names to it.
  /// </summary>
  private readonly List<string> _attribute_names = new List<string>();

  [global::ProtoBuf.ProtoMember(2, Name = @"attribute_names")]
  public List<string> AttributeNames => this._attribute_names;
}

[global::ProtoBuf.ProtoContract()]
public class ReadUserAttributeResult : IExtensible
{
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  /// <summary>
  /// Same codes as the modify result, except 103, which appears only there.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public enum ResultCode
  {
    [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_SUCCESS")]
    ResultCodeSuccess = 0,
    [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_FAILURE")]
    ResultCodeFailure = 101,
    [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_REQUEST_RATE_LIMIT_VIOLATION")]
    ResultCodeRequestRateLimitViolation = 102,
  }

  private uint _request_id;
  [global::ProtoBuf.ProtoMember(1, Name = @"request_id", IsRequired = true)]
  public uint RequestId
  {
    get => this._request_id;
    set => this._request_id = value;
  }

  private uint _result_code;
  [global::ProtoBuf.ProtoMember(2, IsRequired = true)]
  public uint result_code
  {
    get => this._result_code;
    set => this._result_code = value;
  }
  /// <summary>
  /// Decoding fills this one list with the attributes returned.
  /// </summary>
  private readonly List<UserAttribute> _user_attributes = new List<UserAttribute>();

  [global::ProtoBuf.ProtoMember(3, Name = @"user_attributes")]
  public List<UserAttribute> UserAttributes => this._user_attributes;

  private string _text_message;
  [global::ProtoBuf.ProtoMember(4, Name = @"text_message")]
  [global::System.ComponentModel.DefaultValue("")]
  public string TextMessage
  {
    get => this._text_message ?? string.Empty;
    set => this._text_message = value;
  }
  public bool ShouldSerializeTextMessage() => this._text_message != null;
  public void ResetTextMessage() => this._text_message = null;
}

[global::ProtoBuf.ProtoContract()]
public class UserAttribute : IExtensible
{
  private IExtension extensionObject;
  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  private string _name;
  [global::ProtoBuf.ProtoMember(1, Name = @"name", IsRequired = true)]
  public string Name
  {
    // Returns null until assigned, unlike Value, which falls back to an empty string.
    get => this._name;
    set => this._name = value;
  }

  private string _value;
  [global::ProtoBuf.ProtoMember(2, Name = @"value")]
  [global::System.ComponentModel.DefaultValue("")]
  public string Value
  {
    get => this._value ?? string.Empty;
    set => this._value = value;
  }
  /// <summary>
  /// True once any value, "" included, is assigned; ResetValue makes Value read as "" and count as
  /// unset again.
  /// </summary>
  public bool ShouldSerializeValue() => this._value != null;
  public void ResetValue() => this._value = null;

  private bool? _deleted;

  [global::ProtoBuf.ProtoMember(3, Name = @"deleted")]
  public bool Deleted
  {
    // Unset and false both read as false; only ShouldSerializeDeleted tells them apart.
    get => this._deleted ?? default(bool);
    set => this._deleted = value;
  }
  public bool ShouldSerializeDeleted() => this._deleted != null;
  public void ResetDeleted() => this._deleted = null;
}
