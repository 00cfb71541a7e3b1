using System.Drawing;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Rendering.Context.GDIPlus
{
    /// <summary>
    /// Measures text the way a render surface will draw it.
    /// </summary>
    public interface ITextRenderer
    {
        Size MeasureString(RenderTextRenderingHint hint, string text, RenderFont font);

        /// <summary>
        /// The box the glyphs really cover, overhangs included, relative to the drawing origin.
        /// </summary>
        Rectangle MeasureStringWithOverhang(RenderTextRenderingHint hint, string text, RenderFont font);
    }
}
