using System.Drawing;

namespace BRARIVIA.Rendering.Tools
{
    /// <summary>
    /// A font as the render contexts take it: a family name, a size in <see cref="Unit"/> and a
    /// style.
    /// </summary>
    public class RenderFont
    {
        public RenderFont(string fontFamily, float size, FontStyle style = FontStyle.Regular, GraphicsUnit unit = GraphicsUnit.Point, byte gdiCharSet = 1)
        {
            FontFamily = fontFamily;
            Size = size;
            Style = style;
            Unit = unit;
            GdiCharSet = gdiCharSet;
        }

        public RenderFont(string fontFamily, float size, GraphicsUnit unit) : this(fontFamily, size, FontStyle.Regular, unit)
        {
        }

        public string FontFamily { get; }

        public float Size { get; }

        public FontStyle Style { get; }

        public GraphicsUnit Unit { get; }

        public byte GdiCharSet { get; }

        public bool Bold => (Style & FontStyle.Bold) == FontStyle.Bold;

        /// <summary>
        /// The size in pixels at 96 DPI: a point is 96/72 of a pixel.
        /// </summary>
        public float SizeInPixels => Unit == GraphicsUnit.Pixel ? Size : Size * 96f / 72f;
    }
}
