/*
 * Describes one password prompt: a required request id and password type, optional prompt texts,
 * and a list of encodings. The type is kept as a raw uint holding a PasswordType value. Each
 * optional string follows the same pattern as the other messages: a nullable field, a
 * ShouldSerialize method and a Reset method.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace UserSession2
{
	[ProtoContract]
	public class PasswordRequest : IExtensible
	{
		/// <summary>
		/// Numbered from 1 with no member for 0, so the password_type of a new instance, which is
		/// 0, names no member until it is set.
		/// </summary>
		[global::ProtoBuf.ProtoContract]
		public enum PasswordType
		{
			[global::ProtoBuf.ProtoEnum(Name = "PASSWORD_TYPE_STATIC")]
			PasswordTypeStatic = 1,
			[global::ProtoBuf.ProtoEnum(Name = "PASSWORD_TYPE_ONE_TIME")]
			PasswordTypeOneTime = 2,
			[global::ProtoBuf.ProtoEnum(Name = "PASSWORD_TYPE_NEW_STATIC")]
			PasswordTypeNewStatic = 3,
			[global::ProtoBuf.ProtoEnum(Name = "PASSWORD_TYPE_CUR_AND_NEW_STATIC")]
			PasswordTypeCurAndNewStatic = 4,
			[global::ProtoBuf.ProtoEnum(Name = "PASSWORD_TYPE_TEXT")]
			PasswordTypeText = 5
		}

		/// <summary>
		/// Readonly: callers, or protobuf-net during reading, add entries to this same list in
		/// place.
		/// </summary>
		private readonly List<Encoding> encodings = new List<Encoding>();

		private IExtension extensionObject;

		/// <summary>
		/// Required, so it is written even when 0. PasswordResponse carries a field with the same
		/// name and number.
		/// </summary>
		private uint requestId;

		private uint passwordType;

		private string userPromptType;

		private string userPromptTypeAlt;

		private string userPrompt;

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

		/// <summary>
		/// Callers cast the enum to store it: (uint)PasswordType.PasswordTypeCurAndNewStatic gives
		/// 4.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = true)]
		public uint password_type
		{
			get
			{
				return passwordType;
			}
			set
			{
				passwordType = value;
			}
		}

		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = "user_prompt_type", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string UserPromptType
		{
			// Reads as empty when unset; only ShouldSerializeUserPromptType shows whether a value
			// was given.
			get
			{
				return userPromptType ?? string.Empty;
			}
			set
			{
				userPromptType = value;
			}
		}

		public bool ShouldSerializeUserPromptType()
		{
			return userPromptType != null;
		}

		public void ResetUserPromptType()
		{
			userPromptType = null;
		}

		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = "user_prompt_type_alt", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string UserPromptTypeAlt
		{
			get
			{
				return userPromptTypeAlt ?? string.Empty;
			}
			set
			{
				userPromptTypeAlt = value;
			}
		}

		public bool ShouldSerializeUserPromptTypeAlt()
		{
			return userPromptTypeAlt != null;
		}

		public void ResetUserPromptTypeAlt()
		{
			userPromptTypeAlt = null;
		}

		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = "user_prompt", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string UserPrompt
		{
			get
			{
				return userPrompt ?? string.Empty;
			}
			set
			{
				userPrompt = value;
			}
		}

		public bool ShouldSerializeUserPrompt()
		{
			return userPrompt != null;
		}

		public void ResetUserPrompt()
		{
			userPrompt = null;
		}

		/// <summary>
		/// Field 6 repeats, so each entry is written in turn and an empty list writes none.
		/// </summary>
		[global::ProtoBuf.ProtoMember(6, Name = "encodings", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public List<Encoding> Encodings
		{
			get
			{
				return encodings;
			}
		}
	}
}
