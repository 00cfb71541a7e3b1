namespace BRARIVIA.Rendering.Heatmap
{
    /// <summary>
    /// Something that shows a heatmap, and with which colour scale.
    /// </summary>
    public interface IHeatmap
    {
        HeatmapTypes HeatmapType { get; }
    }
}
