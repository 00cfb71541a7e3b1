/*
 * Holds one protobuf-net message with an instrument's market values: prices as scaled integers,
 * volumes and open interest, a required day index and trade date, and nested yields. Each optional
 * scalar has a nullable backing field, so the class can tell "never set" apart from "set to zero".
 * The getter falls back to zero, the ShouldSerialize method lets protobuf-net write the field only
 * once it has been assigned, and the Reset method makes it unset again. Volume and open interest
 * appear twice: as an obsolete scaled integer and as a Quarevia.Decimal under a separate tag.
 */
using System;
using ProtoBuf;

namespace MarketData2 {
	[global::ProtoBuf.ProtoContract]
	public class MarketValues: global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// Holds wire fields this class does not declare, created only on demand through the
		/// IExtensible hook, so a read-then-write round trip keeps them.
		/// </summary>
		private ProtoBuf.IExtension __pbn__extensionData;
		/// <summary>
		/// Null means the field is absent from the message; the matching ShouldSerialize and Reset
		/// methods read and clear exactly this state.
		/// </summary>
		private int? _scaled_open_price;
		private int? _scaled_high_price;
		private int? _scaled_low_price;
		private int? _scaled_last_price;
		private int? _scaled_yesterday_settlement;
		private ulong? _scaled_total_volume;
		private Quarevia.Decimal _total_volume;
		private int? _scaled_yesterday_last;
		private int? _scaled_indicative_open;
		private ulong? _scaled_indicative_open_volume;
		private Quarevia.Decimal _indicative_open_volume;
		/// <summary>
		/// This field is not nullable because its member is required, so it has no presence
		/// tracking and no ShouldSerialize or Reset pair.
		/// </summary>
		private int _day_index;
		private long? _scaled_open_interest;
		private Quarevia.Decimal _open_interest;
		private uint? _tick_volume;
		private int? _scaled_settlement;
		private int? _scaled_marker_price;
		private int? _scaled_last_trade_price;
		/// <summary>
		/// Reference-typed members like this array, the decimals and the nested yields need no
		/// presence flag, because protobuf-net skips a null reference when writing.
		/// </summary>
		private uint[] _cleared_fields;
		private long _trade_date;
		private uint? _session_index;
		private MarketData2.MarketYields _market_yields;
		private int? _scaled_currency_rate_price;

		/// <summary>
		/// With createIfMissing false, this returns whatever is stored and does not allocate an
		/// empty extension.
		/// </summary>
		ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

		/// <summary>
		/// ZigZag encoding keeps small negative prices short on the wire: -1 becomes 1, 1 becomes 2
		/// and -2 becomes 3, instead of a ten-byte varint for every negative value.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"scaled_open_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledOpenPrice
		{
			// An unset price reads as 0, so a 0 here does not prove the price was sent; call
			// ShouldSerializeScaledOpenPrice to tell the two apart.
			get { return _scaled_open_price ?? default(int); }
			set { _scaled_open_price = value; }
		}
		/// <summary>
		/// protobuf-net finds this method by its ShouldSerialize-plus-property name; renaming
		/// either side breaks the pairing, and the field would then always be written.
		/// </summary>
		public bool ShouldSerializeScaledOpenPrice() => _scaled_open_price != null;
		/// <summary>
		/// After a reset the getter returns 0 and the field is left out of the next serialization.
		/// </summary>
		public void ResetScaledOpenPrice() => _scaled_open_price = null;

		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"scaled_high_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledHighPrice
		{
			get { return _scaled_high_price ?? default(int); }
			set { _scaled_high_price = value; }
		}
		public bool ShouldSerializeScaledHighPrice() => _scaled_high_price != null;
		public void ResetScaledHighPrice() => _scaled_high_price = null;

		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"scaled_low_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledLowPrice
		{
			get { return _scaled_low_price ?? default(int); }
			set { _scaled_low_price = value; }
		}
		public bool ShouldSerializeScaledLowPrice() => _scaled_low_price != null;
		public void ResetScaledLowPrice() => _scaled_low_price = null;

		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"scaled_last_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledLastPrice
		{
			get { return _scaled_last_price ?? default(int); }
			set { _scaled_last_price = value; }
		}
		public bool ShouldSerializeScaledLastPrice() => _scaled_last_price != null;
		public void ResetScaledLastPrice() => _scaled_last_price = null;

		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"scaled_yesterday_settlement", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledYesterdaySettlement
		{
			get { return _scaled_yesterday_settlement ?? default(int); }
			set { _scaled_yesterday_settlement = value; }
		}
		public bool ShouldSerializeScaledYesterdaySettlement() => _scaled_yesterday_settlement != null;
		public void ResetScaledYesterdaySettlement() => _scaled_yesterday_settlement = null;

