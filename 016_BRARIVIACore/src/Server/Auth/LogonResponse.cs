/*
 * Defines the protobuf-net contract for the server's reply to a logon attempt. The reply carries a
 * result code plus optional account details, session values and lists. Each optional scalar is
 * held in a nullable backing field, so an absent field differs from one set to its default value.
 * The public getter hides that null, while the matching Specified property and the private
 * ShouldSerialize and Reset methods expose and clear the presence for the serializer. Unrecognised
 * fields read from the wire are kept through the extension object.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace BRARIVIA.Core.Server.Auth;

[Serializable]
[ProtoContract(Name = "LogonResponse")]
public class LogonResponse : IExtensible
{
	/// <summary>
	/// Wire values are fixed by ProtoEnum, so renumbering a member changes what peers decode;
	/// Success is 0, which is also the value of an unset ResultCode.
	/// </summary>
	[ProtoContract(Name = "LogonResultCodes")]
	public enum LogonResultCodes
	{
		[ProtoEnum(Name = "Success", Value = 0)]
		Success = 0,
		[ProtoEnum(Name = "Failed", Value = 1)]
		Failed = 1,
		[ProtoEnum(Name = "WrongLoginOrPassword", Value = 2)]
		WrongLoginOrPassword = 2,
		[ProtoEnum(Name = "OutdatedVersion", Value = 3)]
		OutdatedVersion = 3,
		[ProtoEnum(Name = "AccountExpired", Value = 4)]
		AccountExpired = 4,
		[ProtoEnum(Name = "LimitedConnection", Value = 5)]
		LimitedConnection = 5,
		[ProtoEnum(Name = "MultipleConnection", Value = 6)]
		MultipleConnection = 6,
		[ProtoEnum(Name = "MaintenanceMode", Value = 7)]
		MaintenanceMode = 7
	}

	/// <summary>
	/// An unset AccountType reads as Demo (0), because the getter falls back to the enum's zero
	/// value.
	/// </summary>
	[ProtoContract(Name = "AccountTypes")]
	public enum AccountTypes
	{
		[ProtoEnum(Name = "Demo", Value = 0)]
		Demo = 0,
		[ProtoEnum(Name = "Live", Value = 1)]
		Live = 1,
		[ProtoEnum(Name = "ExtendedDemo", Value = 2)]
		ExtendedDemo = 2,
		[ProtoEnum(Name = "Study", Value = 3)]
		Study = 3
	}

	/// <summary>
	/// Not nullable: ResultCode is required, so it has no Specified pair and a new instance reports
	/// Success.
	/// </summary>
	private LogonResultCodes _ResultCode;

	/// <summary>
	/// A null here means the field was not received or was cleared; each nullable or reference
	/// backing field below follows the same rule.
	/// </summary>
	private AccountTypes? _AccountType;

	private long? _ExpiryDate;

	private string _Token;

	private string _TextMessage;

	/// <summary>
	/// Collections are created once and exposed only through getters, so callers and the
	/// deserializer add to the same list rather than replacing it.
	/// </summary>
	private readonly List<string> _Features = new List<string>();

	private long? _StoragePeriod;

	private readonly List<RoleValue> _Roles = new List<RoleValue>();

	private string _ApiKey;

	private readonly List<HypothesisValue> _Hypotheses = new List<HypothesisValue>();

	private string _BaseUrl;

	private long? _Timestamp;

	private IExtension extensionObject;

	/// <summary>
	/// ZigZag encoding is applied to the enum value on the wire; both sides must use the same
	/// DataFormat for tag 1.
	/// </summary>
	[ProtoMember(1, IsRequired = true, Name = "ResultCode", DataFormat = DataFormat.ZigZag)]
	public LogonResultCodes ResultCode
	{
		get
		{
			return _ResultCode;
		}
		set
		{
			_ResultCode = value;
		}
	}

	[ProtoMember(2, IsRequired = false, Name = "AccountType", DataFormat = DataFormat.ZigZag)]
	public AccountTypes AccountType
	{
		get
		{
			// Unset reads as Demo; check AccountTypeSpecified to tell a real Demo from an absent
			// field.
			return _AccountType.GetValueOrDefault();
		}
		set
		{
			_AccountType = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool AccountTypeSpecified
	{
		get
		{
			return _AccountType.HasValue;
		}
		set
		{
			// Acts only when the request changes presence: with the field absent, setting true
			// stores the current getter value, e.g. Demo (0); with it present, setting false
			// restores null, and a matching request does nothing.
			if (value == !_AccountType.HasValue)
			{
				_AccountType = (value ? new AccountTypes?(AccountType) : ((AccountTypes?)null));
			}
		}
	}

	/// <summary>
	/// protobuf-net finds this method by name and skips tag 2 on write when it returns false.
	/// </summary>
	private bool ShouldSerializeAccountType()
	{
		return AccountTypeSpecified;
	}

	private void ResetAccountType()
	{
		AccountTypeSpecified = false;
	}

	[ProtoMember(3, IsRequired = false, Name = "ExpiryDate", DataFormat = DataFormat.ZigZag)]
	public long ExpiryDate
	{
		get
		{
			return _ExpiryDate.GetValueOrDefault();
		}
		set
		{
			_ExpiryDate = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool ExpiryDateSpecified
	{
		get
		{
			return _ExpiryDate.HasValue;
		}
		set
		{
			if (value == !_ExpiryDate.HasValue)
			{
				_ExpiryDate = (value ? new long?(ExpiryDate) : ((long?)null));
			}
		}
	}

	private bool ShouldSerializeExpiryDate()
	{
		return ExpiryDateSpecified;
	}

	private void ResetExpiryDate()
	{
		ExpiryDateSpecified = false;
	}

	[ProtoMember(4, IsRequired = false, Name = "Token", DataFormat = DataFormat.Default)]
	public string Token
	{
		get
		{
			// Returns empty for an absent token, so an empty string and a missing one look alike
			// here; TokenSpecified separates them.
			return _Token ?? string.Empty;
		}
		set
		{
			_Token = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool TokenSpecified
	{
		get
		{
			return _Token != null;
		}
		set
		{
			// Same presence toggle as AccountTypeSpecified; turning it on when absent stores an
			// empty string.
			if (value == (_Token == null))
			{
				_Token = (value ? Token : null);
			}
		}
	}

	private bool ShouldSerializeToken()
	{
		return TokenSpecified;
	}

	private void ResetToken()
	{
		TokenSpecified = false;
	}

	[ProtoMember(5, IsRequired = false, Name = "TextMessage", DataFormat = DataFormat.Default)]
	public string TextMessage
	{
		get
		{
			return _TextMessage ?? string.Empty;
		}
		set
		{
			_TextMessage = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool TextMessageSpecified
	{
		get
		{
			return _TextMessage != null;
		}
		set
		{
			if (value == (_TextMessage == null))
			{
				_TextMessage = (value ? TextMessage : null);
			}
		}
	}

	private bool ShouldSerializeTextMessage()
	{
		return TextMessageSpecified;
	}

	private void ResetTextMessage()
	{
		TextMessageSpecified = false;
	}

	/// <summary>
	/// No IsRequired or presence flag: an empty list writes nothing for tag 6.
	/// </summary>
	[ProtoMember(6, Name = "Features", DataFormat = DataFormat.Default)]
	public List<string> Features
	{
		get
		{
			return _Features;
		}
	}

	[ProtoMember(7, IsRequired = false, Name = "StoragePeriod", DataFormat = DataFormat.ZigZag)]
	public long StoragePeriod
	{
		get
		{
			return _StoragePeriod.GetValueOrDefault();
		}
		set
		{
			_StoragePeriod = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool StoragePeriodSpecified
	{
		get
		{
			return _StoragePeriod.HasValue;
		}
		set
		{
			if (value == !_StoragePeriod.HasValue)
			{
				_StoragePeriod = (value ? new long?(StoragePeriod) : ((long?)null));
			}
		}
	}

	private bool ShouldSerializeStoragePeriod()
	{
		return StoragePeriodSpecified;
	}

	private void ResetStoragePeriod()
	{
		StoragePeriodSpecified = false;
	}

	[ProtoMember(8, Name = "Roles", DataFormat = DataFormat.Default)]
	public List<RoleValue> Roles
	{
		get
		{
			return _Roles;
		}
	}

	[ProtoMember(9, IsRequired = false, Name = "ApiKey", DataFormat = DataFormat.Default)]
	public string ApiKey
	{
		get
		{
			return _ApiKey ?? string.Empty;
		}
		set
		{
			_ApiKey = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool ApiKeySpecified
	{
		get
		{
			return _ApiKey != null;
		}
		set
		{
			if (value == (_ApiKey == null))
			{
				_ApiKey = (value ? ApiKey : null);
			}
		}
	}

	private bool ShouldSerializeApiKey()
	{
		return ApiKeySpecified;
	}

	private void ResetApiKey()
	{
		ApiKeySpecified = false;
	}

	[ProtoMember(10, Name = "Hypotheses", DataFormat = DataFormat.Default)]
	public List<HypothesisValue> Hypotheses
	{
		get
		{
			return _Hypotheses;
		}
	}

	[ProtoMember(11, IsRequired = false, Name = "BaseUrl", DataFormat = DataFormat.Default)]
	public string BaseUrl
	{
		get
		{
			return _BaseUrl ?? string.Empty;
		}
		set
		{
			_BaseUrl = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool BaseUrlSpecified
	{
		get
		{
			return _BaseUrl != null;
		}
		set
		{
			if (value == (_BaseUrl == null))
			{
				_BaseUrl = (value ? BaseUrl : null);
			}
		}
	}

	private bool ShouldSerializeBaseUrl()
	{
		return BaseUrlSpecified;
	}

	private void ResetBaseUrl()
	{
		BaseUrlSpecified = false;
	}

	[ProtoMember(12, IsRequired = false, Name = "Timestamp", DataFormat = DataFormat.ZigZag)]
	public long Timestamp
	{
		get
		{
			return _Timestamp.GetValueOrDefault();
		}
		set
		{
			_Timestamp = value;
		}
	}

	[XmlIgnore]
	[Browsable(false)]
	public bool TimestampSpecified
	{
		get
		{
			return _Timestamp.HasValue;
		}
		set
		{
			if (value == !_Timestamp.HasValue)
			{
				_Timestamp = (value ? new long?(Timestamp) : ((long?)null));
			}
		}
	}

	private bool ShouldSerializeTimestamp()
	{
		return TimestampSpecified;
	}

	private void ResetTimestamp()
	{
		TimestampSpecified = false;
	}

	/// <summary>
	/// Hands protobuf-net the store for fields it does not recognise, creating it on request, so
	/// they survive a read and re-write.
	/// </summary>
	IExtension IExtensible.GetExtensionObject(bool createIfMissing)
	{
		return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}
}
