using SyveFen.Chartingg;
using SyveFen.Indicators.other;

/// <summary>
/// Places an indicator value on the chart the way ChartModel scales its panels: a series on the
/// price panel holds prices, which become price levels (Step * ChartScale) on the price axis; any
/// other panel maps the value through its own range.
/// </summary>
public static class ChartCoordinateExtensions
{
    public static int GetYForValue(this ChartCoordinates coordinates, double value, IPanel panel)
    {
        if (panel.OverlayOnPrice)
            return coordinates.GetYByValue(value / ((double)coordinates.Step * coordinates.ChartScale));

        return panel.GetYByValue(value);
    }

    /// <summary>
    /// The height of one price level: a price-axis row on the price panel, one step of the
    /// panel's own range elsewhere.
    /// </summary>
    public static double GetRowHeight(this ChartCoordinates coordinates, IPanel panel)
    {
        if (panel.OverlayOnPrice)
            return (double)coordinates.PriceRowHeight;

        return panel.GetHeightByRange((double)coordinates.Step);
    }
}
