/*
 * One password answer as held in PasswordChangeRoutineClient.PasswordResponses. It carries a
 * request_id field that matches the one in PasswordRequest, an encoding type string and the
 * password, all three required protobuf fields.
 */
using ProtoBuf;

namespace UserSession2
{
	[ProtoContract]
	public class PasswordResponse : IExtensible
	{
		private IExtension extensionObject;

		private uint requestId;

		private string encodingType;

		private string password;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "request_id")]
		public uint RequestId
		{
			get
			{
				return requestId;
			}
			set
			{
				requestId = value;
			}
		}

		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "encoding_type", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string EncodingType
		{
			// These getters have no null-to-empty fallback, so unset strings read as null.
			get
			{
				return encodingType;
			}
			set
			{
				encodingType = value;
			}
		}

		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = "password", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}
	}
}
