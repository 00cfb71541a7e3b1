namespace SyveFen.Chartingg
{
    /// <summary>
    /// The chart an indicator of the engine is made for: its instrument, candles, time zone and
    /// whether it shows history only.
    /// </summary>
    public interface IChartCore
    {
        IInstrument Instrument { get; }

        IObvenoCandleCreator CandleCreator { get; }

        /// <summary>
        /// Hours added to the candles' times to show them in the chart's zone.
        /// </summary>
        int TimeZone { get; }

        bool Historical { get; }
    }
}
