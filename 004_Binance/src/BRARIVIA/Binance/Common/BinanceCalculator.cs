/*
 * Computes initial margin as notional divided by leverage, for raw inputs or an open position.
 */
using System;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Binance.Common
{
    internal static class BinanceCalculator
    {
        public static decimal InitialMargin(decimal volume, decimal price, decimal leverage)
        {
            return (volume * price) / leverage;
        }

        public static decimal InitialMarginAtOpen(this Position position)
        {
            // No risk info means leverage 1, so volume -2 at price 100 gives 200.
            decimal leverage = position.Risk?.Leverage ?? decimal.One;

            return InitialMargin(Math.Abs(position.Volume), position.AveragePrice, leverage);
        }
    }
}
