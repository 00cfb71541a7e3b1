namespace OBVENO.Indicators
{
    /// <summary>
    /// A chart panel: its region and the price range it shows.
    /// </summary>
    public interface IChartContainer : IContainer
    {
        decimal High { get; }

        decimal Low { get; }

        int GetYByPrice(decimal price, bool isStartOfPriceLevel);
    }
}
