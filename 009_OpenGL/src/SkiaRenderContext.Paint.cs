using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using BRARIVIA.Rendering.OpenGL;
using BRARIVIA.Rendering.Tools;
using SkiaSharp;

/// <summary>
/// The paints, paths, text placement and caps that SkiaRenderContext draws with.
/// </summary>
internal sealed partial class SkiaRenderContext
{
    // One paint of each kind is set up anew for every call, since no caller keeps one past it.
    private readonly SKPaint strokePaint = new SKPaint { Style = SKPaintStyle.Stroke };
    private readonly SKPaint fillPaint = new SKPaint { Style = SKPaintStyle.Fill };
    private readonly SKPaint textPaint = new SKPaint { Style = SKPaintStyle.Fill };
    private readonly SKFont textFont = new SKFont();

    private SKPaint GetSKPaint(RenderPen pen)
    {
        SKPaint p = strokePaint;
        p.Color = Converters.ToSKColor(pen.Color);
        p.StrokeWidth = pen.Width;
        p.IsAntialias = false;
        p.PathEffect?.Dispose();
        p.PathEffect = GetDashEffect(pen);
        return p;
    }

    /// <summary>
    /// Dash and gap lengths are in pen widths, as in GDI+.
    /// </summary>
    private static SKPathEffect GetDashEffect(RenderPen pen)
    {
        float[] pattern = pen.DashStyle switch
        {
            DashStyle.Dash => new[] { 3f, 1f },
            DashStyle.Dot => new[] { 1f, 1f },
            DashStyle.DashDot => new[] { 3f, 1f, 1f, 1f },
            DashStyle.DashDotDot => new[] { 3f, 1f, 1f, 1f, 1f, 1f },
            DashStyle.Custom when pen.DashPattern is { Length: > 0 } => pen.DashPattern,
            _ => null
        };
        if (pattern == null)
            return null;

        float width = Math.Max(1f, pen.Width);
        // Skia wants an even count of intervals: an odd pattern is repeated once.
        float[] intervals = (pattern.Length % 2 == 0 ? pattern : pattern.Concat(pattern)).Select(v => v * width).ToArray();
        return SKPathEffect.CreateDash(intervals, 0);
    }

    private SKPaint GetSKPaint(Color color)
    {
        SKPaint p = fillPaint;
        p.Shader?.Dispose();
        p.Shader = null;
        p.Color = Converters.ToSKColor(color);
        p.IsAntialias = false;
        return p;
    }

    /// <summary>
    /// A gradient from <paramref name="backColor"/> at the top (or left) edge of
    /// <paramref name="bounds"/> to <paramref name="darkColor"/> at the bottom (or right).
    /// </summary>
    private SKPaint GetSKPaint(Color backColor, Color darkColor, SKRect bounds, bool vertical)
    {
        SKPaint p = GetSKPaint(backColor);
        SKPoint end = vertical ? new SKPoint(bounds.Left, bounds.Bottom) : new SKPoint(bounds.Right, bounds.Top);
        p.Shader = SKShader.CreateLinearGradient(new SKPoint(bounds.Left, bounds.Top), end,
            new[] { Converters.ToSKColor(backColor), Converters.ToSKColor(darkColor) }, SKShaderTileMode.Clamp);
        return p;
    }

    private SKPaint GetSKPaint(RenderFont font, Color color)
    {
        SKPaint p = textPaint;
        p.Color = Converters.ToSKColor(color);
        p.IsAntialias = TextRenderingHint != RenderTextRenderingHint.Aliased;
        textFont.Typeface = surface != null ? surface.ResourceCache.GetTypeface(font) : SkiaResourceCache.CreateTypeface(font);
        textFont.Size = font.SizeInPixels;
        // MeasureStringWithOverhang reads the size from the paint.
        p.TextSize = textFont.Size;
        textFont.Edging = p.IsAntialias ? SKFontEdging.Antialias : SKFontEdging.Alias;
        return p;
    }

    private static SKPath GetSKPath(Point[] points)
    {
        SKPath path = new SKPath();
        if (points != null && points.Length > 0)
            path.AddPoly(Converters.ToSKPoints(points), true);
        return path;
    }

    /// <summary>
    /// Moves a point by half a pixel, onto the pixel centre, so that one pixel wide lines cover
    /// whole pixels.
    /// </summary>
    private static void ApplyOffset(ref SKPoint point)
    {
        point.Offset(0.5f, 0.5f);
    }

    private static void ApplyOffset(ref SKPoint[] points)
    {
        for (int i = 0; i < points.Length; i++)
            points[i].Offset(0.5f, 0.5f);
    }

    private static void ApplyOffset(ref SKRect rect)
    {
        rect.Offset(0.5f, 0.5f);
    }

    /// <summary>
    /// Fills an arrow head with its tip at (x, y), pointing away from (fromX, fromY), and moves
    /// (x, y) back to the middle of its base, so that the line ends inside the head.
    /// </summary>
    private void DrawCap(RenderPen pen, RenderAdjustableArrowCap cap, ref int x, ref int y, int fromX, int fromY, float penWidth)
    {
        float dx = x - fromX, dy = y - fromY;
        float length = MathF.Sqrt(dx * dx + dy * dy);
        if (length == 0)
            return;

        float width = Math.Max(1f, penWidth);
        float ux = dx / length, uy = dy / length;
        float headLength = cap.Height * width, halfWidth = cap.Width * width / 2;
        var tip = new SKPoint(x, y);
        var baseCentre = new SKPoint(x - ux * headLength, y - uy * headLength);

        using SKPath path = new SKPath();
        path.MoveTo(tip);
        path.LineTo(baseCentre.X - uy * halfWidth, baseCentre.Y + ux * halfWidth);
        path.LineTo(baseCentre.X + uy * halfWidth, baseCentre.Y - ux * halfWidth);
        path.Close();
        SKPaint p = GetSKPaint(pen.Color);
        p.IsAntialias = true;
        canvas.DrawPath(path, p);

        x = (int)MathF.Round(baseCentre.X);
        y = (int)MathF.Round(baseCentre.Y);
    }

