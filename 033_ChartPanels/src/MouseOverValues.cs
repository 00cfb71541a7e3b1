using OBVENO.Indicators;
using SyveFen.Indicators.other;

/// <summary>
/// What the mouse is over on a chart: the bar the input handler tracks under the crosshair, and
/// the panel and the indicator whose value marker the renderer last found under the cursor.
/// </summary>
public sealed class MouseOverValues
{
    private readonly ChartViewModel chart;

    private IPanel panel;

    private Indicator indicator;

    public MouseOverValues(ChartViewModel chart)
    {
        this.chart = chart;
    }

    public bool HasBar()
    {
        return chart.subscriptions.GetMouseOverChartBar();
    }

    /// <summary>
    /// The candle index of the bar.
    /// </summary>
    public int GetBarIndex()
    {
        return chart.subscriptions.GetCrosshairBarIndex();
    }

    /// <summary>
    /// The bar's place counted from the last visible bar, as the coordinates place bars by X.
    /// </summary>
    public int GetBarNumber()
    {
        return chart.Parameters.LastVisibleBar - GetBarIndex();
    }

    public void SetPanel(IPanel value)
    {
        panel = value;
    }

    /// <summary>
    /// The indicator that owns the series under the cursor.
    /// </summary>
    public void SetDataSeries(Indicator value)
    {
        indicator = value;
    }
}
