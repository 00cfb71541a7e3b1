using System.Collections.Generic;
using System.Linq;

namespace OBVENO.Indicators
{
    public partial interface IOnlineDataProvider
    {
        /// <summary>
        /// The order book as it stands, one entry per level.
        /// </summary>
        IEnumerable<MarketDataArg> GetMarketDepthSnapshot() => Enumerable.Empty<MarketDataArg>();
    }
}
