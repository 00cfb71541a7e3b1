/*
 * Declares three protobuf-net message contracts: a point-and-figure bar, a pair of required
 * point-and-figure parameters, and a range bar. Each optional scalar is stored in a nullable
 * backing field, so the object remembers whether the value was ever set. protobuf-net calls the
 * ShouldSerializeX methods to decide what to write, and the ResetX methods put a field back to
 * unset. Fields read from the wire that match no member are kept in per-instance extension
 * storage. The classes hold no other logic, so the tag numbers in the attributes are the real
 * contract with other readers and writers.
 */
namespace Historical2;

[global::ProtoBuf.ProtoContractAttribute()]
public class PointAndFigureBar : global::ProtoBuf.IExtensible
{
    /// <summary>
    /// Holds fields read from the wire whose tag numbers match no member here, so a message that is
    /// read and written again keeps them. It stays null until the library asks for it with
    /// createIfMissing set.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    /// <summary>
    /// Implemented explicitly, so it is reachable only through the IExtensible interface that
    /// protobuf-net uses, not as a public member of the bar.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// The tag number identifies this field on the wire, not the property name or its declaration
    /// position, and changing it makes older data unreadable as this member. ZigZag maps signed
    /// values to unsigned ones so small negatives stay short: 0 becomes 0, -1 becomes 1, 1 becomes
    /// 2 and -2 becomes 3. A plain varint spends ten bytes on any negative long.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"bar_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long BarUtcTime
    {
        // An unset field reads as 0, the same as an explicit 0; only ShouldSerializeBarUtcTime
        // tells the two apart.
        get => __pbn__BarUtcTime.GetValueOrDefault();
        set => __pbn__BarUtcTime = value;
    }
    /// <summary>
    /// protobuf-net checks this before writing, so a value explicitly set to 0 is still written,
    /// while a never-set or reset value is left out.
    /// </summary>
    public bool ShouldSerializeBarUtcTime() => __pbn__BarUtcTime != null;
    /// <summary>
    /// Clears presence rather than storing 0, so after this call the field is omitted on the next
    /// write.
    /// </summary>
    public void ResetBarUtcTime() => __pbn__BarUtcTime = null;
    private long? __pbn__BarUtcTime;

