/*
 * Defines the protobuf-net reply to a logout, holding a required result code and an optional text
 * message. The message's presence is tracked by a null backing field and exposed through
 * TextMessageSpecified, ShouldSerializeTextMessage and ResetTextMessage.
 */
using ProtoBuf;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace BRARIVIA.Core.Server.Auth
{
	[Serializable]
	[ProtoContract(Name = "LogoutResponse")]
	public class LogoutResponse : IExtensible
	{
		/// <summary>
		/// Values 5 and 6 are unused here, and MaintenanceMode keeps the value 7 used by the logon
		/// result codes; decoding relies on these numbers, not the member order.
		/// </summary>
		[ProtoContract(Name = "LogoutResultCodes")]
		public enum LogoutResultCodes
		{
			[ProtoEnum(Name = "Success", Value = 0)]
			Success = 0,
			[ProtoEnum(Name = "SessionKicked", Value = 1)]
			SessionKicked = 1,
			[ProtoEnum(Name = "SessionExpired", Value = 2)]
			SessionExpired = 2,
			[ProtoEnum(Name = "AccountExpired", Value = 3)]
			AccountExpired = 3,
			[ProtoEnum(Name = "MultipleConnection", Value = 4)]
			MultipleConnection = 4,
			[ProtoEnum(Name = "MaintenanceMode", Value = 7)]
			MaintenanceMode = 7
		}

		private LogoutResultCodes _ResultCode;

		private string _TextMessage;

		private IExtension extensionObject;

		/// <summary>
		/// Required and without a presence flag, so an unset response reports Success (0).
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = "ResultCode", DataFormat = DataFormat.ZigZag)]
		public LogoutResultCodes ResultCode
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

		[ProtoMember(2, IsRequired = false, Name = "TextMessage", DataFormat = DataFormat.Default)]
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
				// Only switches presence: enabling it when absent stores an empty string, and
				// disabling it clears the message.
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

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
}
