namespace OBVENO.Indicators
{
    /// <summary>
    /// What a series holds: a part of the candles (every such kind sorts below Indicator), a series of
    /// another indicator, or the kind of an indicator's own series.
    /// </summary>
    public enum DataSeriesType
    {
        Open,
        High,
        Low,
        Close,
        Volume,
        Cvd,
        TicksDelta,
        TicksDeltaMax,
        TicksDeltaMin,
        VolumeDelta,
        Indicator,
        Value,
        Range,
        PriceSelection,
        Paintbars,
        Candle,

        // IndicatorSerializerBase names the paint-bars series so.
        PaintBars = Paintbars,
    }
}
