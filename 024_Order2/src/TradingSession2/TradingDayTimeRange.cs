/*
 * A protobuf-net message that binds a required trade date to an optional start time and an
 * optional end time. The trade date is a plain field written on every serialize, while each time
 * has its own nullable backing field, so either bound can be left out independently.
 */
using ProtoBuf;

namespace TradingSession2 {
	[global::ProtoBuf.ProtoContract()]
	public class TradingDayTimeRange : global::ProtoBuf.IExtensible {
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.__pbn__Extension, createIfMissing); }
		private global::ProtoBuf.IExtension __pbn__Extension;

		private long __pbn__trade_date;

		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long TradeDate {
			get { return __pbn__trade_date; }
			set { __pbn__trade_date = value; }
		}

		private long? __pbn__start_utc_time;

		/// <summary>
		/// When this time is absent the getter returns 0, so a reader must check
		/// ShouldSerializeStartUtcTime before treating 0 as a real start time.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"start_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long StartUtcTime {
			get { return __pbn__start_utc_time ?? default(long); }
			set { __pbn__start_utc_time = value; }
		}

		public bool ShouldSerializeStartUtcTime() { return __pbn__start_utc_time != null; }

		public void ResetStartUtcTime() { __pbn__start_utc_time = null; }

		private long? __pbn__end_utc_time;

		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"end_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long EndUtcTime {
			get { return __pbn__end_utc_time ?? default(long); }
			set { __pbn__end_utc_time = value; }
		}

		/// <summary>
		/// This check works the same way for the end bound: it is the only presence signal, because
		/// EndUtcTime reads as 0 when unset.
		/// </summary>
		public bool ShouldSerializeEndUtcTime() { return __pbn__end_utc_time != null; }

		public void ResetEndUtcTime() { __pbn__end_utc_time = null; }
	}
}
