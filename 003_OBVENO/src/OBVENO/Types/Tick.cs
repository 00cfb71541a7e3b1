using System;
using BRARIVIA.Core;
using OBVENO.DataFeedsCore;

namespace OBVENO.Types
{
    /// <summary>
    /// One trade print or one book quote. Price is a whole number of price steps (price divided by
    /// the tick size).
    /// </summary>
    public class Tick
    {
        /// <summary>
        /// Common and Trade are prints (trades); Bid and Ask are quotes. Common is the default, so
        /// a tick made with no type is a print.
        /// </summary>
        public enum DataType
        {
            Common,
            Trade,
            Bid,
            Ask
        }

        public DateTime Time { get; set; }

        public int Price { get; set; }

        public decimal Volume { get; set; }

        public decimal OI { get; set; }

        public int Orders { get; set; }

        public TradeDirection Direction { get; set; }

        public DataType Type { get; set; }

        public Markets Market { get; set; }

        /// <summary>
        /// Only prints go into candles; quotes are skipped.
        /// </summary>
        public bool IsPrint => Type == DataType.Common || Type == DataType.Trade;

        public Tick Clone() => (Tick)MemberwiseClone();

        /// <summary>
        /// A copy whose price is scaled the way candle levels are (PriceExtensions.Scale).
        /// </summary>
        public Tick ScaleIt(int scale, bool scaleByLowerValue, bool multiplyByScale)
        {
            var tick = Clone();
            tick.Price = Price.Scale(scale, scaleByLowerValue, multiplyByScale);
            return tick;
        }
    }
}
