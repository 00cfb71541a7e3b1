using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using BRARIVIA.Rendering.OpenGL;
using SkiaSharp;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;

namespace BRARIVIA.Rendering.Context.Painter.GDIPlus;

/// <summary>
/// Turns GDI+ images into Skia bitmaps once per image and keeps them for the surface they were
/// made for, until <see cref="Reset"/>.
/// </summary>
internal sealed class SkiaImagePainter
{
    private readonly OpenGLSkiaRenderSurface surface;
    private readonly Dictionary<Image, SKBitmap> bitmaps = new Dictionary<Image, SKBitmap>();

    public SkiaImagePainter(OpenGLSkiaRenderSurface surface)
    {
        this.surface = surface;
    }

    public SKBitmap GetBitmap(Image image)
    {
        if (!bitmaps.TryGetValue(image, out SKBitmap bitmap))
        {
            bitmap = ToSKBitmap(image);
            bitmaps.Add(image, bitmap);
        }

        return bitmap;
    }

    /// <summary>
    /// Copies the pixels as premultiplied 32-bit ARGB, which is B, G, R, A in memory.
    /// </summary>
    public static SKBitmap ToSKBitmap(Image image)
    {
        using var source = new System.Drawing.Bitmap(image);
        var bitmap = new SKBitmap(new SKImageInfo(source.Width, source.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
        BitmapData data = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
        try
        {
            unsafe
            {
                for (int row = 0; row < source.Height; row++)
                    Buffer.MemoryCopy((byte*)data.Scan0 + row * data.Stride, (byte*)bitmap.GetPixels() + row * bitmap.RowBytes, bitmap.RowBytes, source.Width * 4);
            }
        }
        finally
        {
            source.UnlockBits(data);
        }

        return bitmap;
    }

    public void Reset()
    {
        foreach (SKBitmap bitmap in bitmaps.Values)
            bitmap.Dispose();
        bitmaps.Clear();
    }
}
