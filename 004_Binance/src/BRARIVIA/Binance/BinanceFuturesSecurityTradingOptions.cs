/*
 * Describes what futures orders accept: GTC, IOC and FOK time-in-force and last or mark trigger
 * prices, each OR-ed into one flags value. Each Create method returns a new flags object. Market
 * orders get the ReduceOnly-only type, while limit and both conditional kinds get the type that
 * adds PostOnly.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Binance
{
    public class BinanceFuturesSecurityTradingOptions : ISecurityTradingOptions
    {
        public TimeInForce TimeInForce => TimeInForce.GTC |
                                          TimeInForce.IOC |
                                          TimeInForce.FOK;

        public TriggerPriceType TriggerPriceTypes => TriggerPriceType.Last |
                                                     TriggerPriceType.Mark;

        public object CreateMarketOrderFlagsObject()
        {
            return new BinanceFuturesMarketOrderFlags();
        }

        public object CreateLimitOrderFlagsObject()
        {
            return new BinanceFuturesOrderFlags();
        }

        public object CreateConditionalMarketOrderFlagsObject()
        {
            return new BinanceFuturesOrderFlags();
        }

        public object CreateConditionalLimitOrderFlagsObject()
        {
            return new BinanceFuturesOrderFlags();
        }
    }
}
