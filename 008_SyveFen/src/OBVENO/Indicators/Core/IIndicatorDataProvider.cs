namespace OBVENO.Indicators
{
    /// <summary>
    /// What an indicator reads its candles from.
    /// </summary>
    public interface IIndicatorDataProvider
    {
        int CandlesCount { get; }

        decimal TickSize { get; }

        IndicatorCandle GetCandle(int bar);
    }
}
