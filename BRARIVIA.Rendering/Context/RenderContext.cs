using System.Drawing;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Rendering.Context
{
    /// <summary>
    /// Draws through the render surface it was made for. Each back-end derives from it; the methods
    /// return 0 when they drew, and another number when they could not.
    /// </summary>
    public abstract class RenderContext
    {
        /// <summary>
        /// When set, render controls make their surfaces with a profiler.
        /// </summary>
        public static bool UseTestFramework { get; set; }

        /// <summary>
        /// The name of the back-end.
        /// </summary>
        protected abstract string Name { get; }

        /// <summary>
        /// The area drawing is kept to.
        /// </summary>
        public abstract Rectangle ClipBounds { get; }

        /// <summary>
        /// Called when a frame (of a surface or a layout) starts being drawn through this context.
        /// </summary>
        protected internal virtual void OnBeginRender()
        {
        }

        /// <summary>
        /// Called when the frame is drawn, before it is shown or copied.
        /// </summary>
        protected internal virtual void OnEndRender()
        {
        }

        /// <summary>
        /// How text is smoothed from now on.
        /// </summary>
        public RenderTextRenderingHint TextRenderingHint { get; private set; }

        public virtual int SetTextRenderingHint(RenderTextRenderingHint textRenderingHint)
        {
            TextRenderingHint = textRenderingHint;
            return 0;
        }

        public abstract int SetInterpolationMode(RenderInterpolationModes interpolationMode);

        public abstract int SetSmoothingMode(RenderSmoothingModes smoothingMode);

        public abstract int DrawLine(RenderPen pen, int x0, int y0, int x1, int y1);

        /// <summary>
        /// Draws lines joining consecutive points: 0-1, 1-2, …
        /// </summary>
        public abstract int DrawLines(RenderPen pen, Point[] points);

        public abstract int DrawRectangle(RenderPen pen, Rectangle rect);

        public abstract int DrawEllipse(RenderPen pen, Rectangle rect);

        public abstract int DrawPolygon(RenderPen pen, Point[] points);

        public abstract int Clear(Color backColor);

        public abstract int FillRectangle(Color color, Rectangle rect);

        /// <summary>
        /// Fills with a gradient from <paramref name="backColor"/> to <paramref name="darkColor"/>,
        /// top to bottom when <paramref name="vertical"/>, else left to right.
        /// </summary>
        public abstract int FillRectangle(Color backColor, Color darkColor, Rectangle rect, bool vertical);

        /// <summary>
        /// Fills the rectangle, then outlines it with the pen.
        /// </summary>
        public int DrawFillRectangle(RenderPen pen, Color fillColor, Rectangle rect)
        {
            FillRectangle(fillColor, rect);
            return DrawRectangle(pen, rect);
        }

        /// <summary>
        /// Draws a price label on the right axis: a box as wide and high as the text, from
        /// <paramref name="x"/> to the right and centred on <paramref name="y"/>, the text 2 px in.
        /// </summary>
        public int RenderRightAxisLabel(int x, int y, string text, Color backColor, Color textColor, RenderFont font)
        {
            var size = MeasureString(text, font);
            var rect = new Rectangle(x, y - size.Height / 2, size.Width + 2, size.Height);
            FillRectangle(backColor, rect);
            return DrawString(text, font, textColor, rect.X + 2, rect.Y);
        }

        public abstract int FillPolygon(Color color, Point[] points);

        public abstract int FillPolygon(Color backColor, Color darkColor, Point[] points, bool vertical);

        public abstract int FillEllipse(Color fillColor, Rectangle rect);

        /// <summary>
        /// Fills the slice of the ellipse in <paramref name="rect"/> that starts at
        /// <paramref name="startAngle"/> degrees and sweeps <paramref name="sweepAngle"/> degrees.
        /// </summary>
        public abstract int FillPie(Color fillColor, Rectangle rect, float startAngle, float sweepAngle);

        /// <summary>
        /// Draws the text with its top left corner at (x0, y0).
        /// </summary>
        public abstract int DrawString(string text, RenderFont font, Color fontColor, int x0, int y0);

        /// <summary>
        /// Draws the text aligned to (x0, y0) as the format says.
        /// </summary>
        public abstract int DrawString(string text, RenderFont font, Color fontColor, int x0, int y0, RenderStringFormat stringFormat);

        public abstract int DrawString(string text, RenderFont font, Color fontColor, Rectangle rect);

        public abstract int DrawString(string text, RenderFont font, Color fontColor, Rectangle rect, RenderStringFormat format);

        public abstract Size MeasureString(string text, RenderFont font);

        public abstract Rectangle MeasureStringWithOverhang(string text, RenderFont font);

        public abstract int DrawStaticImage(Image img, Rectangle r);

        /// <summary>
        /// Copies what the layout holds, its top left corner at <paramref name="position"/>.
        /// </summary>
        public abstract int DrawLayout(DrawingLayout layout, Point position = default);

        /// <summary>
        /// Gives a context that draws into the layout instead of into this surface.
        /// </summary>
        public abstract RenderContext CreateLayoutRenderContext(DrawingLayout layout);

        /// <summary>
        /// Keeps drawing to <paramref name="r"/>; a new clip replaces the one before.
        /// </summary>
        public abstract int SetClip(Rectangle r);

        public abstract int ResetClip();

        public abstract int TranslateTransform(int x, int y);

        public abstract int DrawHeatmap(HeatmapControl heatmap, Rectangle region);

        public abstract int PrepareCachedHeatmap(HeatmapControl heatmap, Rectangle region);

        public abstract int DrawCachedHeatmap(HeatmapControl heatmap, Rectangle region);
    }
}
