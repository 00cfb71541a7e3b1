/*
 * A protobuf-net message that pairs a repeated list of System.DayOfWeek values with an optional
 * start offset. Each enum entry is sent as its integer value, from Sunday as 0 through Saturday as
 * 6, and the readonly list is filled in place on deserialize.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TradingSession2 {
	[global::ProtoBuf.ProtoContract()]
	public class TradingDay : global::ProtoBuf.IExtensible {
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.__pbn__Extension, createIfMissing); }
		private global::ProtoBuf.IExtension __pbn__Extension;
		private readonly global::System.Collections.Generic.List<DayOfWeek> __pbn__days_of_week = new global::System.Collections.Generic.List<DayOfWeek>();

		[global::ProtoBuf.ProtoMember(1, Name = @"days_of_week", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<DayOfWeek> DaysOfWeeks {
			get { return __pbn__days_of_week; }
		}

		private long? __pbn__start_offset;

		/// <summary>
		/// Optional and ZigZag-encoded. The getter returns 0 both for an explicit zero offset and
		/// for an unset one, so only ShouldSerializeStartOffset can tell the two apart.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"start_offset", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long StartOffset {
			get { return __pbn__start_offset ?? default(long); }
			set { __pbn__start_offset = value; }
		}

		public bool ShouldSerializeStartOffset() { return __pbn__start_offset != null; }

		public void ResetStartOffset() { __pbn__start_offset = null; }
	}
}
