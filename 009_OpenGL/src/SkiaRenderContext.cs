/*
 * Implements the RenderContext drawing API on a SkiaSharp canvas, converting System.Drawing values
 * through Converters and building paints and paths with the GetSKPaint and GetSKPath helpers.
 * Every int-returning method returns 0 on success. Text and line calls return -1 on empty input,
 * and DrawLayout returns 1 when no cached image exists. The smoothing flag decides whether
 * ApplyOffset shifts the coordinates of lines, rectangles and polygons. Clipping holds at most one
 * saved canvas state, tracked by clippingRect. Layouts and heatmaps are delegated to the surface.
 */
using System;
using System.Drawing;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.OpenGL;
using BRARIVIA.Rendering.Tools;
using SkiaSharp;

internal sealed partial class SkiaRenderContext : RenderContext
{
    private readonly SKCanvas canvas;
    private readonly OpenGLSkiaRenderSurface surface;
    /// <summary>
    /// Non-null exactly while a canvas.Save from SetClip is outstanding; ResetClip relies on this
    /// to pair every Save with one Restore.
    /// </summary>
    private Rectangle? clippingRect;
    /// <summary>
    /// Set by SetSmoothingMode and read by the draw calls that apply ApplyOffset.
    /// </summary>
    private bool isSmoothingEnabled;

    public SkiaRenderContext(SKCanvas canvas, OpenGLSkiaRenderSurface surface)
    {
        this.canvas = canvas;
        this.surface = surface;
    }

    protected override string Name { get; } = "OpenGL/SkiaSharp";

    /// <summary>
    /// Without a clip, this reports the whole surface starting at the origin.
    /// </summary>
    public override Rectangle ClipBounds => clippingRect ?? new Rectangle(new Point(), surface.Size);

    /// <summary>
    /// Interpolation mode is ignored here, and the call still reports success.
    /// </summary>
    public override int SetInterpolationMode(RenderInterpolationModes interpolationMode)
    {
        return 0;
    }

    public override int SetSmoothingMode(RenderSmoothingModes smoothingMode)
    {
        // Only HighSpeed and AntiAlias enable the offset, and any value outside the enum throws.
        isSmoothingEnabled = smoothingMode switch
        {
            RenderSmoothingModes.Invalid => false,
            RenderSmoothingModes.Default => false,
            RenderSmoothingModes.HighSpeed => true,
            RenderSmoothingModes.HighQuality => false,
            RenderSmoothingModes.AntiAlias => true,
            _ => throw new ArgumentOutOfRangeException(nameof(smoothingMode), smoothingMode, null)
        };

        return 0;
    }

    public override int DrawLine(RenderPen pen, int x0, int y0, int x1, int y1)
    {
        // Endpoints go by ref so DrawCap can move them before the main line is drawn; each cap
        // uses the opposite endpoint as its reference.
        if (pen.CustomStartCap != null)
            DrawCap(pen, pen.CustomStartCap, ref x0, ref y0, x1, y1, pen.Width);

        if (pen.CustomEndCap != null)
            DrawCap(pen, pen.CustomEndCap, ref x1, ref y1, x0, y0, pen.Width);

        SKPaint p = GetSKPaint(pen);
        SKPoint a = new SKPoint(x0, y0), b = new SKPoint(x1, y1);

        // The offset applies only to the main segment and not to the caps drawn above.
        if (isSmoothingEnabled)
        {
            ApplyOffset(ref a);
            ApplyOffset(ref b);
        }

        canvas.DrawLine(a, b, p);

        return 0;
    }

    public override int DrawLines(RenderPen pen, Point[] points)
    {
        // Fewer than two points cannot form a segment, so the call fails with -1.
        if (points == null || points.Length < 2)
            return -1;

        SKPaint p = GetSKPaint(pen);
        SKPoint[] pts = Converters.ToSKPointArray(points);
        if (isSmoothingEnabled)
            ApplyOffset(ref pts);

        // Polygon mode joins consecutive points (0-1, 1-2, …) without closing the shape.
        canvas.DrawPoints(SKPointMode.Polygon, pts, p);

        return 0;
    }

    public override int DrawRectangle(RenderPen pen, Rectangle rect)
    {
        SKPaint p = GetSKPaint(pen);
        SKRect r = Converters.ToSKRect(rect);
        if (isSmoothingEnabled)
        {
            ApplyOffset(ref r);
        }

        canvas.DrawRect(r, p);

        return 0;
    }

    /// <summary>
    /// Antialiasing is forced on for ellipse outlines whatever the smoothing mode, and no offset is
    /// applied.
    /// </summary>
    public override int DrawEllipse(RenderPen pen, Rectangle rect)
    {
        SKPaint p = GetSKPaint(pen);
        p.IsAntialias = true;
        canvas.DrawOval(Converters.ToSKRect(rect), p);

        return 0;
    }

