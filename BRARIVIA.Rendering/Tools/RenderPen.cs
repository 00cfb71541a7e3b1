using System.Drawing;
using System.Drawing.Drawing2D;

namespace BRARIVIA.Rendering.Tools
{
    /// <summary>
    /// A pen as the render contexts take it: colour, width, dash and end caps.
    /// </summary>
    public class RenderPen
    {
        public RenderPen(Color color, float width = 1f)
        {
            Color = color;
            Width = width;
        }

        public RenderPen(Color color, float width, DashStyle dashStyle) : this(color, width)
        {
            DashStyle = dashStyle;
        }

        public Color Color { get; set; }

        public float Width { get; set; }

        public DashStyle DashStyle { get; set; } = DashStyle.Solid;

        /// <summary>
        /// Dash and gap lengths, in pen widths, for <see cref="DashStyle.Custom"/>.
        /// </summary>
        public float[] DashPattern { get; set; }

        public RenderAdjustableArrowCap CustomStartCap { get; set; }

        public RenderAdjustableArrowCap CustomEndCap { get; set; }
    }

    /// <summary>
    /// An arrow head at the end of a line, <see cref="Width"/> across and <see cref="Height"/>
    /// long, in pen widths.
    /// </summary>
    public class RenderAdjustableArrowCap
    {
        public RenderAdjustableArrowCap(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }

        public float Height { get; }
    }

    public static class DashPatternExtensions
    {
        /// <summary>
        /// True when both patterns are null, or hold the same lengths in the same order.
        /// </summary>
        public static bool Compare(this float[] pattern, float[] other)
        {
            if (pattern == null || other == null)
                return pattern == other;
            return System.MemoryExtensions.SequenceEqual<float>(pattern, other);
        }
    }
}
