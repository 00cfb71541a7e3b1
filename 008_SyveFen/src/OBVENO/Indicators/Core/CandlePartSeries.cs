/*
 * Reads one field of the chart's candles as a series. Count and the indexer read the creator's
 * OBVENOCandles list afresh on every access, so they follow candles as they are added. Type picks
 * the field: Cvd is summed from Delta over bars 0 to bar, and any Type not listed reads Delta. The
 * series owns no data, so writes throw and Clear does nothing.
 */
using System;
using OBVENO.Types;
using SyveFen;

namespace OBVENO.Indicators
{
    /// <summary>
    /// One part of the chart's candles (open, close, volume, delta...) read as a series, bar by bar;
    /// an indicator may take it as its source.
    /// </summary>
    public sealed class CandlePartSeries : IDataSeries
    {
        private readonly IObvenoCandleCreator _candles;

        public CandlePartSeries(IObvenoCandleCreator candles, DataSeriesType type)
        {
            _candles = candles ?? throw new ArgumentNullException(nameof(candles));
            Type = type;
            // The name starts as the Type's enum name, for example Volume, and can be changed
            // later.
            Name = type.ToString();
        }

        public string Name { get; set; }

        public DataSeriesType Type { get; }

        public bool IsHidden { get; set; }

        public bool DrawAbovePrice { get; set; }

        public bool IgnoredByAlerts { get; set; }

        public int Count => _candles.OBVENOCandles.Count;

        public decimal this[int bar]
        {
            get
            {
                var store = _candles.OBVENOCandles;
                // A bar outside the list, negative included, reads 0 instead of throwing.
                if (bar < 0 || bar >= store.Count)
                    return 0;

                var candle = store[bar];
                switch (Type)
                {
                    case DataSeriesType.Open: return candle.Open;
                    case DataSeriesType.High: return candle.High;
                    case DataSeriesType.Low: return candle.Low;
                    case DataSeriesType.Close: return candle.Close;
                    case DataSeriesType.Volume: return candle.Volume;
                    case DataSeriesType.Cvd:
                    {
                        var sum = 0m;
                        // For example, deltas of 5, -2 and 4 give a Cvd of 5, 3 and 7 at bars 0, 1
                        // and 2.
                        for (var i = 0; i <= bar; i++)
                            sum += store[i].Delta;
                        return sum;
                    }
                    case DataSeriesType.TicksDeltaMax: return candle.MaxDelta;
                    case DataSeriesType.TicksDeltaMin: return candle.MinDelta;
                    default: return candle.Delta;
                }
            }
            set => throw new NotSupportedException();
        }

        public void Clear()
        {
        }
    }
}
