/*
 * Describes a candle data request and turns it into a text key. The key is built from the
 * contract, the candle type, the parameters that type uses, the date range and any scale step.
 */
using System;
using BRARIVIA.Core.Candles;

namespace BRARIVIA.Core.DataProvider.Requests
{
    public class CandlesMarketDataRequest : MarketDataRequest
    {
        #region Properties

        /// <summary>
        /// The type of candle.
        /// </summary>
        public CandleTypes CandleType { get; set; }

        /// <summary>
        /// Period, in minutes (for <see cref="CandleType" />= <see cref="CandleTypes.TimeFrame" />), or in ticks (for <see cref="CandleTypes.Tick" />),
        /// range (for <see cref="CandleTypes.RangeX" /> and <see cref="CandleTypes.Range" />), or seconds (for <see cref="CandleTypes.Seconds" />).
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Appears in the text form only for ReversalX candles, after Period.
        /// </summary>
        public int ProveValue { get; set; }

        /// <summary>
        /// Printed only for RangeUS candles, together with TickReversal.
        /// </summary>
        public int TickTrend { get; set; }

        public int TickReversal { get; set; }

        /// <summary>
        /// Volume filter (for <see cref="CandleType" />= <see cref="CandleTypes.Volume" />).
        /// </summary>
        public decimal Volume { get; set; }

        /// <summary>
        /// Must be set before ToString is called, because ToString reads it without a null check.
        /// </summary>
        public ScaleSettings ScaleSettings { get; set; }

        #endregion

        #region Object

        /// <summary>
        /// For a TimeFrame request with Period 90, and scale settings where NeedScale is true, Step
        /// is 2 and ByLower is true, the key is the contract, "TimeFrame 01:30:00", both dates,
        /// then " S2 BL".
        /// </summary>
        public override string ToString()
        {
            var candleType = GetCandleType();

            var candleString = $"{Contract} {CandleType} {candleType} {From:dd.MM.yyyy} {To:dd.MM.yyyy}";

            // The step and the BL marker are added only when NeedScale returns true; ByLower on
            // its own adds nothing.
            if (ScaleSettings.NeedScale())
            {
                candleString += $" S{ScaleSettings.Step}";

                if (ScaleSettings.ByLower)
                {
                    candleString += " BL";
                }
            }

            return candleString;
        }

        /// <summary>
        /// Picks the parameter that matters for the current candle type: Period, Volume, Period
        /// with ProveValue, or TickTrend with TickReversal. CumulativeTrades gives an empty string,
        /// which leaves a double space in the key. Any type not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetCandleType()
        {
            switch (CandleType)
            {
                case CandleTypes.TimeFrame:
                {
                    // Period is read as minutes and printed as a TimeSpan, so 90 becomes
                    // "01:30:00".
                    return $"{TimeSpan.FromMinutes(Period)}";
                }
                case CandleTypes.Tick:
                case CandleTypes.RangeX:
                case CandleTypes.RangeZ:
                case CandleTypes.Range:
                {
                    return $"{Period}";
                }
                case CandleTypes.Volume:
                case CandleTypes.Delta:
                {
                    return $"{Volume}";
                }
                case CandleTypes.ReversalX:
                {
                    return $"{Period} {ProveValue}";
                }
                case CandleTypes.Seconds:
                {
                    return $"{Period}";
                }
                case CandleTypes.CalbeVan:
                {
                    return $"{Volume}";
                }
                case CandleTypes.CumulativeTrades:
                {
                    return string.Empty;
                }
                case CandleTypes.RangeXV:
                {
                    return $"{Period}";
                }
                case CandleTypes.RangeUS:
                {
                    return $"{TickTrend} {TickReversal}";
                }
                case CandleTypes.BTK:
                {
                    return $"{Period}";
                }
                case CandleTypes.Renko:
                {
                    return $"{Period}";
                }
                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion
    }
}
