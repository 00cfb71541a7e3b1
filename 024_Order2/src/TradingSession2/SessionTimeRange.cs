/*
 * A protobuf-net message that describes one session window with four required time points, a
 * required trade date and a required session name, all stored as plain fields with no presence
 * tracking. Every member is written on each serialize, so a range built without setting a value
 * sends 0 instead of leaving the field out.
 */
using ProtoBuf;

namespace TradingSession2 {
	[global::ProtoBuf.ProtoContract()]
	public class SessionTimeRange : global::ProtoBuf.IExtensible {
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.__pbn__Extension, createIfMissing); }
		private global::ProtoBuf.IExtension __pbn__Extension;

		private long __pbn__pre_open_utc_time;

		/// <summary>
		/// Fields 1 to 5 all use ZigZag, so a negative value takes no more bytes than a positive
		/// value of the same size. Nothing here checks that pre-open, open, close and post-close
		/// come in order.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"pre_open_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long PreOpenUtcTime {
			get { return __pbn__pre_open_utc_time; }
			set { __pbn__pre_open_utc_time = value; }
		}

		private long __pbn__open_utc_time;

		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"open_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long OpenUtcTime {
			get { return __pbn__open_utc_time; }
			set { __pbn__open_utc_time = value; }
		}

		private long __pbn__close_utc_time;

		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"close_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long CloseUtcTime {
			get { return __pbn__close_utc_time; }
			set { __pbn__close_utc_time = value; }
		}

		private long __pbn__post_close_utc_time;

		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"post_close_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long PostCloseUtcTime {
			get { return __pbn__post_close_utc_time; }
			set { __pbn__post_close_utc_time = value; }
		}

		private long __pbn__trade_date;

		[global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long TradeDate {
			get { return __pbn__trade_date; }
			set { __pbn__trade_date = value; }
		}

		private string __pbn__session_name;

		/// <summary>
		/// Because it is required, the name is written on every serialize as a length-prefixed
		/// string, unlike the optional fields elsewhere that can be skipped.
		/// </summary>
		[global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"session_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string SessionName {
			get { return __pbn__session_name; }
			set { __pbn__session_name = value; }
		}
	}
}