		/// <summary>
		/// This member is unsigned, so it uses a plain varint without ZigZag; the decimal under tag
		/// 21 carries the same quantity in its newer form.
		/// </summary>
		[global::System.ObsoleteAttribute]
		[global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"scaled_total_volume")]
		public ulong ScaledTotalVolume
		{
			get { return _scaled_total_volume ?? default(ulong); }
			set { _scaled_total_volume = value; }
		}
		public bool ShouldSerializeScaledTotalVolume() => _scaled_total_volume != null;
		public void ResetScaledTotalVolume() => _scaled_total_volume = null;

		/// <summary>
		/// Has no ShouldSerialize method, because a null decimal is simply not written.
		/// </summary>
		[global::ProtoBuf.ProtoMember(21, IsRequired = false, Name=@"total_volume")]
		public Quarevia.Decimal TotalVolume
		{
			get { return _total_volume; }
			set { _total_volume = value; }
		}

		[global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"scaled_yesterday_last", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledYesterdayLast
		{
			get { return _scaled_yesterday_last ?? default(int); }
			set { _scaled_yesterday_last = value; }
		}
		public bool ShouldSerializeScaledYesterdayLast() => _scaled_yesterday_last != null;
		public void ResetScaledYesterdayLast() => _scaled_yesterday_last = null;

		[global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"scaled_indicative_open", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledIndicativeOpen
		{
			get { return _scaled_indicative_open ?? default(int); }
			set { _scaled_indicative_open = value; }
		}
		public bool ShouldSerializeScaledIndicativeOpen() => _scaled_indicative_open != null;
		public void ResetScaledIndicativeOpen() => _scaled_indicative_open = null;

		[global::System.ObsoleteAttribute]
		[global::ProtoBuf.ProtoMember(15, IsRequired = false, Name=@"scaled_indicative_open_volume")]
		public ulong ScaledIndicativeOpenVolume
		{
			get { return _scaled_indicative_open_volume ?? default(ulong); }
			set { _scaled_indicative_open_volume = value; }
		}
		public bool ShouldSerializeScaledIndicativeOpenVolume() => _scaled_indicative_open_volume != null;
		public void ResetScaledIndicativeOpenVolume() => _scaled_indicative_open_volume = null;

		[global::ProtoBuf.ProtoMember(22, IsRequired = false, Name=@"indicative_open_volume")]
		public Quarevia.Decimal IndicativeOpenVolume
		{
			get { return _indicative_open_volume; }
			set { _indicative_open_volume = value; }
		}

		/// <summary>
		/// A required member is always written, even when it is 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"day_index", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int DayIndex
		{
			get { return _day_index; }
			set { _day_index = value; }
		}

		/// <summary>
		/// This is a 64-bit ZigZag value; the decimal under tag 23 is its replacement form.
		/// </summary>
		[global::System.ObsoleteAttribute]
		[global::ProtoBuf.ProtoMember(10, IsRequired = false, Name=@"scaled_open_interest", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long ScaledOpenInterest
		{
			get { return _scaled_open_interest ?? default(long); }
			set { _scaled_open_interest = value; }
		}
		public bool ShouldSerializeScaledOpenInterest() => _scaled_open_interest != null;
		public void ResetScaledOpenInterest() => _scaled_open_interest = null;

		[global::ProtoBuf.ProtoMember(23, IsRequired = false, Name=@"open_interest")]
		public Quarevia.Decimal OpenInterest
		{
			get { return _open_interest; }
			set { _open_interest = value; }
		}

		/// <summary>
		/// Counts are unsigned, so no ZigZag is applied; the value is written as a plain varint.
		/// </summary>
		[global::ProtoBuf.ProtoMember(11, IsRequired = false, Name=@"tick_volume")]
		public uint TickVolume
		{
			get { return _tick_volume ?? default(uint); }
			set { _tick_volume = value; }
		}
		public bool ShouldSerializeTickVolume() => _tick_volume != null;
		public void ResetTickVolume() => _tick_volume = null;

		[global::ProtoBuf.ProtoMember(12, IsRequired = false, Name=@"scaled_settlement", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledSettlement
		{
			get { return _scaled_settlement ?? default(int); }
			set { _scaled_settlement = value; }
		}
		public bool ShouldSerializeScaledSettlement() => _scaled_settlement != null;
		public void ResetScaledSettlement() => _scaled_settlement = null;

		[global::ProtoBuf.ProtoMember(18, IsRequired = false, Name=@"scaled_marker_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledMarkerPrice
		{
			get { return _scaled_marker_price ?? default(int); }
			set { _scaled_marker_price = value; }
		}
		public bool ShouldSerializeScaledMarkerPrice() => _scaled_marker_price != null;
		public void ResetScaledMarkerPrice() => _scaled_marker_price = null;

		[global::ProtoBuf.ProtoMember(19, IsRequired = false, Name=@"scaled_last_trade_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledLastTradePrice
		{
			get { return _scaled_last_trade_price ?? default(int); }
			set { _scaled_last_trade_price = value; }
		}
		public bool ShouldSerializeScaledLastTradePrice() => _scaled_last_trade_price != null;
		public void ResetScaledLastTradePrice() => _scaled_last_trade_price = null;

		/// <summary>
		/// The getter returns the stored array itself, not a copy, so changes made through it
		/// change this message.
		/// </summary>
		[global::ProtoBuf.ProtoMember(13, IsRequired = false, Name=@"cleared_fields")]
		public uint[] ClearedFields
		{
			get { return _cleared_fields; }
			set { _cleared_fields = value; }
		}

		/// <summary>
		/// Written on every serialization because it is required. ZigZag is set, so a negative
		/// value would still encode compactly.
		/// </summary>
		[global::ProtoBuf.ProtoMember(14, IsRequired = true, Name=@"trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public long TradeDate
		{
			get { return _trade_date; }
			set { _trade_date = value; }
		}

		/// <summary>
		/// Like the other optional scalars, this reads as 0 when unset, so presence must be checked
		/// with ShouldSerializeSessionIndex.
		/// </summary>
		[global::ProtoBuf.ProtoMember(17, IsRequired = false, Name=@"session_index")]
		public uint SessionIndex
		{
			get { return _session_index ?? default(uint); }
			set { _session_index = value; }
		}
		public bool ShouldSerializeSessionIndex() => _session_index != null;
		public void ResetSessionIndex() => _session_index = null;

		/// <summary>
		/// A nested message under tag 16; protobuf-net writes it as a length-delimited field when
		/// it is not null.
		/// </summary>
		[global::ProtoBuf.ProtoMember(16, IsRequired = false, Name=@"market_yields")]
		public MarketData2.MarketYields MarketYields
		{
			get { return _market_yields; }
			set { _market_yields = value; }
		}

		/// <summary>
		/// Tag numbers, not declaration order, identify the fields on the wire. Changing any number
		/// here would break reading data already written with the old number.
		/// </summary>
		[global::ProtoBuf.ProtoMember(20, IsRequired = false, Name=@"scaled_currency_rate_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
		public int ScaledCurrencyRatePrice
		{
			get { return _scaled_currency_rate_price ?? default(int); }
			set { _scaled_currency_rate_price = value; }
		}
		/// <summary>
		/// This is the last presence pair. Every optional scalar in the class follows the same
		/// nullable field, ShouldSerialize and Reset pattern.
		/// </summary>
		public bool ShouldSerializeScaledCurrencyRatePrice() => _scaled_currency_rate_price != null;
		public void ResetScaledCurrencyRatePrice() => _scaled_currency_rate_price = null;
	}

}
