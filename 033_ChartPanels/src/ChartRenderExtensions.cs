/*
 * Static extension helpers that chart panels call while painting onto a RenderContext: marker
 * shapes, callouts, side labels, trend lines, rectangles and a bar-range selection, plus rounding,
 * step and font-scaling math and the mapping of cluster visualization types to color, layout and
 * content modes. Drawing objects are projected from bar and price space into pixels through
 * ChartCoordinates, after prices are first divided by ChartParameters.Step. The static
 * RenderStringFormat fields are built once and reused by the text helpers. No state persists
 * between calls apart from those formats, but DrawDiapasonSelection writes the reordered range
 * positions back into the diapason it is given.
 */
using OBVENO.Indicators;
using OBVENO.Indicators.Drawing;
using OBVENO.Types;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Xaml;
using Utils.Common.Logging;
using SyveFen;
using SyveFen.Chartingg;
using BRARIVIA.Controls.Chart.enums;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using TrendLine = OBVENO.Indicators.Drawing.TrendLine;

internal static class ChartRenderExtensions
{
    /// <summary>
    /// Near-aligned, vertically centred, single line (NoWrap) with an ellipsis when the text is too
    /// long; DrawSideTexts uses it for the text to the right of the centre label so that text
    /// starts next to the centre.
    /// </summary>
    public static readonly RenderStringFormat LeftMiddleEllipsisFormat;
    /// <summary>
    /// Far-aligned counterpart of LeftMiddleEllipsisFormat; DrawSideTexts uses it for the left text
    /// so that text ends against the centre label and is cut on its left side.
    /// </summary>
    public static readonly RenderStringFormat RightMiddleEllipsisFormat;
    /// <summary>
    /// Initialised inline, so it is ready before the static constructor body runs; same single-line
    /// ellipsis trimming but anchored top-left.
    /// </summary>
    public static readonly RenderStringFormat LeftTopEllipsisFormat = new RenderStringFormat
    {
        Alignment = StringAlignment.Near,
        LineAlignment = StringAlignment.Near,
        Trimming = StringTrimming.EllipsisCharacter,
        FormatFlags = StringFormatFlags.NoWrap
    };
    /// <summary>
    /// No trimming or NoWrap flag; DrawCallout uses it with a point rather than a rectangle, so the
    /// text's vertical centre sits on the given y.
    /// </summary>
    public static readonly RenderStringFormat LeftMiddleFormat;
    public static readonly RenderStringFormat CenterMiddleFormat;

