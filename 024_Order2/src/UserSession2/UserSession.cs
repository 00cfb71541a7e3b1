/*
 * Defines protobuf-net message contracts for a session exchange: a Ping and a Pong that carries
 * its time fields, a RestoreOrJoinSession request with its result, a request and result for the
 * collapsing level, and a UserMessage. Every class follows one pattern. Required fields are plain
 * backing fields that are written each time. Optional fields keep null as "absent", and their
 * getters return an empty string or zero instead. Each optional field is paired with
 * ShouldSerializeX and ResetX methods, which protobuf-net finds by naming convention. Every class
 * implements IExtensible, so fields with unknown tags are kept through a read and re-write.
 */
using System.ComponentModel;
using global::ProtoBuf;

namespace UserSession2;

/// <summary>
/// Holds an optional token and a required timestamp. Tag numbers 1 and 2 match Pong's first two
/// fields, so both messages share that wire layout.
/// </summary>
[ProtoContract()]
public class Ping : IExtensible
{
    [global::ProtoBuf.ProtoMember(1, Name = "token")]
    [System.ComponentModel.DefaultValue("")]
    public string Token
    {
        // Reading never returns null: an unset token reads as an empty string. Use
        // ShouldSerializeToken rather than the getter to tell "unset" from "set to empty".
        get => token ?? string.Empty;
        set => token = value;
    }
    public bool ShouldSerializeToken()
    {
        // Presence means null versus non-null, so an empty string that was assigned on purpose is
        // still written.
        return token != null;
    }
    
    public void ResetToken()
    {
        // Setting the backing field to null makes the field absent again; assigning an empty
        // string through the setter would not.
        token = null;
    }
    
    /// <summary>
    /// IsRequired puts the value on the wire even when it is zero. ZigZag maps signed values to
    /// unsigned ones before varint encoding, so small negatives stay short: 0 becomes 0, -1 becomes
    /// 1, 1 becomes 2 and -2 becomes 3.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "ping_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long PingUtcTime
    {
        get => pingUtcTime;
        set => pingUtcTime = value;
    }

    /// <summary>
    /// Holds wire fields that this contract has no member for; the extension helper below creates
    /// it lazily.
    /// </summary>
    private ProtoBuf.IExtension extensionObject;
    private string token;
    private long pingUtcTime;
    /// <summary>
    /// With createIfMissing false, the helper leaves the store unallocated when no unknown fields
    /// were read. With true, it allocates the store into extensionObject by reference.
    /// </summary>
    ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}

/// <summary>
/// Same token and ping-time tags as Ping, plus a required pong time under tag 3.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class Pong : global::ProtoBuf.IExtensible
{
    [global::ProtoBuf.ProtoMember(1, Name = "token")]
    [global::System.ComponentModel.DefaultValue("")]
    public string Token
    {
        get => token ?? string.Empty;
        set => token = value;
    }
    public bool ShouldSerializeToken()
    {
        return token != null;
    }

    public void ResetToken()
    {
        token = null;
    }

    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "ping_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long PingUtcTime
    {
        get => pingUtcTime;
        set => pingUtcTime = value;
    }

    /// <summary>
    /// Also ZigZag-encoded and required, so a zero time is still written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = "pong_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long PongUtcTime
    {
        get => pongUtcTime;
        set => pongUtcTime = value;
    }

    private global::ProtoBuf.IExtension extensionObject;
    private string token;
    private long pingUtcTime;
    private long pongUtcTime;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

}

