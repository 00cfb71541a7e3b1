/*
 * Carries out the render context's drawing calls with Direct2D, taking brushes, stroke styles and
 * bitmaps from the resource cache and making one or more render-target calls for each. Most calls
 * return 0 when done and -1 when they refuse their input or find no brush or bitmap; DrawLayout
 * returns 1 when it skips a layout. OnBeginRender and OnEndRender bracket a frame with BeginDraw
 * and EndDraw, and only after EndDraw does the cache drop its unused resources. Polygons, pies and
 * arrow caps are built as path geometries from the cache's factory and are disposed after a single
 * fill or stroke. Layouts get their own target and cache from the surface's layout resource
 * manager.
 */
using System;
using System.Drawing;
using System.Linq;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.Tools;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using static BRARIVIA.Rendering.Context.Direct2D.Direct2DConverters;
using Brush = SharpDX.Direct2D1.Brush;
using Ellipse = SharpDX.Direct2D1.Ellipse;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;

namespace BRARIVIA.Rendering.SharpDX
{
    /// <summary>
    /// Draws with Direct2D on the render target of a surface, or of one of its layouts, through the
    /// brushes, stroke styles, bitmaps and text layouts of a resource cache.
    /// </summary>
    public class Direct2DRenderContext : RenderContext
    {
        /// <summary>
        /// May be null for a surface with no window; only the frame methods check for that.
        /// </summary>
        private readonly RenderTarget renderTarget;
        private readonly Direct2DResourcesCache cache;
        private readonly IDirect2DRenderSurface surface;
        /// <summary>
        /// The clip this context has pushed, or null when none is pushed; it keeps
        /// PushAxisAlignedClip and PopAxisAlignedClip paired.
        /// </summary>
        private Rectangle? clip;
        /// <summary>
        /// Used by DrawStaticImage only; DrawLayout always copies with nearest neighbour.
        /// </summary>
        private BitmapInterpolationMode interpolationMode = BitmapInterpolationMode.Linear;

        /// <param name="renderTarget">What the context draws on.</param>
        /// <param name="cache">The target's resources; null takes the surface's.</param>
        /// <param name="surface">The surface the context was made for.</param>
        public Direct2DRenderContext(RenderTarget renderTarget, Direct2DResourcesCache cache, IDirect2DRenderSurface surface)
        {
            // A surface bound to no window has no target yet: such a context begins and ends frames
            // without drawing, and must not be drawn through.
            this.renderTarget = renderTarget;
            this.surface = surface;
            // The cache argument wins, then the surface's cache; with neither one the constructor
            // throws.
            this.cache = cache ?? surface?.ResourcesCache ?? throw new ArgumentNullException(nameof(cache));
        }

        protected override string Name => "Direct2D";

        /// <summary>
        /// With no clip set, the bounds are the whole target in pixels.
        /// </summary>
        public override Rectangle ClipBounds => clip ?? new Rectangle(0, 0, renderTarget.PixelSize.Width, renderTarget.PixelSize.Height);

        /// <summary>
        /// Each channel is scaled from 0–255 to 0–1, so Color(255, 128, 0, 0) gives alpha 1, red
        /// about 0.502, green and blue 0.
        /// </summary>
        public static RawColor4 ToRawColor4(Color color) => new RawColor4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);

        protected override void OnBeginRender()
        {
            // With no target the frame is begun without drawing, as the constructor's comment
            // requires.
            renderTarget?.BeginDraw();
        }

        protected override void OnEndRender()
        {
            if (renderTarget == null)
                return;
            renderTarget.EndDraw();
            // Resources are cleaned only after the frame has ended, so nothing drawn in the frame
            // is released while still in use.
            cache.CleanUnusedResources();
        }

        public override int SetInterpolationMode(RenderInterpolationModes mode)
        {
            // A render target scales bitmaps by nearest neighbour or linearly; anything above the
            // default takes the linear filter.
            interpolationMode = mode == RenderInterpolationModes.Default ? BitmapInterpolationMode.NearestNeighbor : BitmapInterpolationMode.Linear;
            // The mode is only stored; it takes effect on the next DrawStaticImage.
            return 0;
        }

