namespace ChartPanels;

/// <summary>
/// The range and position of the chart view's horizontal scroll bar: the view sets them as the
/// chart's bar count and last visible bar change.
/// </summary>
internal sealed partial class ChartPanelViewModel2
{
    private int scrollHistogramMinimum;

    private int scrollHistogramMaximum;

    private int scrollHistogramValue;

    public int ScrollHistogramMinimum
    {
        get { return scrollHistogramMinimum; }
        set { SetValue(ref scrollHistogramMinimum, value, "ScrollHistogramMinimum"); }
    }

    public int ScrollHistogramMaximum
    {
        get { return scrollHistogramMaximum; }
        set { SetValue(ref scrollHistogramMaximum, value, "ScrollHistogramMaximum"); }
    }

    public int ScrollHistogramValue
    {
        get { return scrollHistogramValue; }
        set { SetValue(ref scrollHistogramValue, value, "ScrollHistogramValue"); }
    }
}
