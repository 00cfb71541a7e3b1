/*
 * A protobuf-net message contract that pairs a required segment id with an optional deleted flag,
 * an optional from/to time window, and three repeated lists of SessionSchedule, TradingDay and
 * SessionHoliday records. Optional scalars are held in nullable backing fields, so serialization
 * writes them only after a setter has run, and the Reset methods return them to absent. The lists
 * are created with the object and have no setters, so callers and the deserializer both fill them
 * in place.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TradingSession2 {
	[global::ProtoBuf.ProtoContract()]
	public class SessionSegment : global::ProtoBuf.IExtensible {
		/// <summary>
		/// Gives protobuf-net the extension store, created on demand, which keeps fields with
		/// numbers this contract does not declare so they survive a read-then-write round trip.
		/// </summary>
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.__pbn__Extension, createIfMissing); }
		private global::ProtoBuf.IExtension __pbn__Extension;

		private long __pbn__session_segment_id;

		/// <summary>
		/// Field 1 is required, so it is written even when it holds 0. ZigZag encoding keeps small
		/// negative ids short: -1 is sent as 1 and 1 is sent as 2.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"session_segment_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long SessionSegmentId {
			get { return __pbn__session_segment_id; }
			set { __pbn__session_segment_id = value; }
		}

		private bool? __pbn__deleted;

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"deleted", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool Deleted {
			get { return __pbn__deleted ?? default(bool); }
			set { __pbn__deleted = value; }
		}

		/// <summary>
		/// protobuf-net calls this to decide whether to write field 2. Setting Deleted to false
		/// still counts as present, and the getter alone cannot tell an explicit false from an
		/// unset flag.
		/// </summary>
		public bool ShouldSerializeDeleted() { return __pbn__deleted != null; }

		public void ResetDeleted() { __pbn__deleted = null; }

		private long? __pbn__from_utc_time;

		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"from_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long FromUtcTime {
			get { return __pbn__from_utc_time ?? default(long); }
			set { __pbn__from_utc_time = value; }
		}

		public bool ShouldSerializeFromUtcTime() { return __pbn__from_utc_time != null; }

		public void ResetFromUtcTime() { __pbn__from_utc_time = null; }

		private long? __pbn__to_utc_time;

		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"to_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long ToUtcTime {
			get { return __pbn__to_utc_time ?? default(long); }
			set { __pbn__to_utc_time = value; }
		}

		public bool ShouldSerializeToUtcTime() { return __pbn__to_utc_time != null; }

		public void ResetToUtcTime() { __pbn__to_utc_time = null; }
		/// <summary>
		/// Readonly and never null. An empty list writes nothing for field 5, and deserialization
		/// adds the parsed entries to whatever the list already holds.
		/// </summary>
		private readonly global::System.Collections.Generic.List<SessionSchedule> __pbn__session_schedules = new global::System.Collections.Generic.List<SessionSchedule>();

		[global::ProtoBuf.ProtoMember(5, Name = @"session_schedules", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<SessionSchedule> SessionSchedules {
			get { return __pbn__session_schedules; }
		}

		private readonly global::System.Collections.Generic.List<TradingDay> __pbn__trading_days = new global::System.Collections.Generic.List<TradingDay>();

		[global::ProtoBuf.ProtoMember(6, Name = @"trading_days", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<TradingDay> TradingDays {
			get { return __pbn__trading_days; }
		}

		private readonly global::System.Collections.Generic.List<SessionHoliday> __pbn__daily_holidays = new global::System.Collections.Generic.List<SessionHoliday>();

		[global::ProtoBuf.ProtoMember(7, Name = @"daily_holidays", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<SessionHoliday> DailyHolidays {
			get { return __pbn__daily_holidays; }
		}
	}
}
