/*
 * Protobuf message for one tick bar. Scalar members live in nullable fields, so each
 * ShouldSerialize method lets the serializer write only the members that were set. Getters return
 * 0 for unset members, and each Reset method returns its member to unset. Unknown fields read from
 * the wire are kept in the extension object.
 */
using ProtoBuf;
using System;
using Cqg;

namespace Historical2
{
  [ProtoContract]
  public class TickBar : IExtensible
  {
    private long? _barUtcTime;
    private int? _index;
    private long? _tradeDate;
    private long? _scaledClosePrice;
    private ulong? _scaledVolume;
    private Cqg.Decimal _volume;
    private ContinuationSegment _continuationSegment;
    private IExtension _extensionObject;

    /// <summary>
    /// Created lazily when createIfMissing is true; it holds unrecognised fields so they survive a
    /// read-write round trip.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this._extensionObject, createIfMissing);
    }

    /// <summary>
    /// ZigZag encoding keeps small negative values short on the wire, unlike plain varints, where
    /// any negative long takes ten bytes.
    /// </summary>
    [ProtoMember(1, Name = "bar_utc_time", DataFormat = DataFormat.ZigZag)]
    public long BarUtcTime
    {
      get{ return this._barUtcTime ?? 0L; }
      set{ this._barUtcTime = new long?(value); }
    }

    public bool ShouldSerializeBarUtcTime()
    {
      return this._barUtcTime.HasValue;
    }

    public void ResetBarUtcTime()
    {
      this._barUtcTime = new long?();
    }

    [ProtoMember(2, Name = "index", DataFormat = DataFormat.ZigZag)]
    public int Index
    {
      get{ return this._index ?? 0; }
      set{ this._index = new int?(value); }
    }

    public bool ShouldSerializeIndex()
    {
      return this._index.HasValue;
    }

    public void ResetIndex()
    {
      this._index = new int?();
    }

    [ProtoMember(3, Name = "trade_date", DataFormat = DataFormat.ZigZag)]
    public long TradeDate
    {
      get{ return this._tradeDate ?? 0L; }
      set{ this._tradeDate = new long?(value); }
    }

    public bool ShouldSerializeTradeDate()
    {
      return this._tradeDate.HasValue;
    }

    public void ResetTradeDate()
    {
      this._tradeDate = new long?();
    }

    [ProtoMember(4, Name = "scaled_close_price", DataFormat = DataFormat.ZigZag)]
    public long ScaledClosePrice
    {
      get{ return this._scaledClosePrice ?? 0L; }
      set{ this._scaledClosePrice = new long?(value); }
    }

    public bool ShouldSerializeScaledClosePrice()
    {
      return this._scaledClosePrice.HasValue;
    }

    public void ResetScaledClosePrice()
    {
      this._scaledClosePrice = new long?();
    }

    /// <summary>
    /// Obsolete only warns callers at compile time; the member is still read and written as field 5
    /// when set.
    /// </summary>
    [ProtoMember(5, Name = "scaled_volume", IsRequired = false)]
    [Obsolete]
    public ulong ScaledVolume
    {
      get{ return this._scaledVolume ?? 0UL; }
      set{ this._scaledVolume = new ulong?(value); }
    }

    public bool ShouldSerializeScaledVolume()
    {
      return this._scaledVolume.HasValue;
    }

    public void ResetScaledVolume()
    {
      this._scaledVolume = new ulong?();
    }

    /// <summary>
    /// Field numbers, not declaration order, identify members on the wire: Volume is 7 and
    /// ContinuationSegment is 6. Neither has a ShouldSerialize method.
    /// </summary>
    [ProtoMember(7, Name = "volume", IsRequired = false)]
    public Cqg.Decimal Volume
    {
      get{ return this._volume; }
      set{ this._volume = value; }
    }

    [ProtoMember(6, Name = "continuation_segment", IsRequired = false)]
    public ContinuationSegment ContinuationSegment
    {
      get{ return this._continuationSegment; }
      set{ this._continuationSegment = value; }
    }
  }
}
