using System;
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using SkiaSharp;
using Xunit;

namespace Program.Tests.Rendering
{
    /// <summary>
    /// Draws through 009's Skia render context into a bitmap, as the OpenGL surface does into its
    /// GPU surface, and reads back the pixels.
    /// </summary>
    public class SkiaRenderContextTests
    {
        [Fact]
        public void Draws_fills_lines_gradients_clips_and_text_into_the_bitmap()
        {
            using var bitmap = new SKBitmap(60, 30, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var canvas = new SKCanvas(bitmap);
            var surface = new BRARIVIA.Rendering.OpenGL.OpenGLSkiaRenderSurface(new Size(60, 30));
            RenderContext context = new SkiaRenderContext(canvas, surface);

            context.Clear(Color.White);
            context.FillRectangle(Color.Red, new Rectangle(5, 5, 10, 10));
            context.DrawLine(new RenderPen(Color.Blue), 0, 25, 39, 25);
            context.FillRectangle(Color.Black, Color.White, new Rectangle(20, 0, 20, 4), false);
            context.SetClip(new Rectangle(30, 10, 5, 5));
            context.FillRectangle(Color.Lime, new Rectangle(25, 5, 15, 15));
            context.ResetClip();
            var font = new RenderFont("DejaVu Sans", 9f);
            Size textSize = context.MeasureString("H", font);
            context.DrawString("H", font, Color.Black, 44, 4);
            canvas.Flush();

            Assert.Equal(new SKColor(255, 0, 0), bitmap.GetPixel(10, 10));
            Assert.Equal(new SKColor(255, 0, 0), bitmap.GetPixel(14, 14));
            Assert.Equal(SKColors.White, bitmap.GetPixel(15, 15));
            Assert.Equal(SKColors.White, bitmap.GetPixel(4, 4));
            Assert.Equal(new SKColor(0, 0, 255), bitmap.GetPixel(20, 25));
            Assert.Equal(SKColors.White, bitmap.GetPixel(20, 24));
            // The gradient darkens to the left.
            Assert.True(bitmap.GetPixel(21, 2).Red < bitmap.GetPixel(38, 2).Red);
            // Only the clipped part of the green square is drawn.
            Assert.Equal(new SKColor(0, 255, 0), bitmap.GetPixel(32, 12));
            Assert.Equal(SKColors.White, bitmap.GetPixel(27, 12));
            Assert.Equal(SKColors.White, bitmap.GetPixel(32, 17));
            // The letter is drawn inside the box measured for it, below and right of its origin.
            Assert.True(textSize.Width > 0 && textSize.Height > 0);
            bool inked = false;
            for (int x = 44; x < 44 + textSize.Width; x++)
                for (int y = 4; y < 4 + textSize.Height; y++)
                    inked |= bitmap.GetPixel(x, y).Red < 128;
            Assert.True(inked);
            for (int y = 0; y < 30; y++)
                Assert.Equal(SKColors.White, bitmap.GetPixel(43, y));
        }
    }
}
