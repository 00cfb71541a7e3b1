using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The trades of one aggressive order taken together, with the best bid and ask before and
    /// after it.
    /// </summary>
    public class CumulativeTrade
    {
        public decimal FirstPrice { get; set; }

        public decimal Lastprice { get; set; }

        public TradeDirection Direction { get; set; }

        public decimal Volume { get; set; }

        public MarketDataArg PreviousBid { get; set; }

        public MarketDataArg NewBid { get; set; }

        public MarketDataArg PreviousAsk { get; set; }

        public MarketDataArg NewAsk { get; set; }

        public DateTime Time { get; set; }

        /// <summary>
        /// The trade's prints, oldest first.
        /// </summary>
        public List<MarketDataArg> Ticks { get; set; }
    }
}
