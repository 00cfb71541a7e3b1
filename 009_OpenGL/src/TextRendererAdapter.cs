/*
 * Answers text measurement requests through a SkiaRenderContext, refreshing it with
 * TryUpdateContext before each call. When the refresh fails, it returns an empty size or
 * rectangle. Neither method uses the rendering hint argument.
 */
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.OpenGL;
using BRARIVIA.Rendering.Tools;

internal sealed partial class TextRendererAdapter : ITextRenderer
{
    private readonly OpenGLSkiaRenderSurface surface;
    /// <summary>
    /// Null until TryUpdateContext sets it; the null-forgiving accesses below assume a true result
    /// leaves it assigned.
    /// </summary>
    private SkiaRenderContext? context;

    public TextRendererAdapter(OpenGLSkiaRenderSurface surface)
    {
        this.surface = surface;
    }

    public Size MeasureString(RenderTextRenderingHint hint, string text, RenderFont font)
    {
        if (!this.TryUpdateContext())
            return new Size();

        return context!.MeasureString(text, font);
    }

    public Rectangle MeasureStringWithOverhang(RenderTextRenderingHint hint, string text, RenderFont font)
    {
        if (!this.TryUpdateContext())
            return new Rectangle();

        return context!.MeasureStringWithOverhang(text, font);
    }
}
