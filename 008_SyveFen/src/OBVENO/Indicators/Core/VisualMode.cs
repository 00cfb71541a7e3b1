namespace OBVENO.Indicators
{
    /// <summary>
    /// How a value series is drawn on the chart.
    /// </summary>
    public enum VisualMode
    {
        Line,
        Dots,
        UpArrow,
        DownArrow,
        OnlyValueOnAxis,
        Hide,
        Hash,
        Square,
        Histogram,
        Dash,

        // names the chart renderer (033) reads
        Circles,
        Cross,
        Values
    }
}
