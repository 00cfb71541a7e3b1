/*
 * Defines the protobuf-net logout request, whose only field is an optional token. Its absence is
 * tracked by a null backing field, reported by TokenSpecified and checked by ShouldSerializeToken,
 * and unknown fields are kept in the extension object.
 */
using ProtoBuf;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace BRARIVIA.Core.Server.Auth
{
	[Serializable]
	[ProtoContract(Name = "Logout")]
	public class Logout : IExtensible
	{
		private string _Token;

		private IExtension extensionObject;

		[ProtoMember(1, IsRequired = false, Name = "Token", DataFormat = DataFormat.Default)]
		public string Token
		{
			get
			{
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
				// Changes presence only on a real switch; enabling it when absent stores an empty
				// string.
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

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
}
