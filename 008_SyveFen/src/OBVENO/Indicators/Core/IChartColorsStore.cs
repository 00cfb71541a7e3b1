/*
 * Gives indicators read-only access to the chart's colour scheme: pens for the grid and panel
 * separators, colours for candles, text, the mouse label, orders and profit, the heatmap type, and
 * a call that paints a region's background.
 */
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.Tools;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart's colours as indicators draw with them.
    /// </summary>
    public interface IChartColorsStore
    {
        RenderPen Grid { get; }

        /// <summary>
        /// Whether the horizontal lines of Grid are shown.
        /// </summary>
        bool HorizontalGridIsEnabled { get; }

        Color BaseBackgroundColor { get; }

        Color UpCandleColor { get; }

        Color DownCandleColor { get; }

        Color AxisTextColor { get; }

        RenderPen PaneSeparators { get; }

        Color FootprintMainColor { get; }

        Color FootprintMaximumVolumeTextColor { get; }

        Color MouseBackground { get; }

        Color MouseTextColor { get; }

        Color BuyOrdersColor { get; }

        Color SellOrdersColor { get; }

        Color PositiveProfitColor { get; }

        Color NegativeProfitColor { get; }

        Color NeutralProfitColor { get; }

        Color ProfitTextColor { get; }

        HeatmapTypes HeatmapType { get; }

        /// <summary>
        /// Paints the chart's background into the given region of the context.
        /// </summary>
        void DrawBackground(RenderContext context, Rectangle region);
    }
}
