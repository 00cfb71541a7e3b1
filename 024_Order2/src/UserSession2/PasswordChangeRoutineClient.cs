/*
 * The client-side message of a password-change exchange. It can start the change, send answers to
 * password prompts as PasswordResponse items, or carry an abort. All three members are optional
 * protobuf fields, so one message may hold any combination of them.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace UserSession2
{
	[ProtoContract]
	public class PasswordChangeRoutineClient : IExtensible
	{
		/// <summary>
		/// The list is readonly and has no setter, so callers and protobuf-net add items to this
		/// one list instead of replacing it. An empty list writes nothing for field 2.
		/// </summary>
		private readonly List<PasswordResponse> passwordResponses = new List<PasswordResponse>();

		private IExtension extensionObject;

		/// <summary>
		/// Nullable, so an explicit false is still sent, while an unset flag is left off the wire.
		/// </summary>
		private bool? initPasswordChange;

		private AbortRoutine abortPasswordChange;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "init_password_change", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool InitPasswordChange
		{
			get
			{
				return initPasswordChange ?? false;
			}
			set
			{
				initPasswordChange = value;
			}
		}

		public bool ShouldSerializeInitPasswordChange()
		{
			return initPasswordChange.HasValue;
		}

		public void ResetInitPasswordChange()
		{
			initPasswordChange = null;
		}

		[global::ProtoBuf.ProtoMember(2, Name = "password_responses", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public List<PasswordResponse> PasswordResponses
		{
			get
			{
				return passwordResponses;
			}
		}

		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = "abort_password_change", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public AbortRoutine AbortPasswordChange
		{
			get
			{
				// Null when the message carries no abort, which leaves field 3 unwritten.
				return abortPasswordChange;
			}
			set
			{
				abortPasswordChange = value;
			}
		}
	}
}
