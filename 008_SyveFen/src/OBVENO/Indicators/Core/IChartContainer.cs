namespace OBVENO.Indicators
{
    /// <summary>
    /// A chart panel: its region, the price range it shows and its price rows.
    /// </summary>
    public interface IChartContainer : IContainer
    {
        decimal High { get; }

        decimal Low { get; }

        /// <summary>
        /// The price of one row.
        /// </summary>
        decimal Step { get; }

        decimal PriceRowHeight { get; }

        int TotalBars { get; }

        int GetYByPrice(decimal price, bool isStartOfPriceLevel);
    }
}
