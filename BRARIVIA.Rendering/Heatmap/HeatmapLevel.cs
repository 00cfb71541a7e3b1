namespace BRARIVIA.Rendering.Heatmap
{
    /// <summary>
    /// One price level of the order book in a heatmap bar.
    /// </summary>
    public struct HeatmapLevel
    {
        public decimal Price { get; set; }

        public decimal Volume { get; set; }

        public bool IsAsk { get; set; }
    }

    /// <summary>
    /// How levels that arrive for a bar already held are joined with it.
    /// </summary>
    public enum HeatmapMergeMode
    {
        /// <summary>The arriving levels replace the bar.</summary>
        None,
        /// <summary>An arriving level replaces the held one at its price.</summary>
        OverrideVolume,
        /// <summary>At each price the higher volume of the same side is kept.</summary>
        MergeVolume,
    }

    /// <summary>
    /// The colour scales a heatmap can be drawn with.
    /// </summary>
    public enum HeatmapTypes
    {
        Curve,
        SplitBuySell,
        SplitSmooth,
        SplitHardBorder,
    }
}
