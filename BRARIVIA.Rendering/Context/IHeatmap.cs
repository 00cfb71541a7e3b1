using BRARIVIA.Rendering.Heatmap;

namespace BRARIVIA.Rendering.Context
{
    /// <summary>
    /// Something that shows a heatmap, and with which colour scale.
    /// </summary>
    public interface IHeatmap
    {
        HeatmapTypes HeatmapType { get; }
    }
}
