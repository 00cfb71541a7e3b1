/*
 * Reports the outcome for a subscription id as a protobuf-net message. It holds a required id and
 * a numeric status code plus an optional text message, and a nested StatusCode enum names the
 * known codes.
 */
using System.ComponentModel;

namespace TradeRouting2 {
  [global::ProtoBuf.ProtoContract()]
  public class TradeSubscriptionStatus : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"id")]
    public uint Id { get; set; }
    /// <summary>
    /// Stored as a plain uint, so codes outside StatusCode pass through unchanged. The enum's named
    /// values are 0 and 1, then 101 to 104.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"status_code")]
    public uint status_code { get; set; }
    /// <summary>
    /// ShouldSerializeTextMessage checks this backing field, so an explicit empty string is written
    /// while an unset message is omitted. The getter returns an empty string in both cases.
    /// </summary>
    private string _text_message;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [DefaultValue("")]
    public string TextMessage {
      get { return _text_message ?? string.Empty; }
      set { _text_message = value; }
    }
    public bool ShouldSerializeTextMessage() => _text_message != null;
    public void ResetTextMessage() => _text_message = null;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [global::ProtoBuf.ProtoContract()]
    public enum StatusCode {      
      [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUCCESS")]
      StatusCodeSuccess = 0,
      [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_DISCONNECTED")]
      StatusCodeDisconnected = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_FAILURE")]
      StatusCodeFailure = 101,
      [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUBSCRIPTION_LIMIT_VIOLATION")]
      StatusCodeSubscriptionLimitViolation = 102,
      [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_INVALID_PUBLICATION_ID")]
      StatusCodeInvalidPublicationId = 103,
      [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUBSCRIBED_ACCOUNTS_LIMIT_VIOLATION")]
      StatusCodeSubscribedAccountsLimitViolation = 104,
    }

  }
}
