namespace SyveFen
{
    /// <summary>
    /// How the chart draws its bars.
    /// </summary>
    public enum BarsType
    {
        Bar,
        Footprint,
        TransparentCandles,
        Clusters,
        Line,
        Ticks,
        Range,
        Time,
        IntraBar,
        VolumeProfile,
        Volumetric,

        /// <summary>
        /// Names the drawing objects and the chart model use for Bar and Clusters.
        /// </summary>
        Bars = Bar,
        Cluster = Clusters,

        // The kinds the chart panel switches between (033) beyond those above.
        Candle = Volumetric + 1,
        CandleReplacement,
        Tpo,

        // The kinds the chart renderer (033) draws by these names.
        Candles = Candle,
        HollowCandles = Tpo + 1,
        Mountain,
        OHLCCluster,

        // The kinds the chart view (033) switches on by these names.
        FootPrint = Footprint,
        OHLC = Bar,
        Volume = OHLCCluster + 1,
        Delta,
        ClusterDelta,
    }
}
