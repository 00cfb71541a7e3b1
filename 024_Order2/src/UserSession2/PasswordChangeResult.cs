/*
 * The reply to a password change: a required numeric result code and an optional text message,
 * serialized with protobuf-net.
 */
using System.ComponentModel;
using ProtoBuf;

namespace UserSession2
{
	[ProtoContract]
	public class PasswordChangeResult : IExtensible
	{
		/// <summary>
		/// ResultCodeSuccess is implicitly 0, ResultCodeFailure is 101 and ResultCodeRoutineError
		/// is 102.
		/// </summary>
		[global::ProtoBuf.ProtoContract]
		public enum ResultCode
		{
			[global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_SUCCESS")]
			ResultCodeSuccess,
			[global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_FAILURE")]
			ResultCodeFailure = 101,
			[global::ProtoBuf.ProtoEnum(Name = "RESULT_CODE_ROUTINE_ERROR")]
			ResultCodeRoutineError = 102
		}

		private IExtension extensionObject;

		private uint resultCode;

		private string textMessage;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Holds the enum as a raw uint, for example (uint)ResultCode.ResultCodeRoutineError is
		/// 102; any other uint is stored as given.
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

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string TextMessage
		{
			get
			{
				// Null reads as empty. ShouldSerializeTextMessage reports to protobuf-net whether
				// field 2 is written, and ResetTextMessage clears the value.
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
	}
}
