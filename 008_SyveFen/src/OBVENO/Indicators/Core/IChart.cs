namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart an indicator is drawn on.
    /// </summary>
    public partial interface IChart
    {
        /// <summary>
        /// The panel of the price bars.
        /// </summary>
        IChartContainer PriceChartContainer { get; }

        IChartColorsStore ColorsStore { get; }

        IMouseLocationInfo MouseLocationInfo { get; }

        IChartCoordinatesManager CoordinatesManager { get; }

        /// <summary>
        /// The chart's price format.
        /// </summary>
        string StringFormat { get; }

        decimal DpiY { get; }

        /// <summary>
        /// A volume as the chart shows it, shortened (K, M) where the chart is set to.
        /// </summary>
        string TryGetMinimizedVolumeString(decimal value);

        /// <summary>
        /// The pixel row of a price (the top of its level, or its middle) on the price chart.
        /// </summary>
        int GetYByPrice(decimal price, bool isStartOfPriceLevel);

        /// <summary>
        /// The pixel column of a bar (its left edge, or its middle).
        /// </summary>
        int GetXByBar(int bar, bool isStartOfBar);
    }
}
