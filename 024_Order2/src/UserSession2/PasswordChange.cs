/*
 * A protobuf-net message carrying the old and the new password for a change, both as required
 * string fields 1 and 2.
 */
using ProtoBuf;

namespace UserSession2
{
	[ProtoContract]
	public class PasswordChange : IExtensible
	{
		private IExtension extensionObject;

		private string oldPassword;

		private string newPassword;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Unlike the optional strings in the other messages, these getters return the raw field,
		/// so an unset password reads as null rather than empty.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "old_password", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string OldPassword
		{
			get
			{
				return oldPassword;
			}
			set
			{
				oldPassword = value;
			}
		}

		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "new_password", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string NewPassword
		{
			get
			{
				return newPassword;
			}
			set
			{
				newPassword = value;
			}
		}
	}
}
