/*
 * Declares what this exchange's orders accept: Day, IOC and FOK time-in-force flags and Last, Bid
 * or Ask trigger prices. Each Create method returns a new flags object, and only plain limit
 * orders get OkxLimitOrderFlags with PostOnly.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Okx.Common;

public class OkxSecurityTradingOptions : ISecurityTradingOptions
{
    public TimeInForce TimeInForce
    {
        get
        {
            return TimeInForce.Day | TimeInForce.IOC | TimeInForce.FOK;
        }
    }

    public TriggerPriceType TriggerPriceTypes
    {
        get
        {
            return TriggerPriceType.Last | TriggerPriceType.Bid | TriggerPriceType.Ask;
        }
    }

    public object CreateMarketOrderFlagsObject()
    {
      return new OkxOrderFlags();
    }

    public object CreateLimitOrderFlagsObject()
    {
      return new OkxLimitOrderFlags();
    }

    public object CreateConditionalMarketOrderFlagsObject()
    {
      return new OkxOrderFlags();
    }

    public object CreateConditionalLimitOrderFlagsObject()
    {
      return new OkxOrderFlags();
    }
}
