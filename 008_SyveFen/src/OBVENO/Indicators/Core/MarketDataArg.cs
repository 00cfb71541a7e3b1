using System;
using OBVENO.DataFeedsCore;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A trade or a book level as indicators receive it.
    /// </summary>
    public class MarketDataArg
    {
        public DateTime Time { get; set; }

        public decimal Price { get; set; }

        public decimal Volume { get; set; }

        public MarketDataType DataType { get; set; }

        public TradeDirection Direction { get; set; }

        public decimal OpenInterest { get; set; }

        public bool IsAsk => DataType == MarketDataType.Ask;
    }
}
