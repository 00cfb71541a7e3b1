using System;
using BRARIVIA.Controls.Chart;
using OBVENO.Types;
using SyveFen.Indicators.IndicatorsParameters;

namespace SyveFen.Chartingg
{
    /// <summary>
    /// The chart an indicator of the engine is made for: its instrument, candles, parameters, time
    /// zone and whether it shows history only, and what the indicators draw on it.
    /// </summary>
    public interface IChartCore
    {
        IInstrument Instrument { get; }

        IObvenoCandleCreator CandleCreator { get; }

        ChartParameters Parameters { get; }

        /// <summary>
        /// Hours added to the candles' times to show them in the chart's zone.
        /// </summary>
        int TimeZone { get; }

        bool Historical { get; }

        /// <summary>
        /// A market profile from the candle at the bar to the end time.
        /// </summary>
        IMarketProfilesElement CreatMarketProfilesElement(MarketProfiliesSettings settings, Candle first, int pos, DateTime secondTime);

        void DrawNow(ChartControl.ChartChangedArgs args);
    }
}