        public override int SetSmoothingMode(RenderSmoothingModes smoothingMode)
        {
            // AntiAlias and HighQuality turn on per-primitive antialiasing; every other mode draws
            // aliased.
            renderTarget.AntialiasMode = smoothingMode is RenderSmoothingModes.AntiAlias or RenderSmoothingModes.HighQuality
                ? AntialiasMode.PerPrimitive
                : AntialiasMode.Aliased;
            return 0;
        }

        public override int DrawLine(RenderPen pen, int x0, int y0, int x1, int y1)
        {
            Brush brush = cache.GetBrush(pen, out StrokeStyle strokeStyle);
            if (brush == null)
                return -1;

            // Each cap draws its head and pulls its end point back to the head's base. The start
            // cap is aimed from the end point, and the end cap from the possibly moved start
            // point, which lies on the same line.
            if (pen.CustomStartCap != null)
                DrawCap(brush, pen.CustomStartCap, ref x0, ref y0, x1, y1, pen.Width);
            if (pen.CustomEndCap != null)
                DrawCap(brush, pen.CustomEndCap, ref x1, ref y1, x0, y0, pen.Width);

            renderTarget.DrawLine(ToRawVector2(x0, y0), ToRawVector2(x1, y1), brush, pen.Width, strokeStyle);
            return 0;
        }

        public override int DrawLines(RenderPen pen, Point[] points)
        {
            // At least one segment is needed.
            if (points == null || points.Length < 2)
                return -1;
            Brush brush = cache.GetBrush(pen, out StrokeStyle strokeStyle);
            if (brush == null)
                return -1;

            // Consecutive points are joined: 0-1, 1-2, …
            for (int i = 0; i + 1 < points.Length; i++)
                renderTarget.DrawLine(ToRawVector2(points[i]), ToRawVector2(points[i + 1]), brush, pen.Width, strokeStyle);
            return 0;
        }

        public override int DrawRectangle(RenderPen pen, Rectangle rect)
        {
            Brush brush = cache.GetBrush(pen, out StrokeStyle strokeStyle);
            if (brush == null)
                return -1;
            renderTarget.DrawRectangle(ToRawRectangleF(rect), brush, pen.Width, strokeStyle);
            return 0;
        }

        public override int DrawEllipse(RenderPen pen, Rectangle rect)
        {
            Brush brush = cache.GetBrush(pen, out StrokeStyle strokeStyle);
            if (brush == null)
                return -1;
            renderTarget.DrawEllipse(ToEllipse(rect), brush, pen.Width, strokeStyle);
            return 0;
        }

        public override int DrawPolygon(RenderPen pen, Point[] points)
        {
            // Two points are the least an open outline can join.
            if (points == null || points.Length < 2)
                return -1;
            Brush brush = cache.GetBrush(pen, out StrokeStyle strokeStyle);
            if (brush == null)
                return -1;
            // The outline joins consecutive points and is not closed.
            using PathGeometry geometry = CreateGeometry(points, false);
            renderTarget.DrawGeometry(geometry, brush, pen.Width, strokeStyle);
            return 0;
        }

        public override int Clear(Color backColor)
        {
            renderTarget.Clear(ToRawColor4(backColor));
            return 0;
        }

        public override int FillRectangle(Color color, Rectangle rect)
        {
            Brush brush = cache.GetBrush(color);
            // A missing solid brush still returns 0, as in the other fills.
            if (brush != null)
                renderTarget.FillRectangle(ToRawRectangleF(rect), brush);
            return 0;
        }

        public override int FillRectangle(Color backColor, Color darkColor, Rectangle rect, bool vertical)
        {
            using Brush brush = cache.GetBrush(backColor, darkColor, rect, vertical);
            if (brush != null)
                renderTarget.FillRectangle(ToRawRectangleF(rect), brush);
            return 0;
        }

