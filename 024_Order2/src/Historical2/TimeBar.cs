/*
 * Holds one time bar as a protobuf-net message: a required UTC bar time plus optional scaled
 * prices, volumes, open interest, tick counts, trade date and a continuation segment, each bound
 * to a fixed wire tag. Each optional scalar keeps a nullable backing field, so the class can tell
 * "never set" apart from "set to zero". The public property hides that null as the type's default
 * value. The matching ShouldSerialize method tells protobuf-net whether to write the field, and
 * the Reset method puts it back to the unset state. Fields the contract does not know are kept in
 * the extension object.
 */
namespace Historical2
{
  [global::ProtoBuf.ProtoContract()]
  public class TimeBar : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Storage for fields read from the wire that match no tag declared here; protobuf-net fills it
    /// through GetExtensionObject so that unknown data can survive a read and write cycle.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Not nullable, because tag 1 is required and is always written, even when its value is 0.
    /// </summary>
    private long _bar_utc_time;
    /// <summary>
    /// A null value means absent. For example, after new TimeBar(), ScaledOpenPrice reads 0 and
    /// ShouldSerializeScaledOpenPrice returns false, so tag 2 is not written; after setting it to
    /// 0, it still reads 0 but is now written.
    /// </summary>
    private int? _scaled_open_price;
    private int? _scaled_high_price;
    private int? _scaled_low_price;
    private int? _scaled_close_price;
    private ulong? _scaled_volume;
    /// <summary>
    /// The Cqg.Decimal members have no ShouldSerialize or Reset pair; whether they are written
    /// depends only on how protobuf-net treats the value held.
    /// </summary>
    private Cqg.Decimal _volume;
    private long? _trade_date;
    private ulong? _scaled_commodity_volume;
    private Cqg.Decimal _commodity_volume;
    private ulong? _scaled_open_interest;
    private Cqg.Decimal _open_interest;
    private ulong? _scaled_commodity_open_interest;
    private Cqg.Decimal _commodity_open_interest;
    private int? _scaled_settlement_price;
    private ulong? _tick_volume;
    private ulong? _commodity_tick_volume;
    private ContinuationSegment _continuation_segment;

    /// <summary>
    /// Explicit interface implementation that protobuf-net calls. With createIfMissing false it may
    /// give back nothing when no unknown fields were seen; with true it creates the store lazily in
    /// extensionObject.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    /// <summary>
    /// ZigZag maps signed values to small unsigned varints (for example -1 becomes 1 and 1 becomes
    /// 2), so negative times and prices stay short on the wire.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"bar_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long BarUtcTime
    {
      get => this._bar_utc_time;
      set => this._bar_utc_time = value;
    }

    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"scaled_open_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int ScaledOpenPrice
    {
      // The null-coalescing step returns 0 for an absent price, so callers must check
      // ShouldSerializeScaledOpenPrice to tell a real zero from a missing one.
      get => this._scaled_open_price ?? default;
      set => this._scaled_open_price = value;
    }

    /// <summary>
    /// protobuf-net finds this method by its name pattern and skips tag 2 when it returns false.
    /// </summary>
    public bool ShouldSerializeScaledOpenPrice() => this._scaled_open_price != null;

    /// <summary>
    /// default for int? is null, so this makes the field absent again rather than setting it to
    /// zero.
    /// </summary>
    public void ResetScaledOpenPrice() => this._scaled_open_price = default;

    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"scaled_high_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int ScaledHighPrice
    {
      get => this._scaled_high_price ?? default;
      set => this._scaled_high_price = value;
    }

    public bool ShouldSerializeScaledHighPrice() => this._scaled_high_price != null;

    public void ResetScaledHighPrice() => this._scaled_high_price = default;

    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"scaled_low_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int ScaledLowPrice
    {
      get => this._scaled_low_price ?? default;
      set => this._scaled_low_price = value;
    }

    public bool ShouldSerializeScaledLowPrice() => this._scaled_low_price != null;

    public void ResetScaledLowPrice() => this._scaled_low_price = default;

    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"scaled_close_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int ScaledClosePrice
    {
      get => this._scaled_close_price ?? default;
      set => this._scaled_close_price = value;
    }

    public bool ShouldSerializeScaledClosePrice() => this._scaled_close_price != null;

    public void ResetScaledClosePrice() => this._scaled_close_price = default;

