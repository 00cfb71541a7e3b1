using System.Drawing;
using BRARIVIA.Rendering.Context.Painter.GDIPlus;
using BRARIVIA.Rendering.Heatmap;
using SkiaSharp;

namespace BRARIVIA.Rendering.OpenGL
{
    /// <summary>
    /// Test helper in place of 009's OpenGL surface, which cannot load here (its interface names WPF
    /// and Windows Forms types): it has the members that 009's Skia render context and its caches
    /// use, with no GPU behind them, so the context draws into whatever canvas it is given.
    /// </summary>
    public class OpenGLSkiaRenderSurface
    {
        private readonly SkiaImagePainter imagePainter;
        private RenderCache renderCache;

        public OpenGLSkiaRenderSurface(Size size)
        {
            Size = size;
            imagePainter = new SkiaImagePainter(this);
            ResourceCache = new SkiaResourceCache(this);
        }

        public Size Size { get; }

        public SkiaResourceCache ResourceCache { get; }

        internal SkiaImagePainter SkiaImagePainter() => imagePainter;

        internal RenderCache ProvideSkBitmapController() => renderCache ??= new RenderCache(this);

        public void DrawHeatmap(SKCanvas canvas, HeatmapControl heatmap, Rectangle dest) { }

        public void PrepareHeatmap(SKCanvas canvas, HeatmapControl heatmap, Rectangle dest) { }

        public void DrawCachedHeatmap(SKCanvas canvas, HeatmapControl heatmap, Rectangle dest) { }
    }
}