        public override int FillPolygon(Color color, Point[] points)
        {
            // A filled area needs at least three points.
            if (points == null || points.Length < 3)
                return -1;
            Brush brush = cache.GetBrush(color);
            if (brush == null)
                return 0;
            using PathGeometry geometry = CreateGeometry(points, true);
            renderTarget.FillGeometry(geometry, brush);
            return 0;
        }

        public override int FillPolygon(Color backColor, Color darkColor, Point[] points, bool vertical)
        {
            if (points == null || points.Length < 3)
                return -1;
            // The gradient spans the bounds of the polygon.
            int left = points.Min(p => p.X), top = points.Min(p => p.Y);
            var bounds = Rectangle.FromLTRB(left, top, points.Max(p => p.X), points.Max(p => p.Y));
            using Brush brush = cache.GetBrush(backColor, darkColor, bounds, vertical);
            if (brush == null)
                return 0;
            using PathGeometry geometry = CreateGeometry(points, true);
            renderTarget.FillGeometry(geometry, brush);
            return 0;
        }

        public override int FillEllipse(Color fillColor, Rectangle rect)
        {
            Brush brush = cache.GetBrush(fillColor);
            if (brush != null)
                renderTarget.FillEllipse(ToEllipse(rect), brush);
            return 0;
        }

        public override int FillPie(Color fillColor, Rectangle rect, float startAngle, float sweepAngle)
        {
            // A sweep of 360 degrees or more is a whole ellipse, which an arc segment cannot close
            // on itself.
            if (Math.Abs(sweepAngle) >= 360)
                return FillEllipse(fillColor, rect);
            Brush brush = cache.GetBrush(fillColor);
            if (brush == null)
                return 0;

            // Rect (0,0,100,100) gives radii 50 and 50 and centre (50,50).
            float rx = rect.Width / 2f, ry = rect.Height / 2f;
            var center = new RawVector2(rect.Left + rx, rect.Top + ry);
            using var geometry = new PathGeometry(cache.D2DFactory);
            using (GeometrySink sink = geometry.Open())
            {
                // The wedge starts at the centre, goes out to the arc's start, follows the arc and
                // is closed back to the centre.
                sink.BeginFigure(center, FigureBegin.Filled);
                sink.AddLine(PointAt(center, rx, ry, startAngle));
                sink.AddArc(new ArcSegment
                {
                    Point = PointAt(center, rx, ry, startAngle + sweepAngle),
                    Size = new global::SharpDX.Size2F(rx, ry),
                    SweepDirection = sweepAngle > 0 ? SweepDirection.Clockwise : SweepDirection.CounterClockwise,
                    ArcSize = Math.Abs(sweepAngle) > 180 ? ArcSize.Large : ArcSize.Small
                });
                sink.EndFigure(FigureEnd.Closed);
                sink.Close();
            }

            renderTarget.FillGeometry(geometry, brush);
            return 0;
        }

        public override int DrawString(string text, RenderFont font, Color fontColor, int x0, int y0)
        {
            // Empty or blank text returns -1, while a transparent colour returns 0.
            if (string.IsNullOrWhiteSpace(text))
                return -1;
            // A transparent colour has no brush, and draws nothing.
            if (fontColor.A == 0)
                return 0;
            // The cache draws through this context and reports failure as -1.
            return cache.DrawString(this, TextRenderingHint, text, font, fontColor, x0, y0) ? 0 : -1;
        }

        public override int DrawString(string text, RenderFont font, Color fontColor, int x0, int y0, RenderStringFormat stringFormat)
        {
            if (string.IsNullOrWhiteSpace(text))
                return -1;
            // A transparent colour has no brush, and draws nothing.
            if (fontColor.A == 0)
                return 0;
            return cache.DrawString(this, TextRenderingHint, text, font, fontColor, x0, y0, stringFormat) ? 0 : -1;
        }

        public override int DrawString(string text, RenderFont font, Color fontColor, Rectangle rect)
        {
            if (string.IsNullOrWhiteSpace(text))
                return -1;
            // A transparent colour has no brush, and draws nothing.
            if (fontColor.A == 0)
                return 0;
            return cache.DrawString(this, TextRenderingHint, text, font, fontColor, rect) ? 0 : -1;
        }

