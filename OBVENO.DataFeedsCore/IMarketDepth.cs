using System;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// A price level of an order book as the order-book managers of <c>OBVENO.DataFeedsCore.Dom</c>
    /// keep it; <see cref="Type"/> is the side as in <see cref="MarketDataType"/>.
    /// </summary>
    public interface IMarketDepth
    {
        DateTime Time { get; set; }

        int Type { get; set; }

        decimal Price { get; set; }

        decimal Volume { get; set; }

        IMarketDepth Clone();
    }
}
