/*
 * The server-side message of the password-change exchange, carrying any number of PasswordRequest
 * prompts and, optionally, the final PasswordChangeResult.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace UserSession2
{
	[ProtoContract]
	public class PasswordChangeRoutineServer : IExtensible
	{
		/// <summary>
		/// Getter-only, so it is filled by adding items. An empty list leaves field 1 off the wire.
		/// </summary>
		private readonly List<PasswordRequest> passwordRequests = new List<PasswordRequest>();

		private IExtension extensionObject;

		private PasswordChangeResult passwordChangeResult;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[global::ProtoBuf.ProtoMember(1, Name = "password_requests", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public List<PasswordRequest> PasswordRequests
		{
			get
			{
				return passwordRequests;
			}
		}

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "password_change_result", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public PasswordChangeResult PasswordChangeResult
		{
			get
			{
				// Null until a result is set, and until then field 2 is not written.
				return passwordChangeResult;
			}
			set
			{
				passwordChangeResult = value;
			}
		}
	}
}
