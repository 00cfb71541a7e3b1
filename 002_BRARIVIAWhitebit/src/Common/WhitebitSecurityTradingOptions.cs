/*
 * Declares trading options: the default time in force, last-price triggers, and a flags object
 * only for plain limit orders, while other order kinds get null.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Whitebit.Common
{
    public class WhitebitSecurityTradingOptions : ISecurityTradingOptions
    {
        /// <summary>
        /// The default keyword yields the enum's zero value.
        /// </summary>
        public TimeInForce TimeInForce => default;
        public TriggerPriceType TriggerPriceTypes => TriggerPriceType.Last;

        public object CreateMarketOrderFlagsObject() => null;
        public object CreateLimitOrderFlagsObject() => new WhitebitLimitOrderFlags();
        public object CreateConditionalMarketOrderFlagsObject() => null;
        public object CreateConditionalLimitOrderFlagsObject() => null;
    }
}
