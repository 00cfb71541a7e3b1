/*
 * Declares the trading options offered for a security: four time-in-force values combined as flags
 * and last price as the only trigger price type. Each factory method returns a new
 * BitgetOrderFlags, so every order kind gets the same post-only choice and no instance is shared.
 */
using OBVENO.DataFeedsCore;

#nullable enable

namespace BRARIVIA.Bitget.Common
{
    public class BitgetSecurityTradingOptions : ISecurityTradingOptions
    {
        public TimeInForce TimeInForce => TimeInForce.Day | TimeInForce.GTC | TimeInForce.FOK | TimeInForce.IOC;

        public TriggerPriceType TriggerPriceTypes => TriggerPriceType.Last;

        public object? CreateMarketOrderFlagsObject()
        {
            return new BitgetOrderFlags();
        }

        public object? CreateLimitOrderFlagsObject()
        {
            return new BitgetOrderFlags();
        }

        public object CreateConditionalMarketOrderFlagsObject()
        {
            return new BitgetOrderFlags();
        }

        public object CreateConditionalLimitOrderFlagsObject()
        {
            return new BitgetOrderFlags();
        }
    }
}
