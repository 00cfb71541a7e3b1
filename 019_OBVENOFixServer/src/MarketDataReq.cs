/*
 * Market data request: a security filter plus flags choosing depths, best prices and trades, typed
 * as RequestMarketData.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
	public class MarketDataReq : FixBaseRequest
	{
		public override EntityType EntityType => (EntityType)HandlerType.RequestMarketData;

		public SecurityFilter Filter { get; set; }

		public bool IsMarketDepths { get; set; }

		public bool IsBestPrices { get; set; }

		public bool IsTrades { get; set; }
	}
}