    /// <summary>
    /// Marked obsolete while the Decimal member under tag 15 carries volume. Both tags can still be
    /// read and written independently, and neither one updates the other.
    /// </summary>
    [global::System.ObsoleteAttribute]
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"scaled_volume")]
    public ulong ScaledVolume
    {
      get => this._scaled_volume ?? default;
      set => this._scaled_volume = value;
    }

    public bool ShouldSerializeScaledVolume() => this._scaled_volume != null;

    public void ResetScaledVolume() => this._scaled_volume = default;

    /// <summary>
    /// Tags, not declaration order, identify fields on the wire; renumbering any tag here breaks
    /// reading data already encoded with the old number.
    /// </summary>
    [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"volume")]
    public Cqg.Decimal Volume
    {
      get => this._volume;
      set => this._volume = value;
    }

    /// <summary>
    /// Signed and ZigZag-encoded like the prices, and optional, so an unset trade date reads as 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long TradeDate
    {
      get => this._trade_date ?? default;
      set => this._trade_date = value;
    }

    public bool ShouldSerializeTradeDate() => this._trade_date != null;

    public void ResetTradeDate() => this._trade_date = default;

    [global::System.ObsoleteAttribute]
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"scaled_commodity_volume")]
    public ulong ScaledCommodityVolume
    {
      get => this._scaled_commodity_volume ?? default;
      set => this._scaled_commodity_volume = value;
    }

    public bool ShouldSerializeScaledCommodityVolume() => this._scaled_commodity_volume != null;

    public void ResetScaledCommodityVolume() => this._scaled_commodity_volume = default;

    [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"commodity_volume")]
    public Cqg.Decimal CommodityVolume
    {
      get => this._commodity_volume;
      set => this._commodity_volume = value;
    }

    [global::System.ObsoleteAttribute]
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"scaled_open_interest")]
    public ulong ScaledOpenInterest
    {
      get => this._scaled_open_interest ?? default;
      set => this._scaled_open_interest = value;
    }

    public bool ShouldSerializeScaledOpenInterest() => this._scaled_open_interest != null;

    public void ResetScaledOpenInterest() => this._scaled_open_interest = default;

    [global::ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"open_interest")]
    public Cqg.Decimal OpenInterest
    {
      get => this._open_interest;
      set => this._open_interest = value;
    }

    [global::System.ObsoleteAttribute]
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"scaled_commodity_open_interest")]
    public ulong ScaledCommodityOpenInterest
    {
      get => this._scaled_commodity_open_interest ?? default;
      set => this._scaled_commodity_open_interest = value;
    }

    public bool ShouldSerializeScaledCommodityOpenInterest() => this._scaled_commodity_open_interest != null;

    public void ResetScaledCommodityOpenInterest() => this._scaled_commodity_open_interest = default;

    [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"commodity_open_interest")]
    public Cqg.Decimal CommodityOpenInterest
    {
      get => this._commodity_open_interest;
      set => this._commodity_open_interest = value;
    }

    /// <summary>
    /// Follows the same presence pattern as the other scaled prices, under tag 11.
    /// </summary>
    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"scaled_settlement_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int ScaledSettlementPrice
    {
      get => this._scaled_settlement_price ?? default;
      set => this._scaled_settlement_price = value;
    }

    public bool ShouldSerializeScaledSettlementPrice() => this._scaled_settlement_price != null;

    public void ResetScaledSettlementPrice() => this._scaled_settlement_price = default;

    /// <summary>
    /// No DataFormat is given, so this unsigned count is written as a plain varint, not with
    /// ZigZag.
    /// </summary>
    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"tick_volume")]
    public ulong TickVolume
    {
      get => this._tick_volume ?? default;
      set => this._tick_volume = value;
    }

    public bool ShouldSerializeTickVolume() => this._tick_volume != null;

    public void ResetTickVolume() => this._tick_volume = default;

    [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"commodity_tick_volume")]
    public ulong CommodityTickVolume
    {
      get => this._commodity_tick_volume ?? default;
      set => this._commodity_tick_volume = value;
    }

    public bool ShouldSerializeCommodityTickVolume() => this._commodity_tick_volume != null;

    public void ResetCommodityTickVolume() => this._commodity_tick_volume = default;

    /// <summary>
    /// A nested message held by reference; when it is null, protobuf-net writes nothing for tag 14.
    /// </summary>
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"continuation_segment")]
    public ContinuationSegment ContinuationSegment
    {
      get => this._continuation_segment;
      set => this._continuation_segment = value;
    }
  }

}
