/*
 * Defines a candle whose open, high, low and close are whole numbers of price steps;
 * IndicatorCandle multiplies only those four by the tick size and passes volume, bid, ask, delta
 * and open interest through unscaled.
 */
using System;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A candle whose prices are whole numbers of price steps.
    /// </summary>
    public interface IIntCandle
    {
        DateTime BeginTime { get; }

        DateTime LastTime { get; }

        int Open { get; }

        int High { get; }

        int Low { get; }

        int Close { get; }

        decimal Volume { get; }

        decimal Bid { get; }

        decimal Ask { get; }

        decimal Betweens { get; }

        int Ticks { get; }

        decimal Delta { get; }

        decimal MaxDelta { get; }

        decimal MinDelta { get; }

        decimal OI { get; }

        decimal MaxOI { get; }

        decimal MinOI { get; }
    }
}
