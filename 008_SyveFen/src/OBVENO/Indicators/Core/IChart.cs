namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart an indicator is drawn on.
    /// </summary>
    public interface IChart
    {
        /// <summary>
        /// The panel of the price bars.
        /// </summary>
        IChartContainer PriceChartContainer { get; }
    }
}
