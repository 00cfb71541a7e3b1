using com.dxfeed.api.candle;
using com.dxfeed.api.data;
using com.dxfeed.api.events;

#pragma warning disable CA1806, CA1861
#pragma warning disable CA1805 // do not initialize unnecessarily
#pragma warning disable 1591
#pragma warning disable 0067

/// <summary>Implementation of candle information</summary>
internal sealed class CandleEvent2 : IDxCandle
{
    #region -=[ FIELDS ]=-

    /// <summary>The event source</summary>
    private readonly IndexedEventSource source;

    private readonly int sequence;
    private readonly double count;
    private readonly double open;
    private readonly double high;
    private readonly double low;
    private readonly double close;
    private readonly double volume;
    private readonly double vwap;
    private readonly double bidVolume;
    private readonly double askVolume;
    private readonly double openInterest;
    private readonly double impVolatility;

    #endregion

    #region -=[ PROPERTIES ]=-

    /// <summary>
    /// Every instance reports SnapshotBegin and SnapshotEnd together, whatever it holds. Setting
    /// the flags is not supported and throws.
    /// </summary>
    public EventFlag EventFlags
    {
        get => EventFlag.SnapshotBegin | EventFlag.SnapshotEnd;
        set => throw new NotSupportedException();
    }

    /// <summary>The Unique index for the candle</summary>
    public long Index => 0;

    /// <summary>Timestamp of the record in milliseconds</summary>
    public long TimeStamp => 0;

    /// <summary>Timestamp in DateTime format</summary>
    public DateTime Time => DateTime.MinValue;

    /// <summary>The origin of the message</summary>
    public IndexedEventSource Source => this.source;

    /// <summary>The EventSymbol</summary>
    public CandleSymbol EventSymbol => CandleSymbol.ValueOf("TEST");

    /// <summary>The symbol of the message</summary>
    object IDxEventType.EventSymbol => this.EventSymbol;

    /// <summary>The Unique sequence for the candle</summary>
    public int Sequence => this.sequence;

    /// <summary>The number of trades for this candle period</summary>
    public double Count => this.count;

    /// <summary>The opening price of this candle period</summary>
    public double Open => this.open;

    /// <summary>The highest trade price during this candle period</summary>
    public double High => this.high;

    /// <summary>The lowest trade price during this candle period</summary>
    public double Low => this.low;

    /// <summary>The closing price of this candle period</summary>
    public double Close => this.close;

    /// <summary>The total volume traded during this candle period</summary>
    public double Volume => this.volume;

    /// <summary>The volume weighted average price during this candle period</summary>
    public double VWAP => this.vwap;

    /// <summary>The volume traded at the bid price during this candle period</summary>
    public double BidVolume => this.bidVolume;

    /// <summary>The volume traded at the ask price during this candle period</summary>
    public double AskVolume => this.askVolume;

    /// <summary>The open interest of this candle</summary>
    public double OpenInterest => this.openInterest;

    /// <summary>The implied volatility of options contract</summary>
    public double ImpVolatility => this.impVolatility;

    #endregion

    #region -=[ METHODS. Public ]=-

    /// <summary>
    /// Cloning is not supported and always throws. Callers that copy events must not use this type.
    /// </summary>
    public object Clone() => throw new NotSupportedException();

    #endregion
}

#pragma warning restore 0067
#pragma warning restore 1591
#pragma warning restore CA1805
#pragma warning restore CA1861, CA1806
