/*
 * Holds one constant-volume bar as a protobuf-net message: bar time, index, trade date, scaled
 * open/high/low/close prices, volumes and an optional continuation segment. Each optional scalar
 * lives in a nullable backing field, so an unset value is kept apart from one set to zero. The
 * getter hides that difference by returning the type default, the matching ShouldSerialize method
 * tells protobuf-net whether to write the field, and Reset returns it to unset. Tags this contract
 * does not know are kept in the extension store, so they survive a read and rewrite.
 */
namespace Historical2
{
  [global::ProtoBuf.ProtoContract()]
  public class ConstantVolumeBar :
    global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// ZigZag maps signed values to small unsigned ones before varint encoding (0→0, -1→1, 1→2,
    /// -2→3). A negative number therefore costs a few bytes rather than the ten a plain varint
    /// needs, and the same holds for every signed field below.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"bar_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long BarUtcTime
    {
      get => __pbn__BarUtcTime.GetValueOrDefault();
      set => __pbn__BarUtcTime = value;
    }
    /// <summary>
    /// protobuf-net finds this method by its name pattern and calls it to decide whether to emit
    /// tag 1. After construction BarUtcTime reads 0 and nothing is written, but after BarUtcTime =
    /// 0 the field is written as 0.
    /// </summary>
    public bool ShouldSerializeBarUtcTime() => __pbn__BarUtcTime.HasValue;
    public void ResetBarUtcTime() => __pbn__BarUtcTime = null;
    private long? __pbn__BarUtcTime;

    [global::ProtoBuf.ProtoMember(2, Name = @"index", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int Index
    {
      get => __pbn__Index.GetValueOrDefault();
      set => __pbn__Index = value;
    }
    public bool ShouldSerializeIndex() => __pbn__Index.HasValue;
    public void ResetIndex() => __pbn__Index = null;
    private int? __pbn__Index;

    [global::ProtoBuf.ProtoMember(3, Name = @"trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long TradeDate
    {
      get => __pbn__TradeDate.GetValueOrDefault();
      set => __pbn__TradeDate = value;
    }
    public bool ShouldSerializeTradeDate() => __pbn__TradeDate.HasValue;
    public void ResetTradeDate() => __pbn__TradeDate = null;
    private long? __pbn__TradeDate;

    [global::ProtoBuf.ProtoMember(4, Name = @"scaled_open_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long ScaledOpenPrice
    {
      get => __pbn__ScaledOpenPrice.GetValueOrDefault();
      set => __pbn__ScaledOpenPrice = value;
    }
    public bool ShouldSerializeScaledOpenPrice() => __pbn__ScaledOpenPrice.HasValue;
    public void ResetScaledOpenPrice() => __pbn__ScaledOpenPrice = null;
    private long? __pbn__ScaledOpenPrice;

    [global::ProtoBuf.ProtoMember(5, Name = @"scaled_high_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long ScaledHighPrice
    {
      get => __pbn__ScaledHighPrice.GetValueOrDefault();
      set => __pbn__ScaledHighPrice = value;
    }
    public bool ShouldSerializeScaledHighPrice() => __pbn__ScaledHighPrice.HasValue;
    public void ResetScaledHighPrice() => __pbn__ScaledHighPrice = null;
    private long? __pbn__ScaledHighPrice;

    [global::ProtoBuf.ProtoMember(6, Name = @"scaled_low_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long ScaledLowPrice
    {
      get => __pbn__ScaledLowPrice.GetValueOrDefault();
      set => __pbn__ScaledLowPrice = value;
    }
    public bool ShouldSerializeScaledLowPrice() => __pbn__ScaledLowPrice.HasValue;
    public void ResetScaledLowPrice() => __pbn__ScaledLowPrice = null;
    private long? __pbn__ScaledLowPrice;

    [global::ProtoBuf.ProtoMember(7, Name = @"scaled_close_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long ScaledClosePrice
    {
      get => __pbn__ScaledClosePrice.GetValueOrDefault();
      set => __pbn__ScaledClosePrice = value;
    }
    public bool ShouldSerializeScaledClosePrice() => __pbn__ScaledClosePrice.HasValue;
    public void ResetScaledClosePrice() => __pbn__ScaledClosePrice = null;
    private long? __pbn__ScaledClosePrice;

    /// <summary>
    /// Tag 8 is unsigned, so it has no ZigZag format, and it is marked obsolete. Volume under tag
    /// 11 carries the volume as a Cqg.Decimal. Both tags stay mapped, so a message carrying tag 8
    /// still fills ScaledVolume when read.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, Name = @"scaled_volume", IsRequired = false)]
    [global::System.Obsolete]
    public ulong ScaledVolume
    {
      get => __pbn__ScaledVolume.GetValueOrDefault();
      set => __pbn__ScaledVolume = value;
    }
    public bool ShouldSerializeScaledVolume() => __pbn__ScaledVolume.HasValue;
    public void ResetScaledVolume() => __pbn__ScaledVolume = null;
    private ulong? __pbn__ScaledVolume;

    /// <summary>
    /// Tag numbers, not declaration order, define the wire layout, so 11 sitting between 8 and 9
    /// changes nothing, but renumbering would break existing messages. This message-typed property
    /// has no ShouldSerialize or Reset pair and starts from default!.
    /// </summary>
    [global::ProtoBuf.ProtoMember(11, Name = @"volume", IsRequired = false)]
    public global::Cqg.Decimal Volume { get; set; } = default!;

    [global::ProtoBuf.ProtoMember(9, Name = @"tick_volume", IsRequired = false)]
    public ulong TickVolume
    {
      get => __pbn__TickVolume.GetValueOrDefault();
      set => __pbn__TickVolume = value;
    }
    public bool ShouldSerializeTickVolume() => __pbn__TickVolume.HasValue;
    public void ResetTickVolume() => __pbn__TickVolume = null;
    private ulong? __pbn__TickVolume;

    [global::ProtoBuf.ProtoMember(10, Name = @"continuation_segment", IsRequired = false)]
    public Historical2.ContinuationSegment ContinuationSegment { get; set; } = default!;

    /// <summary>
    /// Extensible.GetExtensionObject creates this store lazily, only when createIfMissing is true.
    /// It holds tags read from the wire that match no member above.
    /// </summary>
    private global::ProtoBuf.IExtension? __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
