/*
 * Bundles a Skia bitmap with the canvas and render context used to draw into it.
 */
using SkiaSharp;

internal record struct RenderFrame(SKBitmap Bitmap, SKCanvas Canvas, SkiaRenderContext Context);
