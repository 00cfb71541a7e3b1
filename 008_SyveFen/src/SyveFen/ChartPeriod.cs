namespace SyveFen
{
    /// <summary>
    /// What a chart's bars are built by: time, or trades, volume, range and the like.
    /// </summary>
    public enum ChartPeriod
    {
        TimeFrame,
        Tick,
        Volume,
        Range,
        RangeX,
        RangeZ,
        RangeXV,
        RangeUS,
        Delta,
        Seconds,
        Renko,
        ReversalX,
        CalbeVan,
        CumulativeTrades,
        BTK,
    }
}
