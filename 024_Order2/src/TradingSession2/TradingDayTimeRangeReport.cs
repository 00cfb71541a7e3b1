/*
 * A protobuf-net reply message that holds a repeated list of TradingDayTimeRange entries and an
 * optional truncated flag, in the same layout SessionTimeRangeReport uses for session ranges.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TradingSession2 {
	[global::ProtoBuf.ProtoContract()]
	public class TradingDayTimeRangeReport : global::ProtoBuf.IExtensible {
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.__pbn__Extension, createIfMissing); }
		private global::ProtoBuf.IExtension __pbn__Extension;
		/// <summary>
		/// Readonly and created with the report, so it is never null. An empty list adds nothing to
		/// the output for field 1.
		/// </summary>
		private readonly global::System.Collections.Generic.List<TradingDayTimeRange> __pbn__trading_day_time_ranges = new global::System.Collections.Generic.List<TradingDayTimeRange>();

		[global::ProtoBuf.ProtoMember(1, Name = @"trading_day_time_ranges", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<TradingDayTimeRange> TradingDayTimeRanges {
			get { return __pbn__trading_day_time_ranges; }
		}

		private bool? __pbn__truncated;

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"truncated", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool Truncated {
			get { return __pbn__truncated ?? default(bool); }
			set { __pbn__truncated = value; }
		}

		/// <summary>
		/// Field 2 is sent only after Truncated has been assigned, whether to true or to false.
		/// </summary>
		public bool ShouldSerializeTruncated() { return __pbn__truncated != null; }

		public void ResetTruncated() { __pbn__truncated = null; }
	}
}
