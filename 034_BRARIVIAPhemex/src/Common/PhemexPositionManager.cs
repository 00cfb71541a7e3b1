/*
 * Supplies the profit-and-loss multiplier for positions. For this exchange's non-USD-quoted
 * instruments, it inverts the last trade price.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Phemex.Common
{
    public partial class PhemexPositionManager : SecurityPositionManager
    {
        protected override decimal GetPnlMultiplier()
        {
            var ticksPerUnit = 1;
            if (Position.Security.Exchange == ExchangeName)
            {
                // A null quote currency counts as USD and falls through to TickCost. For example,
                // a last price of 50000 gives 1/50000 = 0.00002, and a null price gives 1.
                if (!(Position.Security.QuoteCurrency?.Contains(UsdBaseCurrency) ?? true))
                {
                    return (ticksPerUnit / Position.Security.LastTradePrice) ?? 1m;
                }
            }

            return Position.Security.TickCost;
        }
    }
}
