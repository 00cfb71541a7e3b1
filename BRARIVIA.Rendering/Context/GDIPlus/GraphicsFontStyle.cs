using System.Drawing;

namespace BRARIVIA.Rendering.Context.GDIPlus
{
    /// <summary>
    /// The GDI+ font style flags that a <see cref="Tools.RenderFont"/> carries.
    /// </summary>
    public static class GraphicsFontStyle
    {
        public const FontStyle Bold = FontStyle.Bold;
        public const FontStyle Italic = FontStyle.Italic;
        public const FontStyle Underline = FontStyle.Underline;
        public const FontStyle Strikeout = FontStyle.Strikeout;
    }
}