    /// <summary>
    /// Builds the four formats that have no inline initialiser; they are created once per AppDomain
    /// and shared by every caller, so changing one of their properties affects all later drawing.
    /// </summary>
    static ChartRenderExtensions()
    {
        RenderStringFormat stringFormat = new RenderStringFormat();
        stringFormat.Alignment = StringAlignment.Near;
        stringFormat.LineAlignment = StringAlignment.Center;
        stringFormat.Trimming = StringTrimming.EllipsisCharacter;
        StringFormatFlags formatFlags = StringFormatFlags.NoWrap;
        stringFormat.FormatFlags = formatFlags;
        LeftMiddleEllipsisFormat = stringFormat;

        RenderStringFormat stringFormat2 = new RenderStringFormat();
        stringFormat2.Alignment = StringAlignment.Far;
        stringFormat2.LineAlignment = StringAlignment.Center;
        stringFormat2.Trimming = StringTrimming.EllipsisCharacter;
        StringFormatFlags formatFlags2 = StringFormatFlags.NoWrap;
        stringFormat2.FormatFlags = formatFlags2;
        RightMiddleEllipsisFormat = stringFormat2;


        LeftMiddleFormat = new RenderStringFormat()
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center
        };
        CenterMiddleFormat = new RenderStringFormat()
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };
    }

    /// <summary>
    /// Fits the circle in a 2*radius square centred on center; for example radius 4 at (10, 10)
    /// gives the rectangle (6, 6, 8, 8). Any exception from the draw calls is caught and dropped,
    /// so the method always returns normally; the other marker helpers follow the same pattern.
    /// </summary>
    public static void DrawCircleMarker(this RenderContext context, int radius, Point center, RenderPen pen, Color fillColor)
    {
        try
        {
            int centerX = center.X;
            int offset = radius;
            Point point = new Point(centerX - offset, center.Y - radius);
            Rectangle rect = new Rectangle(point, new Size(2 * radius, 2 * radius));
            context.DrawEllipse(pen, rect);
            context.FillEllipse(fillColor, rect);
        }
        catch (Exception ex)
        {

        }
    }

    public static void DrawTriangleMarker(this RenderContext context, int radius, Point center, RenderPen pen, Color fillColor)
    {
        try
        {
            // halfBase and offsetY are the horizontal and vertical offsets of the two lower
            // corners, from radius times the cosine and sine of the same fixed angle;
            // Convert.ToInt32 rounds to the nearest integer, ties going to even.
            var halfBase = Convert.ToInt32(radius * Math.Cos(0.5235833333333334));
            var offsetY = Math.Abs(Convert.ToInt32(radius * Math.Sin(0.5235833333333334)));
            // Apex is radius pixels above center; the base lies offsetY pixels below it, so the
            // triangle points up and is not centred vertically on center.
            var points = new Point[3]
            {
                new Point(center.X, center.Y - radius),
                new Point(center.X - halfBase, center.Y + offsetY),
                new Point(center.X + halfBase, center.Y + offsetY)
            };
            context.DrawPolygon(pen, points);
            context.FillPolygon(fillColor, points);
        }
        catch (Exception ex)
        {

        }
    }
    public static void DrawDiamondMarker(this RenderContext context, int radius, Point center, RenderPen pen, Color fillColor)
    {
        try
        {
            var top = center.Y - radius;
            var left = center.X - radius;
            var leftY = center.Y;
            var bottomX = center.X;
            var bottom = center.Y + radius;
            var rightY = center.Y;
            var right = center.X + radius;
            // Vertices run top, left, bottom, right, each radius pixels from center, so the
            // diamond spans 2*radius both ways.
            var points = new Point[4]
            {
                new Point(center.X, top),
                new Point(left, leftY),
                new Point(bottomX, bottom),
                new Point(right, rightY)
            };
            context.DrawPolygon(pen, points);
            context.FillPolygon(fillColor, points);
        }
        catch (Exception ex)
        {
        }
    }

    public static void DrawSquareMarker(this RenderContext context, int radius, Point center, RenderPen pen, Color fillColor)
    {
        try
        {

            var rect = new Rectangle(new Point(center.X - radius, center.Y - radius), new Size(2 * radius, 2 * radius));
            // The outline is drawn only when the pen has non-zero alpha; a fully transparent pen
            // leaves just the filled square.
            if (pen.Color.A != 0)
            {
                context.DrawRectangle(pen, rect);
            }

            context.FillRectangle(fillColor, rect);
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Builds a seven-point arrow-like polygon with its tip at (x, y), pointing toward the point
    /// from below when isDown is true and from above otherwise; every offset is multiplied by
    /// scale. For x=100, y=50, scale 1 and isDown the points are (100,50), (105,55), (102,55),
    /// (102,65), (98,65), (98,55), (95,55): a head 10 wide and 5 deep and a shaft 4 wide and 10
    /// long.
    /// </summary>
    public static void DrawFlagMarker(this RenderContext context, int x, bool isDown, int y, Color color, int scale)
    {
        try
        {
            Point[] points = new Point[7];
            points[0] = new Point(x, y);
            if (isDown)
            {
                points[1] = new Point(x + 5 * scale, y + 5 * scale);
                points[2] = new Point(points[1].X - 3 * scale, points[1].Y);
                points[3] = new Point(points[2].X, points[2].Y + 10 * scale);
                points[4] = new Point(points[3].X - 4 * scale, points[3].Y);
                // points[5] and points[6] mirror points[2] and points[1] across x, which keeps the
                // head symmetric about the tip.
                points[5] = new Point(points[3].X - 4 * scale, y + 5 * scale);
                points[6] = new Point(points[5].X - 3 * scale, y + 5 * scale);
            }
            else
            {
                points[1] = new Point(x + 5 * scale, y - 5 * scale);
                points[2] = new Point(points[1].X - 3 * scale, y - 5 * scale);
                points[3] = new Point(points[2].X, points[2].Y - 10 * scale);
                points[4] = new Point(points[3].X - 4 * scale, points[3].Y);
                points[5] = new Point(points[3].X - 4 * scale, y - 5 * scale);
                points[6] = new Point(points[5].X - 3 * scale, y - 5 * scale);
            }

            context.FillPolygon(color, points);
        }
        catch (Exception ex)
        {

        }
    }

    public static void DrawDotMarker(this RenderContext context, int x, int y, Color color)
    {
        try
        {
            // The 8x8 circle is centred horizontally on x but its bottom edge is at y, so the dot
            // sits just above the given point rather than on it.
            context.FillEllipse(color, new Rectangle(new Point(x - 4, y - 8), new Size(8, 8)));
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Lays out up to three labels in bounds: the measured Strings.Free text centred, leftText in
    /// the space to its left and rightText to its right, each side separated from the centre by
    /// half the measured centre width. With bounds X=0, Width=200 and a centre width of 40, gap is
    /// 20, the centre box is X=80..120, and both side boxes are 60 wide (0..60 and 140..200).
    /// </summary>
    public static void DrawSideTexts(this RenderContext context, string leftText, string rightText, RenderFont centerFont, RenderFont leftFont, RenderFont rightFont,
        Color centerColor, Rectangle bounds, bool drawCenter,
        Color leftColor, Color rightColor, RenderStringFormat centerFormat, bool drawLeft, bool drawRight)
    {
        // The centre slot is always sized from this text in centerFont, even when drawCenter is
        // false, so the side labels keep the same layout as long as the string and font do not
        // change.
        var text = Strings.Free;
        var size = context.MeasureString(text, centerFont);
        var gap = size.Width / 2;
        var rectangle = new Rectangle(Convert.ToInt32(bounds.X + (bounds.Width / 2.0) - (size.Width / 2.0)), bounds.Y,
            size.Width, bounds.Height);
        if (drawCenter)
        {
            context.DrawString(text, centerFont, centerColor, rectangle, centerFormat);
        }
        else
        {
            // Without a centre label the reserved slot shrinks to half the measured width while
            // gap stays the same; in the example above the slot becomes X=90..110 and each side
            // box grows to 70.
            size.Width /= 2;
            rectangle = new Rectangle(Convert.ToInt32(bounds.X + (bounds.Width / 2.0) - (size.Width / 2.0)), bounds.Y,
                size.Width, bounds.Height);
        }

        if (drawLeft)
        {
            var leftWidth = rectangle.X - bounds.X - gap;
            // A side whose space is zero or negative is skipped rather than drawn into an empty
            // rectangle.
            if (leftWidth > 0)
            {
                var rect = new Rectangle(bounds.X, bounds.Y, leftWidth, bounds.Height);
                context.DrawString(leftText, leftFont, leftColor, rect, RightMiddleEllipsisFormat);
            }
        }

        if (drawRight)
        {
            var rightWidth = bounds.X + bounds.Width - rectangle.X - rectangle.Width - gap;
            if (rightWidth <= 0)
            {
                // Return is equivalent to skipping here because the right label is the last thing
                // drawn.
                return;
            }

            var rightRect = new Rectangle(rectangle.X + rectangle.Width + gap, bounds.Y, rightWidth, bounds.Height);
            context.DrawString(rightText, rightFont, rightColor, rightRect, LeftMiddleEllipsisFormat);
        }
    }

    /// <summary>
    /// The RoundUpToStep overloads only widen their input to decimal and share RoundUp.
    /// </summary>
    public static decimal RoundUpToStep(this decimal value, decimal step, int digits)
    {
        return RoundUp(value, step, digits);
    }

    public static decimal RoundUpToStep(this int value, decimal step, int digits)
    {
        return RoundUp((decimal)value, step, digits);
    }

    public static decimal RoundUpToStep(this uint value, decimal step, int digits)
    {
        return RoundUp((decimal)value, step, digits);
    }

    /// <summary>
    /// Scales by 10^digits, divides by step and takes the ceiling, then undoes the scaling but not
    /// the division: value 1.23, step 1, digits 1 gives ceil(12.3)/10 = 1.3, while value 1.2, step
    /// 0.5, digits 0 gives ceil(2.4)/1 = 3. A step of 0 makes the decimal division throw
    /// DivideByZeroException.
    /// </summary>
    private static decimal RoundUp(decimal value, decimal step, int digits)
    {
        decimal factor = (decimal)Math.Pow(10.0, (double)digits);
        return (decimal)Math.Ceiling(value * factor / step) / factor;
    }

    /// <summary>
    /// Converts both ends of the line to pixels, optionally extends a ray to the chart edge,
    /// rejects lines lying wholly beyond one side, then clips ends to the right edge and to the top
    /// (0) and bottom (ChartArea.Height) using the line equation y = slope*x + intercept.
    /// </summary>
    public static void DrawTrendLine(this TrendLine line, ChartCoordinates coordinates, RenderContext context, ChartParameters parameters)
    {
        var x1 = coordinates.GetXByBar(line.FirstBar);
        var x2 = coordinates.GetXByBar(line.SecondBar);
        double slope = 0;
        var top = 0;
        // Prices are divided by parameters.Step and rounded to an integer before GetYByPrice, so y
        // is computed from a whole number of steps.
        var y1 = coordinates.GetYByPrice(Convert.ToInt32((double)line.FirstPrice / parameters.Step));
        var y2 = coordinates.GetYByPrice(Convert.ToInt32((double)line.SecondPrice / parameters.Step));
        var height = coordinates.ChartArea.Height;
        // With both ends on the same x, slope stays 0; every y clip below requires slope != 0, so
        // vertical lines are never clipped vertically.
        slope = x2 - x1 != 0 ? (double)(y2 - y1) / (x2 - x1) : 0;
        double intercept = y1 - (slope * x1);
        // Example: ends (100,200) and (200,100) give slope -1 and intercept 300; a ray with
        // RightBottom.X = 500 moves the second end to (500,-200), and the top clip later puts it
        // at (300,0).
        if (line.IsRay)
        {
            if (line.SecondBar > line.FirstBar)
            {
                x2 = coordinates.RightBottom.X;
                y2 = Convert.ToInt32((slope * x2) + intercept);
            }
            else if (line.SecondBar < line.FirstBar)
            {
                // A ray pointing back in time is carried to x = 0 along the same equation; the
                // checks below never clip x against the left edge.
                x2 = 0;
                y2 = Convert.ToInt32((slope * x2) + intercept);
            }
            else if (line.FirstPrice > line.SecondPrice)
            {
                y2 = height;
                x2 = x1;
            }
            else if (line.FirstPrice < line.SecondPrice)
            {
                y2 = 0;
                x2 = x1;
            }
        }

        // These four checks draw nothing when both ends lie past the same edge; a line that
        // crosses the area with its ends on opposite sides still reaches the clipping below.
        if (x1 < 0 && x2 < 0)
        {
            return;
        }

        if (x1 > coordinates.RightBottom.X && x2 > coordinates.RightBottom.X)
        {
            return;
        }

        if (y1 > height && y2 > height)
        {
            return;
        }

        if (y1 < top && y2 < top)
        {
            return;
        }

        if (x1 > coordinates.RightBottom.X)
        {
            x1 = coordinates.RightBottom.X;
            y1 = Convert.ToInt32((slope * x1) + intercept);
        }

        if (x2 > coordinates.RightBottom.X)
        {
            x2 = coordinates.RightBottom.X;
            y2 = Convert.ToInt32((slope * x2) + intercept);
        }

        // Top and bottom are clipped after the right edge, so an end already moved to the right
        // edge may be moved again along the line; x is recovered as (y - intercept) / slope.
        if (y1 < top && slope != 0.0)
        {
            y1 = top;
            x1 = Convert.ToInt32((y1 - intercept) / slope);
        }

        if (y2 < top && slope != 0.0)
        {
            y2 = top;
            x2 = Convert.ToInt32((y2 - intercept) / slope);
        }

        if (y1 > height && slope != 0.0)
        {
            y1 = height;
            x1 = Convert.ToInt32((y1 - intercept) / slope);
        }

        if (y2 > height && slope != 0.0)
        {
            y2 = height;
            x2 = Convert.ToInt32((y2 - intercept) / slope);
        }

        context.DrawLine(line.Pen.ToRender(), x1, y1, x2, y2);
    }

    /// <summary>
    /// Projects the rectangle's two corners to pixels and draws it filled; x2 adds one bar width so
    /// the second bar is fully covered.
    /// </summary>
    public static void DrawRectangleObject(this DrawingRectangle drawing, ChartCoordinates coordinates, RenderContext context, ChartParameters parameters)
    {
        var x1 = coordinates.GetXByBar(drawing.FirstBar, true);
        var x2 = coordinates.GetXByBar(drawing.SecondBar, true) + (int)coordinates.BarsWidth;
        var right = coordinates.RightBottom.X;
        var top = 0;
        var y1 = coordinates.GetYByPrice(Convert.ToInt32((double)drawing.FirstPrice / parameters.Step));
        var y2 = coordinates.GetYByPrice(Convert.ToInt32((double)drawing.SecondPrice / parameters.Step));
        var height = coordinates.ChartArea.Height;
        // Skipped only when the rectangle lies wholly right of the area, below it, or above it;
        // other positions are passed to DrawFillRectangle unclipped.
        if (x1 > right && x2 > right)
        {
            return;
        }

        if (y1 > height && y2 > height)
        {
            return;
        }

        if (y1 < top && y2 < top)
        {
            return;
        }

        // Min and Abs normalise the corners, so the first point does not need to be the top-left
        // one.
        var rect = new Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1),
            Math.Abs(y2 - y1));
        context.DrawFillRectangle(drawing.Pen.ToRender(), (drawing.Brush as SolidBrush).Color, rect);
    }

    /// <summary>
    /// The uint and decimal overloads convert to double and defer to the double overload.
    /// </summary>
    public static double ComputeStep(this ChartParameters parameters, uint value, uint maxValue)
    {
        return parameters.ComputeStep((double)value, (double)maxValue);
    }

    public static double ComputeStep(this ChartParameters parameters, decimal value, decimal maxValue)
    {
        return parameters.ComputeStep((double)value, (double)maxValue);
    }

    /// <summary>
    /// Result is value as a percentage of maxValue scaled by GradientRate percent: value 50,
    /// maxValue 100, GradientRate 50 gives 5000 / 50 = 100. It never goes below 10.
    /// </summary>
    public static double ComputeStep(this ChartParameters parameters, double value, double maxValue)
    {
        double result = value * 100 / (maxValue * (parameters.ClusterSettings.GradientRate / 100.0));
        if (result < 10.0)
        {
            result = 10.0;
        }

        // This check is separate because NaN < 10 is false, so a NaN result (for example 0 over 0)
        // would pass the floor above; it becomes 10 too.
        if (double.IsNaN(result))
        {
            result = 10.0;
        }

        return result;
    }

    /// <summary>
    /// Draws the bar-range selection: nothing when linked windows are active; otherwise a boundary
    /// line at the first bar, a translucent fill to the second bar or to the mouse, and a hint text
    /// once both ends are set. A position of -1 means that end is not chosen.
    /// </summary>
    public static void DrawDiapasonSelection(this HistoryDiapason diapason, RenderContext context, ChartCoordinates coordinates, ChartParameters parameters)
    {
        try
        {
            var blue = Color.Blue;
            var color = blue;
            // Same blue with alpha 100, so candles stay visible under the fill.
            var color2 = Color.FromArgb(100, blue.R, blue.G, blue.B);
            if (parameters.LinkedWindowsMode != LinkedWindowsMode.None)
            {
                return;
            }

            // Swapping the ends writes the ordered values back into diapason, so callers see
            // Firspos <= Secondpos afterwards.
            if (diapason.Firspos != -1)
            {
                if (diapason.Secondpos != -1)
                {
                    var max = Math.Max(diapason.Firspos, diapason.Secondpos);
                    var min = Math.Min(diapason.Firspos, diapason.Secondpos);
                    diapason.Firspos = min;
                    diapason.Secondpos = max;
                }

                var firstX = coordinates.GetXByBarInTheVisibleRegion(diapason.Firspos);
                int startX;
                if (diapason.Secondpos == -1)
                {
                    startX = firstX;
                }
                else
                {
                    // When the range is complete the start is taken with the extra flag, the same
                    // form used for the end, so both edges are computed alike.
                    startX = coordinates.GetXByBarInTheVisibleRegion(diapason.Firspos, true);
                }

                if (startX >= 0 && startX < coordinates.ChartArea.Width)
                {
                    context.DrawLine(new RenderPen(color), startX, 0, startX, coordinates.ChartArea.Height - 1);
                }

                var lastMousePosition = parameters.LastMousePosition;
                var x = lastMousePosition.X;
                if (diapason.Secondpos != -1)
                {
                    // The end uses Secondpos + 1 so that the last selected bar is inside the fill,
                    // not on its edge.
                    var endX = coordinates.GetXByBarInTheVisibleRegion(diapason.Secondpos + 1, true);
                    if (endX < 0 && startX < 0)
                    {
                        return;
                    }

                    if (endX > 0 && endX < coordinates.ChartArea.Width)
                    {
                        context.DrawLine(new RenderPen(color), endX, 0, endX, coordinates.ChartArea.Height - 1);
                    }

                    // Off-screen ends are clamped to the area; a negative endX goes to the right
                    // edge, not 0, while a negative startX goes to 0.
                    if (endX < 0)
                    {
                        endX = coordinates.ChartArea.Width;
                    }

                    if (endX > coordinates.ChartArea.Width)
                    {
                        endX = coordinates.ChartArea.Width;
                    }

                    if (startX < 0)
                    {
                        startX = 0;
                    }

                    if (startX > coordinates.ChartArea.Width)
                    {
                        startX = coordinates.ChartArea.Width;
                    }

                    var left = (endX <= startX) ? endX : startX;
                    var rectangle = new Rectangle(left, 0, Math.Abs(startX - endX), coordinates.ChartArea.Height);
                    context.FillRectangle(color2, rectangle);
                    var textColor = parameters.Settings.BackgroundBrushSettings.StartColor.Convert().InvertColor();
                    var text = Strings.ClicktheEscbuttontoremovearange;
                    var size = context.MeasureString(text, parameters.TxtFont);
                    // Keeps the hint from running past the right edge: it starts at endX unless
                    // that would leave less than its measured width.
                    var textX = Math.Min(endX, coordinates.ChartArea.Width - size.Width);
                    context.DrawString(text, parameters.TxtFont, textColor, textX, coordinates.ChartArea.Height - 15);
                }
                else
                {
                    // While only the first end is set, the fill follows the mouse in either
                    // direction from startX.
                    var selectionLeft = (x > startX) ? startX : x;
                    context.FillRectangle(color2, new Rectangle(selectionLeft, 0, Math.Abs(startX - x), coordinates.ChartArea.Height));
                }
            }

            // Runs after the block above: whenever the range is incomplete, including when nothing
            // is chosen, a vertical guide line tracks the mouse.
            if (diapason.Firspos == -1 || diapason.Secondpos == -1)
            {
                context.DrawLine(new RenderPen(color), parameters.LastMousePosition.X, 0, parameters.LastMousePosition.X,
                    coordinates.ChartArea.Height - 1);
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Renders the trader's drawing objects under a lock on the TradingObjects list, then the
    /// VirtualOCO items and the current position outside the lock, so those last ones are painted
    /// over the others. Any exception is logged against the trader instead of propagating.
    /// </summary>
    public static void DrawTradingObjects(this ChartTrader2 trader, RenderContext context)
    {
        try
        {
            List<DrawingObject> tradingObjects = trader.TradingObjects;
            var lockTaken = false;
            try
            {
                Monitor.Enter(tradingObjects, ref lockTaken);
                // Excludes nulls and objects whose exact type is OrderPlacer or PositionDrawing
                // (subclasses still pass), and draws in ascending hitTolerance, so objects with
                // larger tolerance end up on top; the query is enumerated while the lock is held.
                foreach (var item in from p in trader.TradingObjects
                         where p != null && p.GetType() != typeof(OrderPlacer) && p.GetType() != typeof(PositionDrawing)
                         orderby p.hitTolerance
                         select p)
                {
                    item.Render(context);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(tradingObjects);
                }
            }

            foreach (var item2 in trader.VirtualOCO)
            {
                item2.Render(context);
            }

            if (trader.CurrentPositionObject != null)
            {
                trader.CurrentPositionObject.Render(context);
            }
        }
        catch (Exception exc)
        {
            LoggerHelper.LogError(trader, "Ошибка при рендеринге объекта Poi:", exc, true);
        }
    }

    /// <summary>
    /// Derives a font size from a pixel height: min(17, height / divider) times the decimal built
    /// from 74 with scale 2, which is 0.74; height 30 and divider 2 give 15 * 0.74 = 11.1. Heights
    /// under 3 return the same font instance, and a zero divider throws DivideByZeroException.
    /// </summary>
    public static RenderFont ScaleFont(this RenderFont font, int height, decimal divider)
    {
        if (height < 3)
        {
            return font;
        }

        var size = Math.Min(17m, height / divider);
        size *= new decimal(74, 0, 0, false, (byte)2);
        // A bold font keeps only Bold; other fonts keep their full Style.
        return font.Bold ? new RenderFont(font.FontFamily, (float)size, FontStyle.Bold) : new RenderFont(font.FontFamily, (float)size, font.Style);
    }

    /// <summary>
    /// Returns the RGB complement with alpha 255, except when every channel is between 111 and 139,
    /// where the complement would be almost the same grey and black is returned instead; (200,50,0)
    /// becomes (55,205,255) and (128,128,128) becomes black.
    /// </summary>
    public static Color InvertColor(this Color color)
    {
        return color.R is > 110 and < 140 && color.G is > 110 and < 140 && color.B is > 110 and < 140
            ? Color.Black
            : Color.FromArgb(255 - color.R, 255 - color.G, 255 - color.B);
    }

    /// <summary>
    /// Draws a boxed label above (x, y), to its right or left, with a filled triangle pointing from
    /// the box side back to (x, y). The box bottom sits offsetY above y and its near side is
    /// offsetX from x.
    /// </summary>
    public static void DrawCallout(this RenderContext context, string text, int x, int y, Color borderColor, RenderFont font, Color backColor,
        bool toRight, int offsetY, int offsetX, Color textColor)
    {
        // Null, empty and single-space text draw nothing.
        if (string.IsNullOrEmpty(text) || text == " ")
        {
            return;
        }

        var size = context.MeasureString(text, font);
        var boxHeight = size.Height + 10;
        Rectangle rect;
        if (toRight)
        {
            // To the right the box is 20 wider than the text; to the left it is 10 wider and its
            // right edge lands exactly at x - offsetX.
            rect = new Rectangle(x + offsetX, y - boxHeight - offsetY, size.Width + 20, boxHeight);
        }
        else
        {
            rect = new Rectangle(x - offsetX - size.Width - 10, y - boxHeight - offsetY, size.Width + 10, boxHeight);
        }

        // Only the top edge is clamped; a box pushed up this way may cover the pointer's target
        // point.
        if (rect.Y < 0)
        {
            rect.Y = 0;
        }

        context.FillRectangle(backColor, rect);
        var renderPen = new RenderPen(borderColor, 2f);
        context.DrawRectangle(renderPen, rect);
        // The pointer base spans 0.3 of the box height above and below its middle, so it is 60% as
        // tall as the box.
        var middleY = rect.Y + (rect.Height / 2);
        if (toRight)
        {
            var pointer = new Point[3]
            {
                new Point(x, y),
                new Point(x + offsetX, middleY - (int)(0.3 * boxHeight)),
                new Point(x + offsetX, middleY + (int)(0.3 * boxHeight))
            };
            context.FillPolygon(renderPen.Color, pointer);
        }
        else
        {
            var pointer = new Point[3]
            {
                new Point(x, y),
                new Point(x - offsetX, middleY - (int)(0.3 * boxHeight)),
                new Point(x - offsetX, middleY + (int)(0.3 * boxHeight))
            };
            context.FillPolygon(renderPen.Color, pointer);
        }

        // Text starts 5 pixels inside the box and is centred on its middle row by
        // LeftMiddleFormat.
        context.DrawString(text, font, textColor, rect.X + 5, rect.Y + (rect.Height / 2), LeftMiddleFormat);
    }

    /// <summary>
    /// Both edges count as inside, so a rect with X=10 and Width=5 accepts X values 10 through 15.
    /// </summary>
    public static bool IsMouseInside(this Rectangle rect, RenderControlMouseEventArgs e)
    {
        if (e.Y < rect.Y)
        {
            return false;
        }

        if (e.Y > rect.Y + rect.Height)
        {
            return false;
        }

        if (e.X < rect.X)
        {
            return false;
        }

        return e.X <= rect.X + rect.Width;
    }

    /// <summary>
    /// Maps each visualization type to its cluster colour scheme; CandleDeltaPercentage and any
    /// value not listed throw ArgumentOutOfRangeException, so a new type must be added here and in
    /// the two switches below.
    /// </summary>
    public static ClustersColorSchemes ToColorScheme(this ClusterVisualizationType type)
    {
        return type switch
        {
            ClusterVisualizationType.Volume => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.Delta => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.Bid => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.Ask => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.DeltaVsVolume => ClustersColorSchemes.byDeltaVsVolume,
            ClusterVisualizationType.MaxDeltaVsMaxVolume => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.MaxVolume => ClustersColorSchemes.byVolumesRedColor,
            ClusterVisualizationType.MaxDelta => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.CumulativeDelta => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.CumulativeDeltaGradient => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.Open => ClustersColorSchemes.byClusterArrayCount,
            ClusterVisualizationType.Close => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.High => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.Low => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.CandleDeltaPercentage => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            ClusterVisualizationType.Trades => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.Time => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.BidAskDelta => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.BidAskImbalance => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.VolumeProfile => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.DeltaProfile => ClustersColorSchemes.byDeltaProfile,
            ClusterVisualizationType.TradesVolume => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.BidAskHistogram => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.BidAskLadder => ClustersColorSchemes.byDeltaGreenBlueRed,
            ClusterVisualizationType.VolumeDeltaProfile => ClustersColorSchemes.byClusterValueGreenBlueRed,
            ClusterVisualizationType.Tick => ClustersColorSchemes.byTicks,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// Maps each visualization type to how many values a cluster shows and how they are laid out;
    /// every listed type has a mode, unknown values throw.
    /// </summary>
    public static ClustersVisualModes ToVisualMode(this ClusterVisualizationType type)
    {
        return type switch
        {
            ClusterVisualizationType.Volume => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.Delta => ClustersVisualModes.ShowOneCentered,
            ClusterVisualizationType.Bid => ClustersVisualModes.ShowTwoDividedVertically,
            ClusterVisualizationType.Ask => ClustersVisualModes.ShowTwoDividedVertically,
            ClusterVisualizationType.DeltaVsVolume => ClustersVisualModes.ShowTwoDivided,
            ClusterVisualizationType.MaxDeltaVsMaxVolume => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.MaxVolume => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.MaxDelta => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.CumulativeDelta => ClustersVisualModes.ShowTwoDivided,
            ClusterVisualizationType.CumulativeDeltaGradient => ClustersVisualModes.ShowTwoDivided,
            ClusterVisualizationType.Open => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.Close => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.High => ClustersVisualModes.ShowThree,
            ClusterVisualizationType.Low => ClustersVisualModes.ShowThree,
            ClusterVisualizationType.CandleDeltaPercentage => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.Trades => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.Time => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.BidAskDelta => ClustersVisualModes.ShowTwoDivided,
            ClusterVisualizationType.BidAskImbalance => ClustersVisualModes.ShowThree,
            ClusterVisualizationType.VolumeProfile => ClustersVisualModes.ShowOneCut,
            ClusterVisualizationType.DeltaProfile => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.TradesVolume => ClustersVisualModes.ShowOne,
            ClusterVisualizationType.BidAskHistogram => ClustersVisualModes.ShowFour,
            ClusterVisualizationType.BidAskLadder => ClustersVisualModes.ShowFour,
            ClusterVisualizationType.VolumeDeltaProfile => ClustersVisualModes.ShowOneCut,
            ClusterVisualizationType.Tick => ClustersVisualModes.ShowOne,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// Maps each visualization type to how a cluster's content is drawn; Bid, CumulativeDelta,
    /// High, CandleDeltaPercentage and BidAskHistogram map to None, unknown values throw.
    /// </summary>
    public static ClustersContentModes ToContentMode(this ClusterVisualizationType type)
    {
        return type switch
        {
            ClusterVisualizationType.Volume => ClustersContentModes.Gradient,
            ClusterVisualizationType.Delta => ClustersContentModes.CenteredText,
            ClusterVisualizationType.Bid => ClustersContentModes.None,
            ClusterVisualizationType.Ask => ClustersContentModes.TwoColumns,
            ClusterVisualizationType.DeltaVsVolume => ClustersContentModes.TwoColumns,
            ClusterVisualizationType.MaxDeltaVsMaxVolume => ClustersContentModes.Histogram,
            ClusterVisualizationType.MaxVolume => ClustersContentModes.Text,
            ClusterVisualizationType.MaxDelta => ClustersContentModes.Text,
            ClusterVisualizationType.CumulativeDelta => ClustersContentModes.None,
            ClusterVisualizationType.CumulativeDeltaGradient => ClustersContentModes.Text,
            ClusterVisualizationType.Open => ClustersContentModes.BoldGreenBackRedText,
            ClusterVisualizationType.Close => ClustersContentModes.BoldGreenBackRedText,
            ClusterVisualizationType.High => ClustersContentModes.None,
            ClusterVisualizationType.Low => ClustersContentModes.BoldGreenBackRedText,
            ClusterVisualizationType.CandleDeltaPercentage => ClustersContentModes.None,
            ClusterVisualizationType.Trades => ClustersContentModes.BoldText,
            ClusterVisualizationType.Time => ClustersContentModes.TextWithBackground,
            ClusterVisualizationType.BidAskDelta => ClustersContentModes.Text,
            ClusterVisualizationType.BidAskImbalance => ClustersContentModes.BoldGreenBackRedText,
            ClusterVisualizationType.VolumeProfile => ClustersContentModes.Histogram,
            ClusterVisualizationType.DeltaProfile => ClustersContentModes.GreenRedText,
            ClusterVisualizationType.TradesVolume => ClustersContentModes.GreenRedText,
            ClusterVisualizationType.BidAskHistogram => ClustersContentModes.None,
            ClusterVisualizationType.BidAskLadder => ClustersContentModes.GreenRedText,
            ClusterVisualizationType.VolumeDeltaProfile => ClustersContentModes.TwoColumns,
            ClusterVisualizationType.Tick => ClustersContentModes.Gradient,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }
}