    [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"index", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public int Index
    {
        get => __pbn__Index.GetValueOrDefault();
        set => __pbn__Index = value;
    }
    public bool ShouldSerializeIndex() => __pbn__Index != null;
    public void ResetIndex() => __pbn__Index = null;
    private int? __pbn__Index;

    [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long TradeDate
    {
        get => __pbn__TradeDate.GetValueOrDefault();
        set => __pbn__TradeDate = value;
    }
    public bool ShouldSerializeTradeDate() => __pbn__TradeDate != null;
    public void ResetTradeDate() => __pbn__TradeDate = null;
    private long? __pbn__TradeDate;

    [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"pf_scaled_open_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long PfScaledOpenPrice
    {
        get => __pbn__PfScaledOpenPrice.GetValueOrDefault();
        set => __pbn__PfScaledOpenPrice = value;
    }
    public bool ShouldSerializePfScaledOpenPrice() => __pbn__PfScaledOpenPrice != null;
    public void ResetPfScaledOpenPrice() => __pbn__PfScaledOpenPrice = null;
    private long? __pbn__PfScaledOpenPrice;

    [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"pf_scaled_high_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long PfScaledHighPrice
    {
        get => __pbn__PfScaledHighPrice.GetValueOrDefault();
        set => __pbn__PfScaledHighPrice = value;
    }
    public bool ShouldSerializePfScaledHighPrice() => __pbn__PfScaledHighPrice != null;
    public void ResetPfScaledHighPrice() => __pbn__PfScaledHighPrice = null;
    private long? __pbn__PfScaledHighPrice;

    [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"pf_scaled_low_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long PfScaledLowPrice
    {
        get => __pbn__PfScaledLowPrice.GetValueOrDefault();
        set => __pbn__PfScaledLowPrice = value;
    }
    public bool ShouldSerializePfScaledLowPrice() => __pbn__PfScaledLowPrice != null;
    public void ResetPfScaledLowPrice() => __pbn__PfScaledLowPrice = null;
    private long? __pbn__PfScaledLowPrice;

    [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"pf_scaled_close_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long PfScaledClosePrice
    {
        get => __pbn__PfScaledClosePrice.GetValueOrDefault();
        set => __pbn__PfScaledClosePrice = value;
    }
    public bool ShouldSerializePfScaledClosePrice() => __pbn__PfScaledClosePrice != null;
    public void ResetPfScaledClosePrice() => __pbn__PfScaledClosePrice = null;
    private long? __pbn__PfScaledClosePrice;

    [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"scaled_high_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long ScaledHighPrice
    {
        get => __pbn__ScaledHighPrice.GetValueOrDefault();
        set => __pbn__ScaledHighPrice = value;
    }
    public bool ShouldSerializeScaledHighPrice() => __pbn__ScaledHighPrice != null;
    public void ResetScaledHighPrice() => __pbn__ScaledHighPrice = null;
    private long? __pbn__ScaledHighPrice;

    [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"scaled_low_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long ScaledLowPrice
    {
        get => __pbn__ScaledLowPrice.GetValueOrDefault();
        set => __pbn__ScaledLowPrice = value;
    }
    public bool ShouldSerializeScaledLowPrice() => __pbn__ScaledLowPrice != null;
    public void ResetScaledLowPrice() => __pbn__ScaledLowPrice = null;
    private long? __pbn__ScaledLowPrice;

    /// <summary>
    /// Marked obsolete, so any code that reads or writes it gets a compiler warning, but it still
    /// carries tag 10 and is written when set. It is unsigned, so no ZigZag is needed and it is
    /// encoded as a plain varint.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"scaled_volume", IsRequired = false)]
    [global::System.Obsolete]
    public ulong ScaledVolume
    {
        get => __pbn__ScaledVolume.GetValueOrDefault();
        set => __pbn__ScaledVolume = value;
    }
    public bool ShouldSerializeScaledVolume() => __pbn__ScaledVolume != null;
    public void ResetScaledVolume() => __pbn__ScaledVolume = null;
    private ulong? __pbn__ScaledVolume;

    /// <summary>
    /// Declared before tag 11 but numbered 14, because declaration order has no bearing on the tag.
    /// As a reference-type auto-property it has no presence flag: null means the field is absent
    /// and is not written.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(14, Name = @"volume", IsRequired = false)]
    public global::Quarevia.Decimal Volume { get; set; }

    [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"tick_volume", IsRequired = false)]
    public ulong TickVolume
    {
        get => __pbn__TickVolume.GetValueOrDefault();
        set => __pbn__TickVolume = value;
    }
    public bool ShouldSerializeTickVolume() => __pbn__TickVolume != null;
    public void ResetTickVolume() => __pbn__TickVolume = null;
    private ulong? __pbn__TickVolume;

    /// <summary>
    /// Kept nullable like the numeric fields. A bar whose direction was never set reads as false
    /// but is not written, unlike one explicitly set to false.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(12, Name = @"up", IsRequired = false)]
    public bool Up
    {
        get => __pbn__Up.GetValueOrDefault();
        set => __pbn__Up = value;
    }
    public bool ShouldSerializeUp() => __pbn__Up != null;
    public void ResetUp() => __pbn__Up = null;
    private bool? __pbn__Up;

    /// <summary>
    /// No backing field or ShouldSerialize pair; a null segment is simply left out of the output.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(13, Name = @"continuation_segment", IsRequired = false)]
    public ContinuationSegment ContinuationSegment { get; set; }
}

[global::ProtoBuf.ProtoContractAttribute()]
public class PointAndFigureParameters : global::ProtoBuf.IExtensible
{
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// IsRequired makes protobuf-net write this value even when it is 0. The plain uint property
    /// has no nullable backing, so it cannot be marked absent.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"box_size", IsRequired = true)]
    public uint BoxSize { get; set; }

    /// <summary>
    /// Same rule as BoxSize: always written, with 0 as the value of a freshly constructed instance.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"reversal", IsRequired = true)]
    public uint Reversal { get; set; }
}

/// <summary>
/// Tags belong to each message, so members sharing names with PointAndFigureBar are not bound to
/// the same numbers. Tags 1 to 3 match, but the prices, volumes and segment are numbered
/// differently, and this bar has no pf_ prices and no Up flag.
/// </summary>
[global::ProtoBuf.ProtoContractAttribute()]
public class RangeBar : global::ProtoBuf.IExtensible
{
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"bar_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long BarUtcTime
    {
        get => __pbn__BarUtcTime.GetValueOrDefault();
        set => __pbn__BarUtcTime = value;
    }
    public bool ShouldSerializeBarUtcTime() => __pbn__BarUtcTime != null;
    public void ResetBarUtcTime() => __pbn__BarUtcTime = null;
    private long? __pbn__BarUtcTime;

    [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"index", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public int Index
    {
        get => __pbn__Index.GetValueOrDefault();
        set => __pbn__Index = value;
    }
    public bool ShouldSerializeIndex() => __pbn__Index != null;
    public void ResetIndex() => __pbn__Index = null;
    private int? __pbn__Index;

    [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long TradeDate
    {
        get => __pbn__TradeDate.GetValueOrDefault();
        set => __pbn__TradeDate = value;
    }
    public bool ShouldSerializeTradeDate() => __pbn__TradeDate != null;
    public void ResetTradeDate() => __pbn__TradeDate = null;
    private long? __pbn__TradeDate;

    /// <summary>
    /// Unlike the point-and-figure bar, which has pf_ scaled prices at tags 4 to 7 and plain scaled
    /// high and low at 8 and 9, this bar has a single scaled price set at tags 4 to 7.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"scaled_open_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long ScaledOpenPrice
    {
        get => __pbn__ScaledOpenPrice.GetValueOrDefault();
        set => __pbn__ScaledOpenPrice = value;
    }
    public bool ShouldSerializeScaledOpenPrice() => __pbn__ScaledOpenPrice != null;
    public void ResetScaledOpenPrice() => __pbn__ScaledOpenPrice = null;
    private long? __pbn__ScaledOpenPrice;

    [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"scaled_high_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long ScaledHighPrice
    {
        get => __pbn__ScaledHighPrice.GetValueOrDefault();
        set => __pbn__ScaledHighPrice = value;
    }
    public bool ShouldSerializeScaledHighPrice() => __pbn__ScaledHighPrice != null;
    public void ResetScaledHighPrice() => __pbn__ScaledHighPrice = null;
    private long? __pbn__ScaledHighPrice;

    [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"scaled_low_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long ScaledLowPrice
    {
        get => __pbn__ScaledLowPrice.GetValueOrDefault();
        set => __pbn__ScaledLowPrice = value;
    }
    public bool ShouldSerializeScaledLowPrice() => __pbn__ScaledLowPrice != null;
    public void ResetScaledLowPrice() => __pbn__ScaledLowPrice = null;
    private long? __pbn__ScaledLowPrice;

    [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"scaled_close_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
    public long ScaledClosePrice
    {
        get => __pbn__ScaledClosePrice.GetValueOrDefault();
        set => __pbn__ScaledClosePrice = value;
    }
    public bool ShouldSerializeScaledClosePrice() => __pbn__ScaledClosePrice != null;
    public void ResetScaledClosePrice() => __pbn__ScaledClosePrice = null;
    private long? __pbn__ScaledClosePrice;

    /// <summary>
    /// Obsolete like its point-and-figure counterpart, but here it uses tag 8 rather than 10.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"scaled_volume", IsRequired = false)]
    [global::System.Obsolete]
    public ulong ScaledVolume
    {
        get => __pbn__ScaledVolume.GetValueOrDefault();
        set => __pbn__ScaledVolume = value;
    }
    public bool ShouldSerializeScaledVolume() => __pbn__ScaledVolume != null;
    public void ResetScaledVolume() => __pbn__ScaledVolume = null;
    private ulong? __pbn__ScaledVolume;

    /// <summary>
    /// Tag 11 here, where the point-and-figure bar uses 14 for the same field name, so the two
    /// messages cannot be assumed to share a layout. Null means absent.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"volume", IsRequired = false)]
    public global::Quarevia.Decimal Volume { get; set; }

    /// <summary>
    /// Reads as 0 when unset; ShouldSerializeTickVolume is what separates an unset count from a
    /// count of zero. Tag 9 here against 11 in the point-and-figure bar.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"tick_volume", IsRequired = false)]
    public ulong TickVolume
    {
        get => __pbn__TickVolume.GetValueOrDefault();
        set => __pbn__TickVolume = value;
    }
    public bool ShouldSerializeTickVolume() => __pbn__TickVolume != null;
    public void ResetTickVolume() => __pbn__TickVolume = null;
    private ulong? __pbn__TickVolume;

    /// <summary>
    /// Tag 10 in this message against 13 in the point-and-figure bar. A null value is left out of
    /// the output.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"continuation_segment", IsRequired = false)]
    public ContinuationSegment ContinuationSegment { get; set; }
}
