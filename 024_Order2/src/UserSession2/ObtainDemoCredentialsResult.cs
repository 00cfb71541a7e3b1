/*
 * Carries the reply to a demo-credentials request as a protobuf-net message: a required numeric
 * result code, plus an optional user name, password, text message, user id and expiration string.
 * Each optional field keeps a nullable backing value. Its ShouldSerialize method tells
 * protobuf-net whether the field was set, and its Reset method clears it. The public getter hides
 * the null behind a default value.
 */
using System.ComponentModel;
using ProtoBuf;

namespace UserSession2
{
	[ProtoContract]
	public class ObtainDemoCredentialsResult : IExtensible
	{
		/// <summary>
		/// Names the values that result_code holds: ResultCodeSuccess is implicitly 0 and
		/// ResultCodeFailure is 101, and the ProtoEnum names map them to the .proto identifiers.
		/// </summary>
		[global::ProtoBuf.ProtoContract]
		public enum ResultCode
		{
			[global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_SUCCESS")]
			ResultCodeSuccess,
			[global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_FAILURE")]
			ResultCodeFailure = 101
		}

		/// <summary>
		/// Holds fields this contract does not know, so they survive a read and write round trip;
		/// GetExtensionObject creates it only when asked to.
		/// </summary>
		private IExtension extensionObject;

		private uint resultCode;

		private string userName;

		private string password;

		private string textMessage;

		private int? userId;

		private string expirationUtc;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Stored as a uint rather than a ResultCode, so callers cast the enum:
		/// (uint)ResultCode.ResultCodeFailure gives 101. Because the field is required, it is
		/// written even when 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true)]
		public uint result_code
		{
			get
			{
				return resultCode;
			}
			set
			{
				resultCode = value;
			}
		}

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "user_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string UserName
		{
			get
			{
				// An unset name reads as empty, so only ShouldSerializeUserName can tell an absent
				// value from an empty one.
				return userName ?? string.Empty;
			}
			set
			{
				userName = value;
			}
		}

		/// <summary>
		/// protobuf-net calls this by naming convention to decide whether field 2 is written.
		/// </summary>
		public bool ShouldSerializeUserName()
		{
			return userName != null;
		}

		public void ResetUserName()
		{
			userName = null;
		}

		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = "password", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string Password
		{
			get
			{
				return password ?? string.Empty;
			}
			set
			{
				password = value;
			}
		}

		public bool ShouldSerializePassword()
		{
			return password != null;
		}

		public void ResetPassword()
		{
			password = null;
		}

		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = "text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string TextMessage
		{
			get
			{
				return textMessage ?? string.Empty;
			}
			set
			{
				textMessage = value;
			}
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
		/// ZigZag encoding keeps small negative ids short on the wire. An unset id reads as 0, and
		/// only ShouldSerializeUserId tells it apart from a real 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = "user_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int UserId
		{
			get
			{
				return userId ?? 0;
			}
			set
			{
				userId = value;
			}
		}

		public bool ShouldSerializeUserId()
		{
			return userId.HasValue;
		}

		public void ResetUserId()
		{
			userId = null;
		}

		[global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = "expiration_utc", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string ExpirationUtc
		{
			get
			{
				return expirationUtc ?? string.Empty;
			}
			set
			{
				expirationUtc = value;
			}
		}

		public bool ShouldSerializeExpirationUtc()
		{
			return expirationUtc != null;
		}

		public void ResetExpirationUtc()
		{
			expirationUtc = null;
		}
	}
}