    /// <summary>
    /// The point of the ellipse around <paramref name="center"/> with radii (rx, ry) at
    /// <paramref name="angle"/> degrees, clockwise from the x axis as in GDI+. A zero radius is
    /// made 1, so that the arc drawn with the radii has a size.
    /// </summary>
    private static Point PolarOffset(Point center, Rectangle rect, float angle, ref int rx, ref int ry)
    {
        rx = Math.Max(1, rx);
        ry = Math.Max(1, ry);
        double radians = angle * Math.PI / 180;
        return new Point(center.X + (int)Math.Round(rx * Math.Cos(radians)), center.Y + (int)Math.Round(ry * Math.Sin(radians)));
    }

    /// <summary>
    /// The baseline origin for text anchored at <paramref name="anchor"/>: with no format the
    /// anchor is the top left corner of the text; a format centres it or puts it at the far side.
    /// </summary>
    private SKPoint GetSKTextOffsetsForStringFormatDefault(string text, SKPaint paint, SKPoint anchor, RenderStringFormat format)
    {
        Size size = GetSKStringSize(text, paint);
        float x = anchor.X, y = anchor.Y;
        x -= Offset(format?.Alignment ?? StringAlignment.Near, size.Width, 0);
        y -= Offset(format?.LineAlignment ?? StringAlignment.Near, size.Height, 0);
        return new SKPoint(x, y - textFont.Metrics.Ascent);
    }

    /// <summary>
    /// The baseline origin for text placed in <paramref name="rect"/> as the format says; with no
    /// format at its top left corner.
    /// </summary>
    private SKPoint GetSKTextOffsetsForStringFormatDefault(string text, SKPaint paint, Rectangle rect, RenderStringFormat format)
    {
        Size size = GetSKStringSize(text, paint);
        float x = rect.X + Offset(format?.Alignment ?? StringAlignment.Near, size.Width, rect.Width);
        float y = rect.Y + Offset(format?.LineAlignment ?? StringAlignment.Near, size.Height, rect.Height);
        return new SKPoint(x, y - textFont.Metrics.Ascent);
    }

    /// <summary>
    /// Where along a span of <paramref name="room"/> a run of <paramref name="length"/> starts;
    /// with no room, how far before the anchor.
    /// </summary>
    private static float Offset(StringAlignment alignment, float length, float room) => alignment switch
    {
        StringAlignment.Center => room == 0 ? length / 2 : (room - length) / 2,
        StringAlignment.Far => room == 0 ? length : room - length,
        _ => 0
    };

    /// <summary>
    /// Draws the text at its baseline origin, kept inside <paramref name="clip"/> when one is
    /// given, and underlines or strikes it out as the font says.
    /// </summary>
    private void DrawStringImpl(string text, Rectangle? clip, SKPoint origin, SKPaint paint, RenderFont font)
    {
        if (clip.HasValue)
        {
            canvas.Save();
            canvas.ClipRect(Converters.ToSKRect(clip.Value));
        }

        canvas.DrawText(text, origin.X, origin.Y, SKTextAlign.Left, textFont, paint);

        float width = textFont.MeasureText(text);
        SKFontMetrics metrics = textFont.Metrics;
        if ((font.Style & FontStyle.Underline) != 0)
            canvas.DrawRect(origin.X, origin.Y + (metrics.UnderlinePosition ?? 1), width, Math.Max(1, metrics.UnderlineThickness ?? 1), paint);
        if ((font.Style & FontStyle.Strikeout) != 0)
            canvas.DrawRect(origin.X, origin.Y + (metrics.StrikeoutPosition ?? metrics.XHeight / -2), width, Math.Max(1, metrics.StrikeoutThickness ?? 1), paint);

        if (clip.HasValue)
            canvas.Restore();
    }

    /// <summary>
    /// Advance width and line height, both rounded up.
    /// </summary>
    private Size GetSKStringSize(string text, SKPaint paint)
    {
        float width = textFont.MeasureText(text);
        SKFontMetrics metrics = textFont.Metrics;
        return new Size((int)Math.Ceiling(width), (int)Math.Ceiling(metrics.Descent - metrics.Ascent));
    }

    /// <summary>
    /// The box the glyphs cover, relative to the baseline origin.
    /// </summary>
    private Rectangle GetSKStringBounds(string text, SKPaint paint)
    {
        textFont.MeasureText(text, out SKRect bounds);
        return Rectangle.FromLTRB((int)Math.Floor(bounds.Left), (int)Math.Floor(bounds.Top), (int)Math.Ceiling(bounds.Right), (int)Math.Ceiling(bounds.Bottom));
    }

    private SKBitmap GetSKBitmap(Image image)
    {
        return surface != null ? surface.SkiaImagePainter().GetBitmap(image) : BRARIVIA.Rendering.Context.Painter.GDIPlus.SkiaImagePainter.ToSKBitmap(image);
    }
}
