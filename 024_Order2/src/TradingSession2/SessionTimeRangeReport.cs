/*
 * A protobuf-net reply message that carries a repeated list of SessionTimeRange entries and an
 * optional truncated flag. The list is created once and exposed without a setter, so producers add
 * ranges to it instead of replacing it.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TradingSession2 {
	[global::ProtoBuf.ProtoContract()]
	public class SessionTimeRangeReport : global::ProtoBuf.IExtensible {
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.__pbn__Extension, createIfMissing); }
		private global::ProtoBuf.IExtension __pbn__Extension;
		private readonly global::System.Collections.Generic.List<SessionTimeRange> __pbn__session_time_ranges = new global::System.Collections.Generic.List<SessionTimeRange>();

		[global::ProtoBuf.ProtoMember(1, Name = @"session_time_ranges", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<SessionTimeRange> SessionTimeRanges {
			get { return __pbn__session_time_ranges; }
		}

		private bool? __pbn__truncated;

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"truncated", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool Truncated {
			get { return __pbn__truncated ?? default(bool); }
			set { __pbn__truncated = value; }
		}

		/// <summary>
		/// Field 2 is written only after Truncated has been set. ResetTruncated returns it to
		/// absent, and the getter reports false both when the flag is absent and when it is
		/// explicitly false.
		/// </summary>
		public bool ShouldSerializeTruncated() { return __pbn__truncated != null; }

		public void ResetTruncated() { __pbn__truncated = null; }
	}
}
