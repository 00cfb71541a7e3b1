/*
 * Defines protobuf-net message contracts for asking about an order's status, reporting that
 * status, suspending an order and allocating quantity to a side. Optional scalars sit in nullable
 * backing fields: getters return a default when unset, while the matching ShouldSerialize and
 * Reset methods let protobuf-net write a field only after it has been assigned. Each class also
 * keeps an extension object so that fields with unrecognized tags are kept across a read and
 * rewrite.
 */
using System;
using System.Collections.Generic;

namespace Order2
{
	using global::ProtoBuf;

	[global::ProtoBuf.ProtoContract()]
	public class OrderStatusRequest : global::ProtoBuf.IExtensible
	{
		private string chainOrderId;
		private int? accountId;

		[global::ProtoBuf.ProtoMember(1, Name = "chain_order_id"), global::System.ComponentModel.DefaultValue("")]
		public string ChainOrderId
		{
			// Reading never yields null, matching the declared default of "". Whether the field is
			// written still depends on the backing field, so an explicitly assigned empty string
			// counts as present.
			get => this.chainOrderId ?? string.Empty;
			set => this.chainOrderId = value;
		}
		/// <summary>
		/// protobuf-net finds ShouldSerializeX and ResetX by naming convention. After
		/// ResetChainOrderId this returns false, and the field is left off the wire.
		/// </summary>
		public bool ShouldSerializeChainOrderId() => this.chainOrderId != null;
		public void ResetChainOrderId() => this.chainOrderId = null;
		/// <summary>
		/// ZigZag keeps negative ids small on the wire: -1 maps to 1 and takes one byte, where a
		/// plain varint of -1 takes ten.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int AccountId
		{
			// An unset id reads as 0, so use ShouldSerializeAccountId to tell "unset" from an
			// explicit 0.
			get => this.accountId ?? default;
			set => this.accountId = value;
		}
		public bool ShouldSerializeAccountId() => this.accountId != null;
		public void ResetAccountId() => this.accountId = null;
		/// <summary>
		/// Created lazily by Extensible.GetExtensionObject when createIfMissing is true. It holds
		/// any fields this contract does not declare.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject = default!;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
	}


	[global::ProtoBuf.ProtoContract()]
	public class OrderStatusReport : global::ProtoBuf.IExtensible
	{
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "order_status")]
		public OrderStatus OrderStatus { get; set; }
		private global::ProtoBuf.IExtension extensionObject = default!;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
	}

	[global::ProtoBuf.ProtoContract()]
	public class SuspendOrder : global::ProtoBuf.IExtensible
	{
		private long? whenUtcTime;
		private long? activationUtcTime;

		/// <summary>
		/// IsRequired makes protobuf-net emit these four members whatever their value, unlike the
		/// optional ones below.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, Name = "order_id", IsRequired = true)]
		public string OrderId { get; set; }
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int AccountId { get; set; }
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = "orig_cl_order_id")]
		public string OrigClOrderId { get; set; }
		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = "cl_order_id")]
		public string ClOrderId { get; set; }
		/// <summary>
		/// Tag numbers, not declaration order, fix the wire layout, so tags 5, 7, 6 and 8 may be
		/// declared interleaved. This raw integer and the timestamp at tag 7 are separate fields,
		/// and each is written independently.
		/// </summary>
		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = "when_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		[global::System.Obsolete]
		public long WhenUtcTime
		{
			get => this.whenUtcTime ?? default;
			set => this.whenUtcTime = value;
		}
		public bool ShouldSerializeWhenUtcTime() => this.whenUtcTime != null;
		public void ResetWhenUtcTime() => this.whenUtcTime = null;
		/// <summary>
		/// WellKnown maps DateTime to google.protobuf.Timestamp. A null value is simply not
		/// written.
		/// </summary>
		[global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = "when_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
		public DateTime? WhenUtcTimestamp { get; set; }
		[global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = "activation_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		[global::System.Obsolete]
		public long ActivationUtcTime
		{
			get => this.activationUtcTime ?? default;
			set => this.activationUtcTime = value;
		}
		public bool ShouldSerializeActivationUtcTime() => this.activationUtcTime != null;
		public void ResetActivationUtcTime() => this.activationUtcTime = null;
		[global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = "activation_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
		public DateTime? ActivationUtcTimestamp { get; set; }
		[global::ProtoBuf.ProtoMember(9, Name = "extra_attributes")]
		public List<global::Shared1.NamedValue> ExtraAttributes { get; } = new List<global::Shared1.NamedValue>();
		private global::ProtoBuf.IExtension extensionObject = default!;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
	}
	[global::ProtoBuf.ProtoContract()]
	public class SideAllocation : global::ProtoBuf.IExtensible
	{
		private long? sideId;
		private int? accountId;
		/// <summary>
		/// Unlike the ids, side uses plain unsigned varint encoding, because no DataFormat is
		/// given.
		/// </summary>
		private uint? side;

		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "side_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long SideId
		{
			get => this.sideId ?? default;
			set => this.sideId = value;
		}
		public bool ShouldSerializeSideId() => this.sideId != null;
		public void ResetSideId() => this.sideId = null;
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int AccountId
		{
			get => this.accountId ?? default;
			set => this.accountId = value;
		}
		public bool ShouldSerializeAccountId() => this.accountId != null;
		public void ResetAccountId() => this.accountId = null;
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = "external_account")]
		public ExternalAccount ExternalAccount { get; set; }
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = "qty")]
		public Cqg.Decimal Qty { get; set; }
		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = "side")]
		public uint Side
		{
			get => this.side ?? default;
			set => this.side = value;
		}
		public bool ShouldSerializeSide() => this.side != null;
		public void ResetSide() => this.side = null;
		[global::ProtoBuf.ProtoMember(6, Name = "extra_attributes")]
		public List<global::Shared1.NamedValue> ExtraAttributes { get; } = new List<global::Shared1.NamedValue>();
		/// <summary>
		/// This refers to the field declared below it, which C# allows because member order inside
		/// a class does not matter.
		/// </summary>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

		private global::ProtoBuf.IExtension extensionObject = default!;

	}
}
