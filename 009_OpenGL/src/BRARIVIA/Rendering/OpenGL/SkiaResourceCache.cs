/*
 * Caches typefaces by family and bold/italic style and marks each one used when fetched. A frame
 * calls OnBeginRender to clear the marks, GetTypeface while drawing, then OnEndRender, which
 * disposes and removes any typeface not fetched in between; Reset disposes all of them.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Rendering.Tools;
using SkiaSharp;
using FontStyle = System.Drawing.FontStyle;

namespace BRARIVIA.Rendering.OpenGL;

/// <summary>
/// Keeps the typefaces that a surface's frames draw text with. A typeface not used during a frame
/// is released when the frame ends.
/// </summary>
public sealed class SkiaResourceCache
{
    private readonly OpenGLSkiaRenderSurface surface;
    private readonly Dictionary<(string Family, FontStyle Style), (SKTypeface Typeface, bool Used)> typefaces = new();

    public SkiaResourceCache(OpenGLSkiaRenderSurface surface)
    {
        this.surface = surface;
    }

    public SKTypeface GetTypeface(RenderFont font)
    {
        // Underline and strikeout are masked out of the key, so fonts that differ only in those
        // share one typeface.
        var key = (font.FontFamily, font.Style & (FontStyle.Bold | FontStyle.Italic));
        if (!typefaces.TryGetValue(key, out var entry))
            entry = (CreateTypeface(font), true);
        // Writing the entry back sets its used flag, which lets it survive the next OnEndRender.
        typefaces[key] = (entry.Typeface, true);
        return entry.Typeface;
    }

    public static SKTypeface CreateTypeface(RenderFont font)
    {
        var style = new SKFontStyle(
            font.Bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
            SKFontStyleWidth.Normal,
            (font.Style & FontStyle.Italic) != 0 ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
        // When FromFamilyName returns null, SKTypeface.Default is returned instead.
        return SKTypeface.FromFamilyName(font.FontFamily, style) ?? SKTypeface.Default;
    }

    public void OnBeginRender()
    {
        foreach (var key in typefaces.Keys.ToList())
            typefaces[key] = (typefaces[key].Typeface, false);
    }

    public void OnEndRender()
    {
        // The unused entries are copied to a list first, because the loop removes them from the
        // dictionary.
        foreach (var (key, entry) in typefaces.Where(e => !e.Value.Used).ToList())
        {
            entry.Typeface.Dispose();
            typefaces.Remove(key);
        }
    }

    public void Reset()
    {
        foreach (var entry in typefaces.Values)
            entry.Typeface.Dispose();
        typefaces.Clear();
    }
}
