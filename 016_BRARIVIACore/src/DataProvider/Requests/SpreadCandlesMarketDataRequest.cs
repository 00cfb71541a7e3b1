/*
 * A request for candles built from a spread expression, with the candle type and the settings each
 * type may need.
 */
using System;
using BRARIVIA.Core.Candles;

namespace BRARIVIA.Core.DataProvider.Requests
{
    public class SpreadCandlesMarketDataRequest : MarketDataRequest
    {
        #region Properties

        /// <summary>
        /// Expression.
        /// </summary>
        public string Expression { get; set; }

        public TimeSpan TimeFrame { get; set; }

        /// <summary>
        /// The type of candle.
        /// </summary>
        public CandleTypes CandleType { get; set; }

        public int ReversalBarsProveValue { get; set; }

        public int TickTrend { get; set; }

        public int TickReversal { get; set; }

        #endregion

        #region Object

        /// <summary>
        /// Expression, TimeFrame and the reversal and tick settings are left out of the text form,
        /// so two requests that differ only in these print the same.
        /// </summary>
        public override string ToString() => $"{Contract} {CandleType} {From:dd.MM.yyyy} {To:dd.MM.yyyy}";

        #endregion
    }
}
