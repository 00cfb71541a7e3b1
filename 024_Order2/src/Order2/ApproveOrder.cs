/*
 * Carries a protobuf message that approves or rejects an order, with an optional order id,
 * account, raw action code, time and side allocation, plus extra attributes. Order id, account and
 * action each keep a nullable backing field with a ShouldSerialize/Reset pair. protobuf-net writes
 * one of these fields only while it is set, and Reset returns it to unset.
 */
using ProtoBuf;
using Shared1;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Order2
{
	[ProtoContract]
	public class ApproveOrder : IExtensible
	{
		[ProtoContract]
		public enum Action
		{
			/// <summary>
			/// Without explicit values, the members are numbered 0 for approve and 1 for reject.
			/// </summary>
			[ProtoEnum(Name = "APPROVE_ORDER_ACTION_APPROVE")]
			ApproveOrderActionApprove,
			[ProtoEnum(Name = "APPROVE_ORDER_ACTION_REJECT")]
			ApproveOrderActionReject
		}

		private IExtension extensionObject;

		private string _order_id;

		private int? _account_id;

		/// <summary>
		/// The field is stored as a uint rather than as the Action enum, so nothing here limits it
		/// to the enum's two values. While unset it reads as 0, which is the approve number.
		/// </summary>
		private uint? _action;

		private DateTime? _when_utc_timestamp;

		/// <summary>
		/// This is a nested message, and a null reference leaves its tag out of the written output.
		/// </summary>
		private SideAllocation _side_allocation;

		private readonly List<NamedValue> _extra_attributes = new List<NamedValue>();

		IExtension IExtensible.GetExtensionObject(bool includePending)
		{
			return Extensible.GetExtensionObject(ref extensionObject, includePending);
		}

		/// <summary>
		/// The tag is optional with DefaultValue(""), so a null field reads back as empty but is
		/// omitted from the output.
		/// </summary>
		[ProtoMember(1, IsRequired = false, Name = "order_id", DataFormat = DataFormat.Default)]
		[DefaultValue("")]
		public string OrderId
		{
			get
			{
				return _order_id ?? string.Empty;
			}
			set
			{
				_order_id = value;
			}
		}

		public bool ShouldSerializeOrderId()
		{
			return _order_id != null;
		}

		public void ResetOrderId()
		{
			_order_id = null;
		}

		[ProtoMember(2, IsRequired = false, Name = "account_id", DataFormat = DataFormat.TwosComplement)]
		public int AccountId
		{
			get
			{
				return _account_id.GetValueOrDefault();
			}
			set
			{
				_account_id = value;
			}
		}

		public bool ShouldSerializeAccountId()
		{
			return _account_id.HasValue;
		}

		public void ResetAccountId()
		{
			_account_id = null;
		}

		[ProtoMember(3, IsRequired = false, DataFormat = DataFormat.Default)]
		public uint action
		{
			get
			{
				return _action.GetValueOrDefault();
			}
			set
			{
				_action = value;
			}
		}

		public bool ShouldSerializeaction()
		{
			return _action.HasValue;
		}

		public void Resetaction()
		{
			_action = null;
		}

		[ProtoMember(4, IsRequired = false, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown)]
		public DateTime? WhenUtcTimestamp
		{
			get
			{
				return _when_utc_timestamp;
			}
			set
			{
				_when_utc_timestamp = value;
			}
		}

		[ProtoMember(5, IsRequired = false, Name = "side_allocation", DataFormat = DataFormat.Default)]
		public SideAllocation SideAllocation
		{
			get
			{
				return _side_allocation;
			}
			set
			{
				_side_allocation = value;
			}
		}

		[ProtoMember(6, IsRequired = false, Name = "extra_attributes", DataFormat = DataFormat.Default)]
		public List<NamedValue> ExtraAttributes
		{
			get
			{
				return _extra_attributes;
			}
		}
	}
}
