namespace OBVENO.Indicators
{
    /// <summary>
    /// How a candle series is drawn: bodies with wicks, or wicks with open and close ticks.
    /// </summary>
    public enum CandleVisualMode
    {
        Candles,
        Bars,
    }
}
