/*
 * Defines protobuf-net message contracts for a user session exchange: a logon message with
 * credentials, client details and session options, a logoff message, a logged-off message with a
 * numeric reason, and a name/value pair. Each class keeps its data in private backing fields. Most
 * optional fields start as null and their getters return an empty string, false or zero instead.
 * Their ShouldSerialize and Reset methods let the serializer write only fields that were actually
 * assigned. Every message implements IExtensible, so fields the contract does not declare are kept
 * per instance. The classes share no state and need no particular call order.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

#pragma warning disable CS1591
#pragma warning disable CS0612
#pragma warning disable 1573
namespace UserSession2
{
  /// <summary>
  /// Name/value pair message whose two fields are both marked required, so the serializer always
  /// writes them. Their getters return the raw backing field, which stays null until assigned.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class EncodingParameter : global::ProtoBuf.IExtensible
  {
      private string _name;
      private string _value;
      
      /// <summary>
      /// The tag number, not the property name, identifies the field on the wire, so renumbering
      /// breaks exchange with peers built from the same schema.
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, Name=@"name", IsRequired = true)]
      public string Name
      {
          get { return _name; }
          set { _name = value; }
      }
      
      [global::ProtoBuf.ProtoMember(2, Name=@"value", IsRequired = true)]
      public string Value
      {
          get { return _value; }
          set { _value = value; }
      }
      /// <summary>
      /// Holds fields read from the wire that match no declared member, so they survive a decode
      /// and re-encode round trip; it stays null until such data or an extension is needed.
      /// </summary>
      private global::ProtoBuf.IExtension extensionObject;
      
      /// <summary>
      /// Delegates to the protobuf-net helper, which creates the extension store lazily only when
      /// createIfMissing is true.
      /// </summary>
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }
  
  [global::ProtoBuf.ProtoContract()]
  public class LoggedOff : global::ProtoBuf.IExtensible
  {
      /// <summary>
      /// Kept as a raw uint rather than the nested LogoffReason enum, so any number a peer sends
      /// decodes, including ones outside 1 to 4. Callers cast to compare, e.g. a received 2 gives
      /// (LoggedOff.LogoffReason)msg.logoff_reason == LogoffReasonRedirected.
      /// </summary>
      private uint _logoff_reason;
      private string _text_message = null;
      private string _redirect_url = null;
      
      /// <summary>
      /// Marked required, so it is written even while still 0, and 0 is not one of the enum's
      /// values.
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, IsRequired = true)]
      public uint logoff_reason
      {
          get { return _logoff_reason; }
          set { _logoff_reason = value; }
      }
      
      [global::ProtoBuf.ProtoMember(2, Name=@"text_message")]
      [global::System.ComponentModel.DefaultValue("")]
      public string TextMessage
      {
          // Reads as "" both when the field was absent and when an empty string was sent;
          // ShouldSerializeTextMessage is the only way to tell them apart.
          get { return _text_message ?? string.Empty; }
          set { _text_message = value; }
      }
      /// <summary>
      /// protobuf-net checks this method before writing, so the field is emitted only when the
      /// backing field is non-null; an explicitly assigned "" still counts as present.
      /// </summary>
      public bool ShouldSerializeTextMessage() => _text_message != null;
      /// <summary>
      /// Returns the field to its unset state, so it is omitted on the next write and reads back as
      /// "".
      /// </summary>
      public void ResetTextMessage() => _text_message = null;
      
      [global::ProtoBuf.ProtoMember(3, Name=@"redirect_url")]
      [global::System.ComponentModel.DefaultValue("")]
      public string RedirectUrl
      {
          // Same null-backed pattern as TextMessage: unset and empty both read as "".
          get { return _redirect_url ?? string.Empty; }
          set { _redirect_url = value; }
      }
      public bool ShouldSerializeRedirectUrl() => _redirect_url != null;
      public void ResetRedirectUrl() => _redirect_url = null;
      private global::ProtoBuf.IExtension extensionObject;
      
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      /// <summary>
      /// Named values 1 to 4 for logoff_reason; no property in this class has this enum as its
      /// type.
      /// </summary>
      [global::ProtoBuf.ProtoContract()]
      public enum LogoffReason
      {
            
          [global::ProtoBuf.ProtoEnum(Name=@"LOGOFF_REASON_BY_REQUEST")]
          LogoffReasonByRequest = 1,
            
          [global::ProtoBuf.ProtoEnum(Name=@"LOGOFF_REASON_REDIRECTED")]
          LogoffReasonRedirected = 2,
            
          [global::ProtoBuf.ProtoEnum(Name=@"LOGOFF_REASON_FORCED")]
          LogoffReasonForced = 3,
            
          [global::ProtoBuf.ProtoEnum(Name=@"LOGOFF_REASON_REASSIGNED")]
          LogoffReasonReassigned = 4
      }
  
  }
  
  /// <summary>
  /// Message with one optional text field. An instance with nothing assigned writes no fields at
  /// all, apart from any extension data.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class Logoff : global::ProtoBuf.IExtensible
  {
      private string _text_message = null;
      
      [global::ProtoBuf.ProtoMember(1, Name=@"text_message")]
      [global::System.ComponentModel.DefaultValue("")]
      public string TextMessage
      {
          get { return _text_message ?? string.Empty; }
          set { _text_message = value; }
      }
      public bool ShouldSerializeTextMessage() => _text_message != null;
      public void ResetTextMessage() => _text_message = null;
      private global::ProtoBuf.IExtension extensionObject;
      
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }
  
  /// <summary>
  /// Logon message in which every scalar except ClientVersion is optional and null-backed, so only
  /// assigned values go on the wire. Tag numbers do not follow declaration order: access_token is
  /// 14 and partner_token is 19, yet both sit right after password at 2.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class Logon : global::ProtoBuf.IExtensible
  {
      private string _user_name = null;
      private string _password = null;
      private string _access_token = null;
      private string _partner_token = null;
      private string _one_time_password = null;
      private string _private_label = null;
      private string _client_app_id = null;
      /// <summary>
      /// Unlike its neighbours this field has no null-to-empty fallback in its getter, so an
      /// unassigned ClientVersion reads back as null.
      /// </summary>
      private string _client_version;
      /// <summary>
      /// Nullable backing separates "not sent" from false. Setting DropConcurrentSession = false
      /// makes ShouldSerialize true and writes an explicit false, while leaving it unset writes
      /// nothing; both read back as false.
      /// </summary>
      private bool? _drop_concurrent_session = null;
      private uint? _max_collapsing_level = null;
      private uint? _protocol_version_minor = null;
      private uint? _protocol_version_major = null;
      /// <summary>
      /// Repeated field with no ShouldSerialize or Reset pair. It is null until assigned and holds
      /// raw uint values; the nested SessionSetting enum names 1 and 2.
      /// </summary>
      private uint[] _session_settings;
      private uint? _market_data_bandwidth = null;
      private string _dialect_id = null;
      private string _fingerprint = null;
      private string _operating_system = null;
      private string _browser = null;
      private string _device_model = null;
      
      [global::ProtoBuf.ProtoMember(1, Name=@"user_name")]
      [global::System.ComponentModel.DefaultValue("")]
      public string UserName
      {
          get { return _user_name ?? string.Empty; }
          set { _user_name = value; }
      }
      public bool ShouldSerializeUserName() => _user_name != null;
      public void ResetUserName() => _user_name = null;
      
      [global::ProtoBuf.ProtoMember(2, Name=@"password")]
      [global::System.ComponentModel.DefaultValue("")]
      public string Password
      {
          get { return _password ?? string.Empty; }
          set { _password = value; }
      }
      public bool ShouldSerializePassword() => _password != null;
      public void ResetPassword() => _password = null;
      
      [global::ProtoBuf.ProtoMember(14, Name=@"access_token")]
      [global::System.ComponentModel.DefaultValue("")]
      public string AccessToken
      {
          get { return _access_token ?? string.Empty; }
          set { _access_token = value; }
      }
      public bool ShouldSerializeAccessToken() => _access_token != null;
      public void ResetAccessToken() => _access_token = null;
      
      [global::ProtoBuf.ProtoMember(19, Name=@"partner_token")]
      [global::System.ComponentModel.DefaultValue("")]
      public string PartnerToken
      {
          get { return _partner_token ?? string.Empty; }
          set { _partner_token = value; }
      }
      public bool ShouldSerializePartnerToken() => _partner_token != null;
      public void ResetPartnerToken() => _partner_token = null;
      
      [global::ProtoBuf.ProtoMember(3, Name=@"one_time_password")]
      [global::System.ComponentModel.DefaultValue("")]
      public string OneTimePassword
      {
          get { return _one_time_password ?? string.Empty; }
          set { _one_time_password = value; }
      }
      public bool ShouldSerializeOneTimePassword() => _one_time_password != null;
      public void ResetOneTimePassword() => _one_time_password = null;
      
      [global::ProtoBuf.ProtoMember(4, Name=@"private_label")]
      [global::System.ComponentModel.DefaultValue("")]
      public string PrivateLabel
      {
          get { return _private_label ?? string.Empty; }
          set { _private_label = value; }
      }
      public bool ShouldSerializePrivateLabel() => _private_label != null;
      public void ResetPrivateLabel() => _private_label = null;
      
      [global::ProtoBuf.ProtoMember(5, Name=@"client_app_id")]
      [global::System.ComponentModel.DefaultValue("")]
      public string ClientAppId
      {
          get { return _client_app_id ?? string.Empty; }
          set { _client_app_id = value; }
      }
      public bool ShouldSerializeClientAppId() => _client_app_id != null;
      public void ResetClientAppId() => _client_app_id = null;
      
      [global::ProtoBuf.ProtoMember(6, Name=@"client_version", IsRequired = true)]
      public string ClientVersion
      {
          get { return _client_version; }
          set { _client_version = value; }
      }
      
      [global::ProtoBuf.ProtoMember(7, Name=@"drop_concurrent_session")]
      public bool DropConcurrentSession
      {
          // Returns false when unset, so read the flag together with
          // ShouldSerializeDropConcurrentSession if absence matters.
          get { return _drop_concurrent_session ?? default(bool); }
          set { _drop_concurrent_session = value; }
      }
      public bool ShouldSerializeDropConcurrentSession() => _drop_concurrent_session != null;
      public void ResetDropConcurrentSession() => _drop_concurrent_session = null;
      
      [global::ProtoBuf.ProtoMember(8, Name=@"max_collapsing_level")]
      public uint MaxCollapsingLevel
      {
          // Returns 0 both when unset and when 0 was sent; ShouldSerializeMaxCollapsingLevel
          // distinguishes them.
          get { return _max_collapsing_level ?? default(uint); }
          set { _max_collapsing_level = value; }
      }
      public bool ShouldSerializeMaxCollapsingLevel() => _max_collapsing_level != null;
      public void ResetMaxCollapsingLevel() => _max_collapsing_level = null;
      
      /// <summary>
      /// Minor is tag 9 and major is tag 10. Both read as 0 when absent, so a missing version and
      /// an explicit 0.0 look alike without the ShouldSerialize checks.
      /// </summary>
      [global::ProtoBuf.ProtoMember(9, Name=@"protocol_version_minor")]
      public uint ProtocolVersionMinor
      {
          get { return _protocol_version_minor ?? default(uint); }
          set { _protocol_version_minor = value; }
      }
      public bool ShouldSerializeProtocolVersionMinor() => _protocol_version_minor != null;
      public void ResetProtocolVersionMinor() => _protocol_version_minor = null;
      
      [global::ProtoBuf.ProtoMember(10, Name=@"protocol_version_major")]
      public uint ProtocolVersionMajor
      {
          get { return _protocol_version_major ?? default(uint); }
          set { _protocol_version_major = value; }
      }
      public bool ShouldSerializeProtocolVersionMajor() => _protocol_version_major != null;
      public void ResetProtocolVersionMajor() => _protocol_version_major = null;
      
      [global::ProtoBuf.ProtoMember(11, Name=@"session_settings")]
      public uint[] SessionSettings
      {
          // Hands out the stored array itself, so edits made through the returned reference change
          // this message.
          get { return _session_settings; }
          set { _session_settings = value; }
      }
      
      [global::ProtoBuf.ProtoMember(12, Name=@"market_data_bandwidth")]
      public uint MarketDataBandwidth
      {
          // Same pattern as the other optional numbers: 0 when unset, written only after
          // assignment.
          get { return _market_data_bandwidth ?? default(uint); }
          set { _market_data_bandwidth = value; }
      }
      public bool ShouldSerializeMarketDataBandwidth() => _market_data_bandwidth != null;
      public void ResetMarketDataBandwidth() => _market_data_bandwidth = null;
      
      [global::ProtoBuf.ProtoMember(13, Name=@"dialect_id")]
      [global::System.ComponentModel.DefaultValue("")]
      public string DialectId
      {
          // Null-backed string like the credential fields above: reads as "" when unset, written
          // only after assignment.
          get { return _dialect_id ?? string.Empty; }
          set { _dialect_id = value; }
      }
      public bool ShouldSerializeDialectId() => _dialect_id != null;
      public void ResetDialectId() => _dialect_id = null;
      
      [global::ProtoBuf.ProtoMember(15, Name=@"fingerprint")]
      [global::System.ComponentModel.DefaultValue("")]
      public string Fingerprint
      {
          get { return _fingerprint ?? string.Empty; }
          set { _fingerprint = value; }
      }
      public bool ShouldSerializeFingerprint() => _fingerprint != null;
      public void ResetFingerprint() => _fingerprint = null;
      
      [global::ProtoBuf.ProtoMember(16, Name=@"operating_system")]
      [global::System.ComponentModel.DefaultValue("")]
      public string OperatingSystem
      {
          get { return _operating_system ?? string.Empty; }
          set { _operating_system = value; }
      }
      public bool ShouldSerializeOperatingSystem() => _operating_system != null;
      public void ResetOperatingSystem() => _operating_system = null;
      
      [global::ProtoBuf.ProtoMember(17, Name=@"browser")]
      [global::System.ComponentModel.DefaultValue("")]
      public string Browser
      {
          get { return _browser ?? string.Empty; }
          set { _browser = value; }
      }
      public bool ShouldSerializeBrowser() => _browser != null;
      public void ResetBrowser() => _browser = null;
      
      [global::ProtoBuf.ProtoMember(18, Name=@"device_model")]
      [global::System.ComponentModel.DefaultValue("")]
      public string DeviceModel
      {
          get { return _device_model ?? string.Empty; }
          set { _device_model = value; }
      }
      public bool ShouldSerializeDeviceModel() => _device_model != null;
      public void ResetDeviceModel() => _device_model = null;
      /// <summary>
      /// Per-message store for undeclared fields, separate from the other message classes' stores.
      /// </summary>
      private global::ProtoBuf.IExtension extensionObject;
      
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      /// <summary>
      /// Named values for entries of SessionSettings; the array stores them as plain uints, so
      /// unknown numbers are kept as well.
      /// </summary>
      [global::ProtoBuf.ProtoContract()]
      public enum SessionSetting
      {
            
          [global::ProtoBuf.ProtoEnum(Name=@"SESSION_SETTING_ALLOW_SESSION_RESTORE")]
          SessionSettingAllowSessionRestore = 1,
            
          [global::ProtoBuf.ProtoEnum(Name=@"SESSION_SETTING_ALLOW_SESSION_JOIN")]
          SessionSettingAllowSessionJoin = 2
      }
  
  }
  
}

#pragma warning restore CS1591
#pragma warning restore CS0612
#pragma warning restore 1573
