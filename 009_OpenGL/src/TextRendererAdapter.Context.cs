using SkiaSharp;

internal sealed partial class TextRendererAdapter
{
    private SKBitmap? bitmap;

    /// <summary>
    /// Measuring needs no surface: it goes through a context on a one-pixel bitmap, made once.
    /// </summary>
    private bool TryUpdateContext()
    {
        if (context != null)
            return true;

        try
        {
            bitmap = new SKBitmap(1, 1);
            context = new SkiaRenderContext(new SKCanvas(bitmap), surface);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
