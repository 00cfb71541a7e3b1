using System.Collections.Generic;
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Rendering.Helpers
{
    /// <summary>
    /// Collects the bars of a histogram, each price level in its own colour, and draws them in one
    /// pass.
    /// </summary>
    public class MultiColorsHistogramRender
    {
        private readonly Color defaultColor;
        private readonly List<(int X0, int X1, int Y0, int Y1, Color Color)> bars = new();

        /// <param name="defaultColor">The colour of bars added with a transparent one.</param>
        /// <param name="drawToRight">True when bars grow from their left end; each bar is added
        /// with both ends, so drawing needs nothing more of it.</param>
        public MultiColorsHistogramRender(Color defaultColor, bool drawToRight)
        {
            this.defaultColor = defaultColor;
        }

        /// <summary>
        /// Adds the bar of one price level, from x0 to x1 and between y0 and y1, in either order.
        /// </summary>
        public void AddPrice(int x0, int x1, int y0, int y1, Color color)
        {
            bars.Add((x0, x1, y0, y1, color.A == 0 ? defaultColor : color));
        }

        /// <summary>
        /// Fills the bars, or outlines them when <paramref name="fill"/> is false; a bar of no
        /// height is drawn one pixel high.
        /// </summary>
        public void Draw(RenderContext context, bool fill)
        {
            foreach (var (x0, x1, y0, y1, color) in bars)
            {
                int left = System.Math.Min(x0, x1);
                int top = System.Math.Min(y0, y1);
                var rect = new Rectangle(left, top, System.Math.Abs(x1 - x0), System.Math.Max(1, System.Math.Abs(y1 - y0)));
                if (fill)
                    context.FillRectangle(color, rect);
                else
                    context.DrawRectangle(new RenderPen(color), rect);
            }
        }
    }
}
