/*
 * Defines protobuf-net message contracts: Text carries a required key and text plus an optional
 * format and a repeated list of parameter strings, and TransactionStatus only declares the Status
 * enumeration. The serializer reads and writes members by their ProtoMember tag numbers, and it
 * finds the ShouldSerializeX and ResetX methods by name to decide whether an optional field is
 * present. Both classes keep fields the serializer does not recognise in an extension object, so
 * those fields survive a decode and re-encode.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Shared1
{
	[ProtoContract]
	public class Text : IExtensible
	{
		/// <summary>
		/// Starts null; Extensible.GetExtensionObject creates it only when createIfMissing is true,
		/// such as while unknown fields are being stored.
		/// </summary>
		private IExtension extensionObject;

		private string key;

		private string textValue;

		private string format;

		private readonly List<string> parameters = new List<string>();

		public Text()
		{
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, Name = "key", IsRequired = true)]
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}

		[ProtoMember(2, IsRequired = true)]
		public string text
		{
			get
			{
				return textValue;
			}
			set
			{
				textValue = value;
			}
		}

		[ProtoMember(3, Name = "format")]
		[global::System.ComponentModel.DefaultValue("")]
		public string Format
		{
			get
			{
				// The getter turns an unset value into an empty string, so callers cannot tell
				// unset from empty; ShouldSerializeFormat checks the backing field to make that
				// distinction.
				return format ?? string.Empty;
			}
			set
			{
				format = value;
			}
		}

		/// <summary>
		/// Found by protobuf-net through its name: format is written only after something assigned
		/// it, even if it was assigned an empty string.
		/// </summary>
		public bool ShouldSerializeFormat()
		{
			return format != null;
		}

		/// <summary>
		/// Clearing the backing field makes the field absent again, so it is left out of the next
		/// encoding.
		/// </summary>
		public void ResetFormat()
		{
			format = null;
		}

		/// <summary>
		/// There is no setter: decoding appends each repeated "param" entry to this same list in
		/// wire order, and callers fill it through Add.
		/// </summary>
		[ProtoMember(4, Name = "param")]
		public List<string> Params
		{
			get
			{
				return parameters;
			}
		}
	}
	[ProtoContract]
	public class TransactionStatus : IExtensible
	{
		private IExtension extensionObject;

		/// <summary>
		/// The numbers are the wire values and the ProtoEnum names are the proto names; numbering
		/// starts at 1, so no member equals the enum's default of zero.
		/// </summary>
		[ProtoContract]
		public enum Status
		{
			[ProtoEnum(Name = "IN_TRANSIT")]
			InTransit = 1,
			[ProtoEnum(Name = "REJECTED")]
			Rejected = 2,
			[ProtoEnum(Name = "ACK_PLACE")]
			AckPlace = 3,
			[ProtoEnum(Name = "EXPIRED")]
			Expired = 4,
			[ProtoEnum(Name = "IN_CANCEL")]
			InCancel = 5,
			[ProtoEnum(Name = "ACK_CANCEL")]
			AckCancel = 6,
			[ProtoEnum(Name = "REJECT_CANCEL")]
			RejectCancel = 7,
			[ProtoEnum(Name = "IN_MODIFY")]
			InModify = 8,
			[ProtoEnum(Name = "ACK_MODIFY")]
			AckModify = 9,
			[ProtoEnum(Name = "REJECT_MODIFY")]
			RejectModify = 10,
			[ProtoEnum(Name = "FILL")]
			Fill = 11,
			[ProtoEnum(Name = "SUSPEND")]
			Suspend = 12,
			[ProtoEnum(Name = "FILL_CORRECT")]
			FillCorrect = 13,
			[ProtoEnum(Name = "FILL_CANCEL")]
			FillCancel = 14,
			[ProtoEnum(Name = "FILL_BUST")]
			FillBust = 15,
			[ProtoEnum(Name = "ACTIVEAT")]
			Activeat = 16,
			[ProtoEnum(Name = "DISCONNECT")]
			Disconnect = 17,
			[ProtoEnum(Name = "SYNTHETIC_ACTIVATED")]
			SyntheticActivated = 18,
			[ProtoEnum(Name = "UPDATE")]
			Update = 19,
			[ProtoEnum(Name = "SYNTHETIC_FAILED")]
			SyntheticFailed = 20,
			[ProtoEnum(Name = "SYNTHETIC_OVERFILL")]
			SyntheticOverfill = 21,
			[ProtoEnum(Name = "SYNTHETIC_HANG")]
			SyntheticHang = 22,
			[ProtoEnum(Name = "APPROVING")]
			Approving = 23,
			[ProtoEnum(Name = "APPROVE_REQUESTED")]
			ApproveRequested = 24,
			[ProtoEnum(Name = "APPROVED_BY_EXCHANGE")]
			ApprovedByExchange = 25,
			[ProtoEnum(Name = "REJECTED_BY_USER")]
			RejectedByUser = 26,
			[ProtoEnum(Name = "MATCHED")]
			Matched = 27,
			[ProtoEnum(Name = "TRADE_BROKEN")]
			TradeBroken = 28
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
}
