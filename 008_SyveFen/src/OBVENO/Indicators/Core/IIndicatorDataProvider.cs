namespace OBVENO.Indicators
{
    /// <summary>
    /// What an indicator reads its candles and instrument from.
    /// </summary>
    public partial interface IIndicatorDataProvider
    {
        IInstrumentInfo InstrumentInfo { get; }

        int CandlesCount { get; }

        IndicatorCandle GetCandle(int bar);
    }
}