        public override int DrawString(string text, RenderFont font, Color fontColor, Rectangle rect, RenderStringFormat format)
        {
            if (string.IsNullOrWhiteSpace(text))
                return -1;
            // A transparent colour has no brush, and draws nothing.
            if (fontColor.A == 0)
                return 0;
            return cache.DrawString(this, TextRenderingHint, text, font, fontColor, rect, format) ? 0 : -1;
        }

        public override Size MeasureString(string text, RenderFont font)
        {
            // Blank text measures as an empty size without asking the cache.
            return string.IsNullOrWhiteSpace(text) ? new Size() : cache.MeasureString(TextRenderingHint, text, font);
        }

        public override Rectangle MeasureStringWithOverhang(string text, RenderFont font)
        {
            return string.IsNullOrWhiteSpace(text) ? new Rectangle() : cache.MeasureStringWithOverhang(TextRenderingHint, text, font);
        }

        public override int DrawStaticImage(Image img, Rectangle r)
        {
            ArgumentNullException.ThrowIfNull(img, nameof(img));
            global::SharpDX.Direct2D1.Bitmap bitmap = cache.GetD2DBitmap(img);
            // An image the cache cannot turn into a bitmap is skipped with -1.
            if (bitmap == null)
                return -1;
            renderTarget.DrawBitmap(bitmap, ToRawRectangleF(r), 1f, interpolationMode);
            return 0;
        }

        public override int DrawLayout(DrawingLayout layout, Point position = default)
        {
            ArgumentNullException.ThrowIfNull(layout, nameof(layout));
            // With no surface or an empty layout, nothing is drawn and 1 is returned.
            if (surface == null || layout.Size.Width <= 0 || layout.Size.Height <= 0)
                return 1;

            // The layout's own target has already been drawn to through CreateLayoutRenderContext;
            // here its bitmap is copied pixel for pixel at the layout's size.
            var (_, layoutTarget) = surface.LayoutResourceManager.GetOrCreateLayoutResources(layout);
            global::SharpDX.Direct2D1.Bitmap bitmap = layoutTarget.Bitmap;
            renderTarget.DrawBitmap(bitmap, new RawRectangleF(position.X, position.Y, position.X + layout.Size.Width, position.Y + layout.Size.Height), 1f, BitmapInterpolationMode.NearestNeighbor);
            return 0;
        }

        public override RenderContext CreateLayoutRenderContext(DrawingLayout layout)
        {
            ArgumentNullException.ThrowIfNull(layout, nameof(layout));
            if (surface == null)
                throw new RenderException("A layout needs the surface the context was made for.");

            // The new context draws on the layout's target with the layout's cache, and keeps this
            // surface so it can draw nested layouts too.
            var (layoutCache, layoutTarget) = surface.LayoutResourceManager.GetOrCreateLayoutResources(layout);
            return surface.CreateContextFactory(layoutTarget, layoutCache, surface);
        }

        public override int SetClip(Rectangle r)
        {
            // A new clip replaces the one before, as in the other back-ends.
            ResetClip();
            // The clip is pushed aliased, so its edges fall on whole pixels.
            renderTarget.PushAxisAlignedClip(ToRawRectangleF(r), AntialiasMode.Aliased);
            clip = r;
            return 0;
        }

        public override int ResetClip()
        {
            if (clip == null)
                return 0;
            // Pops only the clip that SetClip pushed; with none pushed, nothing is popped.
            renderTarget.PopAxisAlignedClip();
            clip = null;
            return 0;
        }

        public override int TranslateTransform(int x, int y)
        {
            RawMatrix3x2 transform = renderTarget.Transform;
            // M31 and M32 are the translation, so the offset is added to any earlier one in target
            // pixels: two calls with (10,0) move later drawing 20 pixels right.
            transform.M31 += x;
            transform.M32 += y;
            renderTarget.Transform = transform;
            return 0;
        }