    public override int DrawPolygon(RenderPen pen, Point[] points)
    {
        SKPaint p = GetSKPaint(pen);
        SKPoint[] pts = Converters.ToSKPoints(points);

        if (isSmoothingEnabled)
        {
            ApplyOffset(ref pts);
        }

        canvas.DrawPoints(SKPointMode.Polygon, pts, p);

        return 0;
    }


    public override int Clear(Color backColor)
    {
        canvas.Clear(Converters.ToSKColor(backColor));

        return 0;
    }

    public override int FillRectangle(Color color, Rectangle rect)
    {
        SKPaint p = GetSKPaint(color);
        SKRect r = Converters.ToSKRect(rect);

        if (isSmoothingEnabled)
        {
            ApplyOffset(ref r);
        }

        canvas.DrawRect(r, p);

        return 0;
    }

    /// <summary>
    /// The gradient spans the unshifted rectangle, and vertical selects its direction.
    /// </summary>
    public override int FillRectangle(Color backColor, Color darkColor, Rectangle rect, bool vertical)
    {
        SKPaint p = GetSKPaint(backColor, darkColor, Converters.ToSKRect(rect), vertical);

        SKRect r = Converters.ToSKRect(rect);

        if (isSmoothingEnabled)
        {
            ApplyOffset(ref r);
        }
        
        canvas.DrawRect(r, p);

        return 0;
    }

    public override int FillPolygon(Color color, Point[] points)
    {
        SKPaint p = GetSKPaint(color);
        using SKPath path = GetSKPath(points);
        
        canvas.DrawPath(path, p);

        return 0;
    }

    public override int FillPolygon(Color backColor, Color darkColor, Point[] points, bool vertical)
    {
        using SKPath path = GetSKPath(points);
        // Gradient extents come from the path's bounding box, so it stretches across the polygon's
        // actual extent.
        SKPaint p = GetSKPaint(backColor, darkColor, path.Bounds, vertical);
        canvas.DrawPath(path, p);

        return 0;
    }

    public override int FillEllipse(Color fillColor, Rectangle rect)
    {
        SKPaint p = GetSKPaint(fillColor);
        canvas.DrawOval(Converters.ToSKRect(rect), p);

        return 0;
    }

    public override int FillPie(Color fillColor, Rectangle rect, float startAngle, float sweepAngle)
    {
        // Half extents go to PolarOffset by ref and are then used as the arc radii; a 100x60
        // rectangle starts with 50 and 30.
        int cx = rect.Width / 2;
        int cy = rect.Height / 2;
        Point center3 = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);

        // Sweeps of at least 360 degrees in either direction, such as -400, fill the whole
        // ellipse.
        if (Math.Abs(sweepAngle) >= 360)
        {
            // If the angle is beyond a full circle then this is just a plain ellipse.
            FillEllipse(fillColor, rect);
            return 0;

        }

        SKPaint p = GetSKPaint(fillColor);
        p.IsAntialias = true;

        using SKPath path = new SKPath();
        const int startX = 0;
        Point start = PolarOffset(center3, rect, startAngle + startX, ref cx, ref cy);
        Point end = PolarOffset(center3, rect, startAngle + startX + sweepAngle, ref cx, ref cy);

        // The wedge runs from the center to the start point, arcs to the end point, and closes
        // back to the center.
        path.MoveTo(Converters.ToSKPoint(center3));
        path.LineTo(Converters.ToSKPoint(start));

        // For example, a sweep of 270 gives Clockwise and Large, while -90 gives CounterClockwise
        // and Small.
        SKPathDirection dir = sweepAngle > 0 ? SKPathDirection.Clockwise : SKPathDirection.CounterClockwise;
        SKPathArcSize size = Math.Abs(sweepAngle) > 180 ? SKPathArcSize.Large : SKPathArcSize.Small;
        path.ArcTo(new SKPoint(cx, cy), 0, size, dir, Converters.ToSKPoint(end));
        path.Close();
        canvas.DrawPath(path, p);

