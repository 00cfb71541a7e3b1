/*
 * Lists the order options this exchange accepts: GTC, IOC and FOK time-in-force, and last or mark
 * trigger prices. It also creates a flags object for each order type.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Phemex.Common
{
    public class PhemexSecurityTradingOptions : ISecurityTradingOptions
    {
        public TimeInForce TimeInForce => TimeInForce.GTC | TimeInForce.IOC | TimeInForce.FOK;

        public TriggerPriceType TriggerPriceTypes => TriggerPriceType.Last | TriggerPriceType.Mark;

        public object CreateMarketOrderFlagsObject()
        {
            // Market orders have no extra flags, so null is returned.
            return null;
        }

        public object CreateLimitOrderFlagsObject()
        {
            // Each call returns a fresh instance, so flags set on one order do not carry over to
            // another.
            return new PhemexLimitOrderFlags();
        }

        public object CreateConditionalMarketOrderFlagsObject()
        {
            return new PhemexStopOrderFlags();
        }

        public object CreateConditionalLimitOrderFlagsObject()
        {
            return new PhemexStopLimitOrderFlags();
        }
    }
}
