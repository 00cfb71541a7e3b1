/*
 * Carries a protobuf request to cancel orders, with an optional client order id, a request time in
 * both an older integer tag and a timestamp tag, and a list of per-account filters. The wire tags
 * name the fields, not the order of declaration. That is why the timestamp is tag 4 even though it
 * is declared second.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Order2
{
	[ProtoContract]
	public class CancelAllOrders : IExtensible
	{
		private IExtension extensionObject;

		private long? _when_utc_time;

		private DateTime? _when_utc_timestamp;

		private string _cl_order_id;

		/// <summary>
		/// The list is never null, and an empty list after deserialization means the message
		/// carried no filters.
		/// </summary>
		private readonly List<AccountOrderFilter> _account_order_filters = new List<AccountOrderFilter>();

		IExtension IExtensible.GetExtensionObject(bool includePending)
		{
			return Extensible.GetExtensionObject(ref extensionObject, includePending);
		}

		[ProtoMember(1, IsRequired = false, Name = "when_utc_time", DataFormat = DataFormat.TwosComplement)]
		[Obsolete]
		public long WhenUtcTime
		{
			get
			{
				return _when_utc_time.GetValueOrDefault();
			}
			set
			{
				_when_utc_time = value;
			}
		}

		public bool ShouldSerializeWhenUtcTime()
		{
			return _when_utc_time.HasValue;
		}

		public void ResetWhenUtcTime()
		{
			_when_utc_time = null;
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

		[ProtoMember(2, IsRequired = false, Name = "cl_order_id", DataFormat = DataFormat.Default)]
		[DefaultValue("")]
		public string ClOrderId
		{
			get
			{
				return _cl_order_id ?? string.Empty;
			}
			set
			{
				_cl_order_id = value;
			}
		}

		/// <summary>
		/// This returns true even for an explicit empty string, so that value is still written,
		/// while an id that was never set is omitted.
		/// </summary>
		public bool ShouldSerializeClOrderId()
		{
			return _cl_order_id != null;
		}

		public void ResetClOrderId()
		{
			_cl_order_id = null;
		}

		[ProtoMember(3, IsRequired = false, Name = "account_order_filters", DataFormat = DataFormat.Default)]
		public List<AccountOrderFilter> AccountOrderFilters
		{
			get
			{
				return _account_order_filters;
			}
		}
	}
}