        return 0;
    }

    public override int DrawString(string text, RenderFont font, Color fontColor, int x0, int y0)
    {
        // Empty or whitespace text draws nothing and returns -1.
        if (string.IsNullOrWhiteSpace(text))
            return -1;

        SKPaint p = GetSKPaint(font, fontColor);
        SKPoint offsets = GetSKTextOffsetsForStringFormatDefault(text, p, new SKPoint(x0, y0), null);
        DrawStringImpl(text, null, offsets, p, font);

        return 0;
    }

    public override int DrawString(string text, RenderFont font, Color fontColor, int x0, int y0,
        RenderStringFormat stringFormat)
    {
        if (string.IsNullOrWhiteSpace(text))
            return -1;

        SKPaint p = GetSKPaint(font, fontColor);
        SKPoint px = GetSKTextOffsetsForStringFormatDefault(text, p, new SKPoint(x0, y0), stringFormat);
        DrawStringImpl(text, null, px, p, font);

        return 0;
    }

    public override int DrawString(string text, RenderFont font, Color fontColor, Rectangle rect)
    {
        if (string.IsNullOrWhiteSpace(text))
            return -1;
        // A rectangle with zero area draws nothing but still reports success.
        if (rect.Width == 0 || rect.Height == 0)
            return 0;

        SKPaint p = GetSKPaint(font, fontColor);
        SKPoint px = GetSKTextOffsetsForStringFormatDefault(text, p, rect, null);
        DrawStringImpl(text, rect, px, p, font);
        return 0;
    }

    public override int DrawString(string text, RenderFont font, Color fontColor, Rectangle rect,
        RenderStringFormat format)
    {
        if (string.IsNullOrWhiteSpace(text))
            return -1;
        if (rect.Width == 0 || rect.Height == 0)
            return 0;

        SKPaint p = GetSKPaint(font, fontColor);
        SKPoint px = GetSKTextOffsetsForStringFormatDefault(text, p, rect, format);
        DrawStringImpl(text, rect, px, p, font);
        return 0;
    }
    public override Size MeasureString(string text, RenderFont font)
    {
        if (string.IsNullOrWhiteSpace(text))
            return new Size();

        // The color is irrelevant for measuring, so black serves as a placeholder paint.
        SKPaint paint = GetSKPaint(font, Color.Black);
        return GetSKStringSize(text, paint);
    }
    public override Rectangle MeasureStringWithOverhang(string text, RenderFont f)
    {
        if (string.IsNullOrWhiteSpace(text))
            return new Rectangle();

        SKPaint paint = GetSKPaint(f, Color.Black);
        Rectangle mm = GetSKStringBounds(text, paint);
        // Y is shifted down by the text size; bounds at Y = -12 with TextSize 16 become Y = 4.
        mm.Y += (int)paint.TextSize;
        return mm;
    }
    public override int DrawStaticImage(Image img, Rectangle r)
    {
        ArgumentNullException.ThrowIfNull(img, nameof(img));
        SKBitmap bitmap = GetSKBitmap(img);
        canvas.DrawBitmap(bitmap, Converters.ToSKRect(r), null);
        return 0;
    }

    public override int DrawLayout(DrawingLayout layout, Point position = default)
    {
        ArgumentNullException.ThrowIfNull(layout, nameof(layout));

        // The surface's bitmap controller supplies the layout's cached frame, and a missing frame
        // means nothing is drawn.
        RenderFrame? cached = surface.ProvideSkBitmapController().CacheLayoutImage(layout);
        if (!cached.HasValue)
            return 1;

        SKBitmap b = cached.Value.Bitmap;
        canvas.DrawBitmap(b, Converters.ToSKPoint(position), null);

        return 0;
    }
    

    public override int SetClip(Rectangle r)
    {
        // Dropping any earlier clip first keeps only one saved state, so clips replace each other
        // instead of intersecting.
        ResetClip();

        canvas.Save();
        canvas.ClipRect(Converters.ToSKRect(r), SKClipOperation.Intersect, false);
        clippingRect = r;
        return 0;
    }

    public override int ResetClip()
    {
        if (clippingRect == null)
            return 0;

        // Restore also discards any TranslateTransform applied after the matching SetClip.
        canvas.Restore();
        clippingRect = null;

        return 0;
    }

    public override int TranslateTransform(int x, int y)
    {
        canvas.Translate(x, y);

        return 0;
    }

    /// <summary>
    /// Allocates a frame for the layout and returns the context stored in it, so later draws go to
    /// that frame rather than to this canvas.
    /// </summary>
    public override RenderContext CreateLayoutRenderContext(DrawingLayout layout)
    {
        ArgumentNullException.ThrowIfNull(layout, nameof(layout));

        RenderFrame cachedLayout = surface.ProvideSkBitmapController().AllocateLayoutImage(layout);
        return cachedLayout.Context;
    }



    public override int DrawHeatmap(HeatmapControl heatmap, Rectangle region)
    {
        ArgumentNullException.ThrowIfNull(heatmap, nameof(heatmap));
        // Heatmap drawing is delegated to the surface, which receives this canvas.
        surface.DrawHeatmap(canvas, heatmap, region);
        return 0;
    }

    public override int PrepareCachedHeatmap(HeatmapControl heatmap, Rectangle region)
    {
        ArgumentNullException.ThrowIfNull(heatmap, nameof(heatmap));
        surface.PrepareHeatmap(canvas, heatmap, region);
        return 0;
    }

    public override int DrawCachedHeatmap(HeatmapControl heatmap, Rectangle region)
    {
        ArgumentNullException.ThrowIfNull(heatmap, nameof(heatmap));
        surface.DrawCachedHeatmap(canvas, heatmap, region);
        return 0;
    }

    private record struct TextDrawKey(string Text, int FontSize, int FontStyle, int Color, SKRect Bounds);
}
