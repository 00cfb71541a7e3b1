// Stand-in for WriteableBitmapEx's WriteableBitmapExtensions: lines, filled rectangles and blits on
// a WriteableBitmap of premultiplied 32-bit pixels (Pbgra32), written from part 008's callers.
namespace System.Windows.Media.Imaging
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// A line from (x1, y1) to (x2, y2), both ends drawn; what falls outside the bitmap is left out.
        /// </summary>
        public static unsafe void DrawLine(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            var pixel = ToPixel(color);
            Draw(bmp, (pixels, width, height, stride) =>
            {
                int dx = Math.Abs(x2 - x1), dy = -Math.Abs(y2 - y1);
                int sx = x1 < x2 ? 1 : -1, sy = y1 < y2 ? 1 : -1;
                var error = dx + dy;
                int x = x1, y = y1;
                while (true)
                {
                    if (x >= 0 && x < width && y >= 0 && y < height)
                        pixels[y * stride + x] = pixel;
                    if (x == x2 && y == y2)
                        break;
                    var e2 = 2 * error;
                    if (e2 >= dy) { error += dy; x += sx; }
                    if (e2 <= dx) { error += dx; y += sy; }
                }
            });
        }

        /// <summary>
        /// Fills from (x1, y1) up to, not including, (x2, y2).
        /// </summary>
        public static unsafe void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            var pixel = ToPixel(color);
            Draw(bmp, (pixels, width, height, stride) =>
            {
                for (var y = Math.Max(0, y1); y < Math.Min(height, y2); y++)
                    for (var x = Math.Max(0, x1); x < Math.Min(width, x2); x++)
                        pixels[y * stride + x] = pixel;
            });
        }

        /// <summary>
        /// Draws the source's rectangle over the destination rectangle, scaled to it, blending by
        /// the source's alpha.
        /// </summary>
        public static unsafe void Blit(WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect)
        {
            // In WriteableBitmapEx, Blit with this signature is an extension method on the
            // destination bitmap. In this stub it is a plain static method, so it can only be
            // called as WriteableBitmapExtensions.Blit(bmp, ...).
            int sx0 = (int)sourceRect.X, sy0 = (int)sourceRect.Y, sw = (int)sourceRect.Width, sh = (int)sourceRect.Height;
            int dx0 = (int)destRect.X, dy0 = (int)destRect.Y, dw = (int)destRect.Width, dh = (int)destRect.Height;
            if (sw <= 0 || sh <= 0 || dw <= 0 || dh <= 0)
                return;
            sw = Math.Min(sw, source.PixelWidth - sx0);
            sh = Math.Min(sh, source.PixelHeight - sy0);
            if (sw <= 0 || sh <= 0)
                return;
            var src = new int[sw * sh];
            source.CopyPixels(new Int32Rect(sx0, sy0, sw, sh), src, sw * 4, 0);
            Draw(bmp, (pixels, width, height, stride) =>
            {
                for (var y = 0; y < dh; y++)
                {
                    var ty = dy0 + y;
                    if (ty < 0 || ty >= height)
                        continue;
                    for (var x = 0; x < dw; x++)
                    {
                        var tx = dx0 + x;
                        if (tx < 0 || tx >= width)
                            continue;
                        var s = src[(y * sh / dh) * sw + x * sw / dw];
                        pixels[ty * stride + tx] = Blend(s, pixels[ty * stride + tx]);
                    }
                }
            });
        }

        private unsafe delegate void PixelAction(int* pixels, int width, int height, int stride);

        private static unsafe void Draw(WriteableBitmap bmp, PixelAction action)
        {
            bmp.Lock();
            try
            {
                action((int*)bmp.BackBuffer, bmp.PixelWidth, bmp.PixelHeight, bmp.BackBufferStride / 4);
                bmp.AddDirtyRect(new Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight));
            }
            finally
            {
                bmp.Unlock();
            }
        }

        private static int ToPixel(Color color)
        {
            var a = color.A + 1;
            return (color.A << 24) | ((color.R * a >> 8) << 16) | ((color.G * a >> 8) << 8) | (color.B * a >> 8);
        }

        /// <summary>
        /// Source over destination, both premultiplied.
        /// </summary>
        private static int Blend(int source, int destination)
        {
            var sa = (source >> 24) & 0xFF;
            if (sa == 255)
                return source;
            if (sa == 0)
                return destination;
            var inverse = 255 - sa;
            int Channel(int shift) => (((source >> shift) & 0xFF) + (((destination >> shift) & 0xFF) * inverse >> 8)) & 0xFF;
            return (Channel(24) << 24) | (Channel(16) << 16) | (Channel(8) << 8) | Channel(0);
        }
    }
}
