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
    }
}
