/*
 * Wraps a DirectWriteTextRenderer and forwards DPI, render target and measuring calls to it
 * unchanged. To draw, it first builds a key from whether the current target antialiases text, the
 * font and the vertical DPI. It then looks that key up in a glyph cache shared by every proxy. A
 * null entry sends the draw to the wrapped renderer; otherwise DrawCachedString handles it.
 */
using System;
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Tools;
using SharpDX.Direct2D1;
using Brush = SharpDX.Direct2D1.Brush;

internal sealed class TextRendererProxy : IDirect2DTextRenderer, ITextRenderer
{
    private DirectWriteTextRenderer _textRenderer;
    /// <summary>
    /// Static, so every proxy instance and every render target share this one cache.
    /// </summary>
    private static GlyphCache _glyphCache = new GlyphCache();

    public TextRendererProxy(DirectWriteTextRenderer textRenderer)
    {
        if (textRenderer == null)
        {
            throw new ArgumentNullException(nameof(textRenderer));
        }

        _textRenderer = textRenderer;
    }

    public RenderTarget GetRenderTarget() => _textRenderer.GetRenderTarget();
    public double GetDpiX() => _textRenderer.GetDpiX();
    public double GetDpiY() => _textRenderer.GetDpiY();

    public Size MeasureString(RenderTextRenderingHint hint, string text, RenderFont font)
    {
        return _textRenderer.MeasureString(hint, text, font);
    }

    public Rectangle MeasureStringWithOverhang(RenderTextRenderingHint hint, string text, RenderFont font)
    {
        return _textRenderer.MeasureStringWithOverhang(hint, text, font);
    }

    public bool DrawString(string text, RenderFont font, Brush foregroundBrush, Rectangle destination, RenderStringFormat format = null)
    {
        // Reads the target's TextAntialiasMode, so the wrapped renderer must already have a render
        // target set.
        var key = new TextCacheKey(GetRenderTarget().TextAntialiasMode != TextAntialiasMode.Aliased, font, _textRenderer.GetDpiY());

        var glyphCache = _glyphCache.GetOrCreateEntry(key);

        if (glyphCache == null)
        {
            _textRenderer.DrawString(text, font, foregroundBrush, destination, format);
        }
        else
        {
            DrawCachedString(text, font, foregroundBrush, destination, format);
        }

        // Returns true on both paths, including the cached one.
        return true;
    }

    private void DrawCachedString(string text, RenderFont font, Brush foregroundBrush, Rectangle destination, RenderStringFormat format)
    {
    }
}
