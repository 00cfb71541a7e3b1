/*
 * Turns integer System.Drawing points and rectangles into the float vectors and rectangles
 * Direct2D takes.
 */
using System.Drawing;
using SharpDX.Mathematics.Interop;

namespace BRARIVIA.Rendering.Context.Direct2D
{
    /// <summary>
    /// System.Drawing values as Direct2D takes them.
    /// </summary>
    public static class Direct2DConverters
    {
        public static RawVector2 ToRawVector2(int x, int y) => new RawVector2(x, y);

        public static RawVector2 ToRawVector2(Point point) => new RawVector2(point.X, point.Y);

        /// <summary>
        /// Direct2D wants edges, not a size: Rectangle(10, 20, 30, 40) becomes left 10, top 20,
        /// right 40, bottom 60.
        /// </summary>
        public static RawRectangleF ToRawRectangleF(Rectangle rect) => new RawRectangleF(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }
}