/// <summary>
/// Only SessionToken is required; the other six fields are optional and use null as absent.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class RestoreOrJoinSession : global::ProtoBuf.IExtensible
{
    /// <summary>
    /// Unlike the optional strings, this getter has no null fallback, so it returns null until a
    /// value is assigned or read.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "session_token")]
    public string SessionToken
    {
        get => sessionToken;
        set => sessionToken = value;
    }

    [global::ProtoBuf.ProtoMember(2, Name = "private_label")]
    [global::System.ComponentModel.DefaultValue("")]
    public string PrivateLabel
    {
        get => privateLabel ?? string.Empty;
        set => privateLabel = value;
    }
    public bool ShouldSerializePrivateLabel() => this.privateLabel != null;
    public void ResetPrivateLabel() => this.privateLabel = null;

    [global::ProtoBuf.ProtoMember(3, Name = "client_app_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string ClientAppId
    {
        get => clientAppId ?? string.Empty;
        set => clientAppId = value;
    }
    public bool ShouldSerializeClientAppId()
    {
        return clientAppId != null;
    }
    
    public void ResetClientAppId()
    {
        clientAppId = null;
    }

    [global::ProtoBuf.ProtoMember(4, Name = "max_collapsing_level")]
    public uint MaxCollapsingLevel
    {
        // An unset level reads as 0. An explicit 0 looks the same through the getter and differs
        // only through ShouldSerializeMaxCollapsingLevel.
        get => maxCollapsingLevel ?? default;
        set => maxCollapsingLevel = value;
    }

    /// <summary>
    /// Same presence pattern in expression-bodied form: a nullable uint counts as absent only while
    /// it holds null.
    /// </summary>
    public bool ShouldSerializeMaxCollapsingLevel() => this.maxCollapsingLevel != null;
    public void ResetMaxCollapsingLevel() => this.maxCollapsingLevel = null;

    /// <summary>
    /// Minor uses tag 5 and major uses tag 6; the wire tags, not the order of the properties,
    /// define the format.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, Name = "protocol_version_minor")]
    public uint ProtocolVersionMinor
    {
        get => this.protocolVersionMinor ?? default;
        set => this.protocolVersionMinor = value;
    }
    public bool ShouldSerializeProtocolVersionMinor() => this.protocolVersionMinor != null;
    public void ResetProtocolVersionMinor() => this.protocolVersionMinor = null;

    [global::ProtoBuf.ProtoMember(6, Name = "protocol_version_major")]
    public uint ProtocolVersionMajor
    {
        get => this.protocolVersionMajor ?? default;
        set => this.protocolVersionMajor = value;
    }

    public bool ShouldSerializeProtocolVersionMajor() => this.protocolVersionMajor != null;
    public void ResetProtocolVersionMajor() => this.protocolVersionMajor = null;

    [global::ProtoBuf.ProtoMember(7, Name = "market_data_bandwidth")]
    public uint MarketDataBandwidth
    {
        get => this.marketDataBandwidth ?? default;
        set => this.marketDataBandwidth = value;
    }
    public bool ShouldSerializeMarketDataBandwidth() => this.marketDataBandwidth != null;
    public void ResetMarketDataBandwidth() => this.marketDataBandwidth = null;

    private global::ProtoBuf.IExtension extensionObject;
    private string sessionToken;
    private string privateLabel;
    private string clientAppId;
    private uint? maxCollapsingLevel;
    private uint? protocolVersionMinor;
    private uint? protocolVersionMajor;
    private uint? marketDataBandwidth;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}

/// <summary>
/// Answer to RestoreOrJoinSession: a required result code, base time and server time, with an
/// optional text message, dialect and inactivity timeout.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class RestoreOrJoinSessionResult : global::ProtoBuf.IExtensible
{
    /// <summary>
    /// Stored as a raw uint rather than the nested ResultCode enum, so any number from the wire is
    /// kept. Compare by casting: for 101, (ResultCode)result_code equals
    /// ResultCode.ResultCodeUnknownSession.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name = "result_code")]
    public uint result_code
    {
        get => resultCode;
        set => resultCode = value;
    }

    /// <summary>
    /// BaseTime is a string while ServerTime is a ZigZag long. This getter has no null fallback.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name = "base_time")]
    public string BaseTime
    {
        get => baseTime;
        set => baseTime = value;
    }

    [global::ProtoBuf.ProtoMemberAttribute(3, Name = "text_message")]
    [global::System.ComponentModel.DefaultValue("")]
    public string TextMessage
    {
        get => textMessage ?? string.Empty;
        set => textMessage = value;
    }
    
    public bool ShouldSerializeTextMessage()
    {
        return textMessage != null;
    }
    
    public void ResetTextMessage()
    {
        textMessage = null;
    }

    /// <summary>
    /// ZigZag with IsRequired, so it is written on every serialize, even as 0.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = true, Name = "server_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long ServerTime
    {
        get => serverTime;
        set => serverTime = value;
    }

    [global::ProtoBuf.ProtoMemberAttribute(5, Name = "dialect_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string DialectId
    {
        get => dialectId ?? string.Empty;
        set => dialectId = value;
    }
    public bool ShouldSerializeDialectId() => this.dialectId != null;
    public void ResetDialectId() => this.dialectId = null;

    [global::ProtoBuf.ProtoMemberAttribute(6, Name = "inactivity_timeout")]
    public uint InactivityTimeout
    {
        // Unset reads as 0; check ShouldSerializeInactivityTimeout to see whether the value was
        // present.
        get => this.inactivityTimeout ?? default;
        set => this.inactivityTimeout = value;
    }
    public bool ShouldSerializeInactivityTimeout() => this.inactivityTimeout != null;
    public void ResetInactivityTimeout() => this.inactivityTimeout = null;

    /// <summary>
    /// The values are not in declaration order: failure is 104, while 101 to 103 name specific
    /// causes. These numbers belong to this message only, and SetCollapsingLevelResult.ResultCode
    /// gives 101 a different meaning.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum ResultCode
    {
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_SUCCESS")]
        ResultCodeSuccess = 0,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_FAILURE")]
        ResultCodeFailure = 104,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_UNKNOWN_SESSION")]
        ResultCodeUnknownSession = 101,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_ACCESS_DENIED")]
        ResultCodeAccessDenied = 102,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_INVALID_PARAMS")]
        ResultCodeInvalidParams = 103,
    }

    private global::ProtoBuf.IExtension extensionObject;
    private uint resultCode;
    private string baseTime;
    private string textMessage;
    private long serverTime;
    private string dialectId;
    private uint? inactivityTimeout;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}

/// <summary>
/// Holds only the optional level; an instance with nothing set serializes to an empty message.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class SetCollapsingLevelRequest : global::ProtoBuf.IExtensible
{
    [global::ProtoBuf.ProtoMember(1, Name = "max_collapsing_level")]
    public uint MaxCollapsingLevel
    {
        get => maxCollapsingLevel ?? default;
        set => maxCollapsingLevel = value;
    }
    public bool ShouldSerializeMaxCollapsingLevel() => this.maxCollapsingLevel != null;
    public void ResetMaxCollapsingLevel() => this.maxCollapsingLevel = null;

    private global::ProtoBuf.IExtension extensionObject;
    private uint? maxCollapsingLevel;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}

/// <summary>
/// The same level field sits under tag 3 here, tag 1 in the request and tag 4 in
/// RestoreOrJoinSession.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class SetCollapsingLevelResult : global::ProtoBuf.IExtensible
{
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name = "result_code")]
    public uint result_code
    {
        get => resultCode;
        set => resultCode = value;
    }

    /// <summary>
    /// A message-typed field with no ShouldSerialize or Reset pair, so its presence is just whether
    /// the reference is non-null.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, Name = "text_message")]
    public global::Shared1.Text TextMessage
    {
        get => textMessage;
        set => textMessage = value;
    }

    [global::ProtoBuf.ProtoMemberAttribute(3, Name = "max_collapsing_level")]
    public uint MaxCollapsingLevel
    {
        get => maxCollapsingLevel ?? default;
        set => maxCollapsingLevel = value;
    }

    public bool ShouldSerializeMaxCollapsingLevel() => this.maxCollapsingLevel != null;
    public void ResetMaxCollapsingLevel() => this.maxCollapsingLevel = null;

    /// <summary>
    /// Here 101 is the generic failure and 102 has its own meaning. Map result_code through this
    /// enum, not through RestoreOrJoinSessionResult.ResultCode.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum ResultCode
    {
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_SUCCESS")]
        ResultCodeSuccess = 0,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_FAILURE")]
        ResultCodeFailure = 101,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_BANDWIDTH_IS_SET")]
        ResultCodeBandwidthIsSet = 102,
    }

    private global::ProtoBuf.IExtension extensionObject;
    private uint resultCode;
    private global::Shared1.Text textMessage;
    private uint? maxCollapsingLevel;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}

/// <summary>
/// A text notice with a required type, source and body, an optional subject and an optional ZigZag
/// expiration time.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class UserMessage : global::ProtoBuf.IExtensible
{
    /// <summary>
    /// A raw uint like the result codes. MessageType starts at 1, so 0 matches no named member.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name = "message_type")]
    public uint message_type
    {
        get => messageType;
        set => messageType = value;
    }

    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name = "source")]
    public string Source
    {
        get => source;
        set => source = value;
    }

    [global::ProtoBuf.ProtoMemberAttribute(3, Name = "subject")]
    [global::System.ComponentModel.DefaultValue("")]
    public string Subject
    {
        get => subject ?? string.Empty;
        set => subject = value;
    }
    public bool ShouldSerializeSubject()
    {
        return subject != null;
    }
    
    public void ResetSubject()
    {
        subject = null;
    }

    /// <summary>
    /// Required and without a null fallback, like Source, so an unassigned instance returns null
    /// here.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = true, Name = "text")]
    public string Text
    {
        get => text;
        set => text = value;
    }

    [global::ProtoBuf.ProtoMemberAttribute(5, Name = "expiration_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long ExpirationUtcTime
    {
        // An unset expiration reads as 0; only ShouldSerializeExpirationUtcTime shows whether one
        // was present.
        get => expirationUtcTime ?? default;
        set => expirationUtcTime = value;
    }

    public bool ShouldSerializeExpirationUtcTime() => this.expirationUtcTime != null;
    public void ResetExpirationUtcTime() => this.expirationUtcTime = null;

    [global::ProtoBuf.ProtoContract()]
    public enum MessageType
    {
        [global::ProtoBuf.ProtoEnum(Name = "MESSAGE_TYPE_CRITICAL_ERROR")]
        MessageTypeCriticalError = 1,
        [global::ProtoBuf.ProtoEnum(Name = "MESSAGE_TYPE_WARNING")]
        MessageTypeWarning = 2,
        [global::ProtoBuf.ProtoEnum(Name = "MESSAGE_TYPE_INFO")]
        MessageTypeInfo = 3,
        [global::ProtoBuf.ProtoEnum(Name = "MESSAGE_TYPE_LOG")]
        MessageTypeLog = 4,
    }

    private global::ProtoBuf.IExtension extensionObject;
    private uint messageType;
    private string source;
    private string subject;
    private string text;
    /// <summary>
    /// Nullable so that absent and zero stay distinct on the wire.
    /// </summary>
    private long? expirationUtcTime;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
