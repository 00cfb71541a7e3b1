/*
 * Builds candles for one timeframe, keeping them in a CandlesStore and announcing each added,
 * removed or changed candle through events; TimeFrameName and FixedPeriod describe that timeframe.
 */
using OBVENO.Types;
using System;

namespace SyveFen
{
    public interface IObvenoCandleCreator
    {
        event Action<Candle> OnNewOBVENOCandle;

        event Action<Candle> OnRemoveOBVENOCandle;

        event Action<Candle> OnOBVENOCandleChanged;

        CandlesStore OBVENOCandles { get; }

        string TimeFrameName { get; }

        int FixedPeriod { get; }
    }
}
