using System.Drawing;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Rendering.Context.GDIPlus
{
    public static class GDIPlusExtensions
    {
        /// <summary>
        /// The render format that places text as the GDI+ format does.
        /// </summary>
        public static RenderStringFormat ToRender(this StringFormat format)
        {
            if (format == null)
                return null;
            return new RenderStringFormat
            {
                Alignment = format.Alignment,
                LineAlignment = format.LineAlignment,
                Trimming = format.Trimming,
                FormatFlags = format.FormatFlags
            };
        }

        /// <summary>
        /// The render pen that draws as the GDI+ pen does: its colour, width and dash style.
        /// </summary>
        public static RenderPen ToRender(this Pen pen)
        {
            if (pen == null)
                return null;
            return new RenderPen(pen.Color, pen.Width, pen.DashStyle);
        }

        /// <summary>
        /// The render font of the GDI+ font's family, size, style, unit and character set.
        /// </summary>
        public static RenderFont ToRender(this Font font)
        {
            if (font == null)
                return null;
            return new RenderFont(font.FontFamily.Name, font.Size, font.Style, font.Unit, font.GdiCharSet);
        }
    }
}
