using System;
using BRARIVIA.Rendering;
using SkiaSharp;

/// <summary>
/// One frame per layout, sized to the layout: drawn through its own context and copied onto the
/// surface by DrawLayout.
/// </summary>
internal sealed partial class RenderCache
{
    /// <summary>
    /// The layout's frame if it has one of the layout's size, else null.
    /// </summary>
    public RenderFrame? CacheLayoutImage(DrawingLayout layout)
    {
        if (!layouts.TryGetValue(layout, out var entry) || entry.Frame.Bitmap.Width != layout.Size.Width || entry.Frame.Bitmap.Height != layout.Size.Height)
            return null;

        layouts[layout] = (entry.Frame, ++generation);
        return entry.Frame;
    }

    /// <summary>
    /// The layout's frame, made anew (and the layout marked modified) when it has none of its
    /// size.
    /// </summary>
    public RenderFrame AllocateLayoutImage(DrawingLayout layout)
    {
        RenderFrame? cached = CacheLayoutImage(layout);
        if (cached.HasValue)
            return cached.Value;

        if (layouts.Remove(layout, out var old))
        {
            old.Frame.Canvas.Dispose();
            old.Frame.Bitmap.Dispose();
        }

        var bitmap = new SKBitmap(Math.Max(1, layout.Size.Width), Math.Max(1, layout.Size.Height), SKColorType.Rgba8888, SKAlphaType.Premul);
        var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.Transparent);
        var frame = new RenderFrame(bitmap, canvas, new SkiaRenderContext(canvas, surface));
        layouts[layout] = (frame, ++generation);
        layout.Modified = true;
        return frame;
    }
}
