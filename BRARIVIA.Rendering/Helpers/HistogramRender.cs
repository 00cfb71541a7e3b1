using System.Collections.Generic;
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Rendering.Helpers
{
    /// <summary>
    /// Collects the bars of a one-colour histogram and draws them in one pass, filled or framed;
    /// MultiColorsHistogramRender does the same with a colour per bar.
    /// </summary>
    public class HistogramRender
    {
        private readonly List<(int X0, int X1, int Y0, int Y1)> bars = new();

        /// <param name="drawToRight">True when bars grow from their left end; each bar is added
        /// with both ends, so drawing needs nothing more of it.</param>
        public HistogramRender(bool drawToRight)
        {
        }

        /// <summary>
        /// Adds the bar of one price level, from x0 to x1 and between y0 and y1, in either order.
        /// </summary>
        public void AddPrice(int x0, int x1, int y0, int y1)
        {
            bars.Add((x0, x1, y0, y1));
        }

        /// <summary>
        /// Outlines the bars when <paramref name="frame"/> is set, else fills them; a bar of no
        /// height is drawn one pixel high.
        /// </summary>
        public void Draw(RenderContext context, Color color, bool frame)
        {
            var pen = new RenderPen(color);
            foreach (var (x0, x1, y0, y1) in bars)
            {
                var rect = new Rectangle(System.Math.Min(x0, x1), System.Math.Min(y0, y1), System.Math.Abs(x1 - x0), System.Math.Max(1, System.Math.Abs(y1 - y0)));
                if (frame)
                    context.DrawRectangle(pen, rect);
                else
                    context.FillRectangle(color, rect);
            }
        }
    }
}
