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

        /// <summary>
        /// The parts of the candles (open, high, ... delta) as series an indicator may take as source.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<CandlePartSeries> CandlesDataSeries { get; }
    }
}
