namespace OBVENO.Indicators.Other
{
    /// <summary>
    /// One candle an indicator computes, in price units.
    /// </summary>
    public class Candle
    {
        public decimal Open { get; set; }

        public decimal High { get; set; }

        public decimal Low { get; set; }

        public decimal Close { get; set; }
    }
}