        /// <summary>
        /// Heatmaps are drawn by the OpenGL back-end only.
        /// </summary>
        public override int DrawHeatmap(HeatmapControl heatmap, Rectangle region) => -1;

        /// <summary>
        /// Unsupported here, like DrawHeatmap: returns -1 and does nothing.
        /// </summary>
        public override int PrepareCachedHeatmap(HeatmapControl heatmap, Rectangle region) => -1;

        public override int DrawCachedHeatmap(HeatmapControl heatmap, Rectangle region) => -1;

        /// <summary>
        /// Rect (10,20,40,60) gives centre (30,50) and radii 20 and 30.
        /// </summary>
        private static Ellipse ToEllipse(Rectangle rect) =>
            new Ellipse(new RawVector2(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f), rect.Width / 2f, rect.Height / 2f);

        /// <summary>
        /// The point of the ellipse at <paramref name="angle"/> degrees, clockwise from the x axis.
        /// </summary>
        private static RawVector2 PointAt(RawVector2 center, float rx, float ry, float angle)
        {
            double radians = angle * Math.PI / 180;
            // With y growing downward, 90 degrees lies below the centre: centre (50,50) with radii
            // 50 gives (50,100).
            return new RawVector2(center.X + (float)(rx * Math.Cos(radians)), center.Y + (float)(ry * Math.Sin(radians)));
        }

        private PathGeometry CreateGeometry(Point[] points, bool closed)
        {
            // The caller owns the geometry and disposes it; both callers use using.
            var geometry = new PathGeometry(cache.D2DFactory);
            using GeometrySink sink = geometry.Open();
            // Hollow figures can only be stroked; Filled lets FillGeometry fill the closed shape.
            sink.BeginFigure(ToRawVector2(points[0]), closed ? FigureBegin.Filled : FigureBegin.Hollow);
            // The first point opens the figure, so only the rest become line segments.
            sink.AddLines(points.Skip(1).Select(ToRawVector2).ToArray());
            sink.EndFigure(closed ? FigureEnd.Closed : FigureEnd.Open);
            sink.Close();
            return geometry;
        }

        /// <summary>
        /// Fills an arrow head with its tip at (x, y), pointing away from (fromX, fromY), and moves
        /// (x, y) back to the middle of its base, so that the line ends inside the head.
        /// </summary>
        private void DrawCap(Brush brush, RenderAdjustableArrowCap cap, ref int x, ref int y, int fromX, int fromY, float penWidth)
        {
            float dx = x - fromX, dy = y - fromY;
            float length = MathF.Sqrt(dx * dx + dy * dy);
            // A zero-length line has no direction, so no head is drawn and the point stays.
            if (length == 0)
                return;

            // Head sizes scale with the pen, but never below a one-pixel pen.
            float width = Math.Max(1f, penWidth);
            float ux = dx / length, uy = dy / length;
            // A line from (0,0) to (10,0) with pen 2 and a 2 by 2 cap gives head length 4, half
            // width 2 and base (6,0).
            float headLength = cap.Height * width, halfWidth = cap.Width * width / 2;
            float bx = x - ux * headLength, by = y - uy * headLength;

            using var geometry = new PathGeometry(cache.D2DFactory);
            using (GeometrySink sink = geometry.Open())
            {
                sink.BeginFigure(new RawVector2(x, y), FigureBegin.Filled);
                // The base corners lie on either side of the line, perpendicular to it: (6,2) and
                // (6,-2) in that example.
                sink.AddLines(new[] { new RawVector2(bx - uy * halfWidth, by + ux * halfWidth), new RawVector2(bx + uy * halfWidth, by - ux * halfWidth) });
                sink.EndFigure(FigureEnd.Closed);
                sink.Close();
            }

            renderTarget.FillGeometry(geometry, brush);
            // The line's end becomes the base's middle, rounded to whole pixels: (6,0) in that
            // example.
            x = (int)MathF.Round(bx);
            y = (int)MathF.Round(by);
        }
    }
}
