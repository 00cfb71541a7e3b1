using System.Drawing;

namespace BRARIVIA.Rendering.Tools
{
    /// <summary>
    /// Where text is put in its layout box, as GDI+ StringFormat says it.
    /// </summary>
    public class RenderStringFormat
    {
        public StringAlignment Alignment { get; set; }

        public StringAlignment LineAlignment { get; set; }

        public StringTrimming Trimming { get; set; }

        public StringFormatFlags FormatFlags { get; set; }
    }
}
