/*
 * Carries a protobuf message that names an existing order by its id, its account and its client
 * order ids, with an optional time, extra attributes and an execution source code. protobuf-net
 * reads and writes the properties by their ProtoMember tags. The IExtensible hook keeps fields
 * this contract does not declare, so they survive a read followed by a write.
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
	public class ActivateOrder : IExtensible
	{
		/// <summary>
		/// Extensible.GetExtensionObject creates this on demand, so it stays null until unknown
		/// fields arrive or a caller asks for it to be created.
		/// </summary>
		private IExtension extensionObject;

		private string _order_id;

		private int _account_id;

		private string _orig_cl_order_id;

		private string _cl_order_id;

		/// <summary>
		/// Null means unset, and the getter then returns 0. Only ShouldSerializeWhenUtcTime can
		/// tell an unset time from an explicit 0.
		/// </summary>
		private long? _when_utc_time;

		private DateTime? _when_utc_timestamp;

		private readonly List<NamedValue> _extra_attributes = new List<NamedValue>();

		private string _execution_source_code;

		IExtension IExtensible.GetExtensionObject(bool includePending)
		{
			return Extensible.GetExtensionObject(ref extensionObject, includePending);
		}

		/// <summary>
		/// A required field is written whatever its value and has no ShouldSerialize/Reset pair.
		/// The same holds for tags 2 to 4.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = "order_id", DataFormat = DataFormat.Default)]
		public string OrderId
		{
			get
			{
				return _order_id;
			}
			set
			{
				_order_id = value;
			}
		}

		[ProtoMember(2, IsRequired = true, Name = "account_id", DataFormat = DataFormat.TwosComplement)]
		public int AccountId
		{
			get
			{
				return _account_id;
			}
			set
			{
				_account_id = value;
			}
		}

		[ProtoMember(3, IsRequired = true, Name = "orig_cl_order_id", DataFormat = DataFormat.Default)]
		public string OrigClOrderId
		{
			get
			{
				return _orig_cl_order_id;
			}
			set
			{
				_orig_cl_order_id = value;
			}
		}

		[ProtoMember(4, IsRequired = true, Name = "cl_order_id", DataFormat = DataFormat.Default)]
		public string ClOrderId
		{
			get
			{
				return _cl_order_id;
			}
			set
			{
				_cl_order_id = value;
			}
		}

		/// <summary>
		/// Tags 5 and 6 are independent fields, and setting one leaves the other unset. A message
		/// can therefore carry either time, both or neither.
		/// </summary>
		[ProtoMember(5, IsRequired = false, Name = "when_utc_time", DataFormat = DataFormat.TwosComplement)]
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

		[ProtoMember(6, IsRequired = false, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown)]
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

		/// <summary>
		/// The list is read-only and never null. Deserialization appends into it, and callers fill
		/// it with Add rather than by assignment.
		/// </summary>
		[ProtoMember(7, IsRequired = false, Name = "extra_attributes", DataFormat = DataFormat.Default)]
		public List<NamedValue> ExtraAttributes
		{
			get
			{
				return _extra_attributes;
			}
		}

		[ProtoMember(8, IsRequired = false, Name = "execution_source_code", DataFormat = DataFormat.Default)]
		[DefaultValue("")]
		public string ExecutionSourceCode
		{
			get
			{
				// A null field reads as empty, matching DefaultValue(""). An explicitly set "" is
				// still written, because ShouldSerializeExecutionSourceCode tests the field and
				// not the getter.
				return _execution_source_code ?? string.Empty;
			}
			set
			{
				_execution_source_code = value;
			}
		}

		public bool ShouldSerializeExecutionSourceCode()
		{
			return _execution_source_code != null;
		}

		public void ResetExecutionSourceCode()
		{
			_execution_source_code = null;
		}
	}
}
