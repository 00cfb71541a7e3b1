/*
 * Describes what spot orders support: good-till-cancel, fill-or-kill and immediate-or-cancel time
 * in force, no trigger price type, and which order kinds carry a flags object. Limit orders and
 * both conditional kinds each get a new BinanceSpotOrderFlags with PostOnly false.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Binance
{
    /// <inheritdoc />
    public class BinanceSpotSecurityTradingOptions : ISecurityTradingOptions
    {
        /// <inheritdoc />
        public TimeInForce TimeInForce => TimeInForce.UntilCancelled | 
                                          TimeInForce.FillOrKill |
                                          TimeInForce.ImmediateOrCancel;

        /// <inheritdoc />
        public TriggerPriceType TriggerPriceTypes => TriggerPriceType.None;

        /// <inheritdoc />
        public object CreateMarketOrderFlagsObject()
        {
            // Null means market orders offer no extra flags.
            return null;
        }

        /// <inheritdoc />
        public object CreateLimitOrderFlagsObject()
        {
            return new BinanceSpotOrderFlags();
        }

        /// <inheritdoc />
        public object CreateConditionalMarketOrderFlagsObject()
        {
            return new BinanceSpotOrderFlags();
        }

        /// <inheritdoc />
        public object CreateConditionalLimitOrderFlagsObject()
        {
            return new BinanceSpotOrderFlags();
        }
    }
}
