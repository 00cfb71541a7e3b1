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

        // Time frames by their length, as the platform converts them to candle types.
        S5,
        S10,
        S15,
        S30,
        M1,
        M3,
        M5,
        M15,
        M30,
        H1,
        H2,
        H4,
        D1,
        W1,

        // The periods the platform's candle types name beyond the lengths above (ChartExtensions.ToChartPeriod).
        S1,
        M10,
        Month,
        Year,
        V = Volume,
        Week = W1,

        // The names the chart model, its settings and their old form (033) give the periods.
        Point = Year + 1,
        Klinefx,
        Footstamp,
        VolumeDelta,
        RangeBar,
        PriceChange,
        Reversal,
        Popcorn,
        PointAndFigure,
        Trend,
        Spread,
        DateRange,
        Time = TimeFrame,
        Minute = TimeFrame,
        Minutes = TimeFrame,
        Day = TimeFrame,
        Second = Seconds,
        RangeUs = RangeUS,
        ReversalBars = ReversalX,
        CumulativeTradesFilter = CumulativeTrades,
        CalbeVanFilter = CalbeVan,

        // The names the chart view (033) gives the periods it requests and offers.
        Ticks = Tick,
        Daily = D1,
        Weekly = W1,
        Reversals = Reversal,
        RenkoUS = DateRange + 1,
        VolumeUS,
        Line,
        Kagi,
        WilliamsPercentageRange,
        NewAndReversalCandles,
        SwingRangeBars,
    }
}
