using System.Drawing;

namespace BRARIVIA.Rendering.Heatmap
{
    /// <summary>
    /// Gives the colour (from a heatmap scale) and the bar height of an order-book level.
    /// </summary>
    public interface IHeatmapColorCalculator
    {
        (Color, int) GetColorAndHeight(in HeatmapSampler sampler, bool isAsk, decimal volume, int baseHeight);
    }
}
