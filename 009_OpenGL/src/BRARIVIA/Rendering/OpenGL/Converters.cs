/*
 * Converts System.Drawing colours, points and rectangles to Skia types field by field;
 * ToSKPointArray and RenderHelpers.Convert only forward to the other converters.
 */
using System.Linq;
using SkiaSharp;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace BRARIVIA.Rendering.OpenGL;

/// <summary>
/// System.Drawing values as Skia takes them.
/// </summary>
internal static class Converters
{
    public static SKColor ToSKColor(Color color) => new SKColor(color.R, color.G, color.B, color.A);

    public static SKPoint ToSKPoint(Point point) => new SKPoint(point.X, point.Y);

    public static SKPoint[] ToSKPoints(Point[] points) => points.Select(ToSKPoint).ToArray();

    public static SKPoint[] ToSKPointArray(Point[] points) => ToSKPoints(points);

    /// <summary>
    /// SKRect takes left, top, right and bottom, so the rectangle's Right and Bottom (X + Width, Y
    /// + Height) are passed instead of its size.
    /// </summary>
    public static SKRect ToSKRect(Rectangle rect) => new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
}

internal static class RenderHelpers
{
    public static SKRect Convert(Rectangle rect) => Converters.ToSKRect(rect);
}
