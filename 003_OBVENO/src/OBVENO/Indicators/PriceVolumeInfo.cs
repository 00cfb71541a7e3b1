namespace OBVENO.Indicators
{
    /// <summary>
    /// Volumes traded at one price level of a candle, with the price in price units (steps times
    /// the tick size), as indicators read it.
    /// </summary>
    public class PriceVolumeInfo
    {
        public decimal Price { get; set; }

        public decimal Volume { get; set; }

        public decimal Bid { get; set; }

        public decimal Ask { get; set; }

        public decimal Between { get; set; }

        public int Ticks { get; set; }

        /// <summary>
        /// Seconds the price spent at this level.
        /// </summary>
        public int Time { get; set; }
    }
}
