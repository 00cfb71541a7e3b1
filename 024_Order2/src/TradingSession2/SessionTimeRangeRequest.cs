/*
 * A protobuf-net request message that names a session info id and can optionally limit the query
 * with from and to times and a count. Each optional field has a nullable backing value with
 * ShouldSerialize and Reset companions, so the request sends only the limits the caller actually
 * set.
 */
using ProtoBuf;

namespace TradingSession2 {
	[global::ProtoBuf.ProtoContract()]
	public class SessionTimeRangeRequest : global::ProtoBuf.IExtensible {
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.__pbn__Extension, createIfMissing); }
		private global::ProtoBuf.IExtension __pbn__Extension;

		private int __pbn__session_info_id;

		/// <summary>
		/// Required and ZigZag-encoded, so the id is sent even when it is 0, and negative values
		/// stay compact.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"session_info_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int SessionInfoId {
			get { return __pbn__session_info_id; }
			set { __pbn__session_info_id = value; }
		}

		private long? __pbn__from_utc_time;

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"from_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long FromUtcTime {
			get { return __pbn__from_utc_time ?? default(long); }
			set { __pbn__from_utc_time = value; }
		}

		public bool ShouldSerializeFromUtcTime() { return __pbn__from_utc_time != null; }

		public void ResetFromUtcTime() { __pbn__from_utc_time = null; }

		private long? __pbn__to_utc_time;

		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"to_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long ToUtcTime {
			get { return __pbn__to_utc_time ?? default(long); }
			set { __pbn__to_utc_time = value; }
		}

		public bool ShouldSerializeToUtcTime() { return __pbn__to_utc_time != null; }

		public void ResetToUtcTime() { __pbn__to_utc_time = null; }

		private uint? __pbn__count;

		/// <summary>
		/// Unlike the signed numbers in this message, Count uses the plain varint format because it
		/// cannot be negative. A count explicitly set to 0 is still sent, and ShouldSerializeCount
		/// is the only way to tell it apart from an unset count.
		/// </summary>
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"count", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public uint Count {
			get { return __pbn__count ?? default(uint); }
			set { __pbn__count = value; }
		}

		public bool ShouldSerializeCount() { return __pbn__count != null; }

		public void ResetCount() { __pbn__count = null; }
	}
}
