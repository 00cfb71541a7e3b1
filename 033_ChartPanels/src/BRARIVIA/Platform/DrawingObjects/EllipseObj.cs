/*
 * Draws an ellipse inscribed in the rectangle spanned by two anchors, each a bar position and a
 * price, and hit-tests it. OnRender maps the anchors to screen coordinates held in
 * firstX/secondX/firstY/secondY and skips ellipses lying wholly off the chart. RenderBackground
 * fills and outlines the shape and, while Selected, caches four corner handle rectangles.
 * GetSelection reads those cached values, so its answers reflect the last completed render.
 */
namespace BRARIVIA.Platform.DrawingObjects;

using SyveFen;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Rendering.Control;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Runtime.Serialization;
using System;

[DataContract]
[ChartKind(1)]
[MarketKind(0)]
public sealed class EllipseObj : RectangleObj
{
    public EllipseObj(ChartViewModel chart) : base(chart) => folderPath = Strings.Ellipse2;

    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    { return GetSelection(e.Location) != Selection.NONE; }

    protected override void OnRender(RenderContext context)
    {
        try
        {
            if (IsUnderCursor)
                return;
            if (FirstPos < 0 && SecondPos < 0)
                return;

            firstX = GetChartCoordinates().GetXByBar(FirstPos, true);
            // The right edge is taken at bar SecondPos + 1, and GetSelection uses the same
            // secondX, so the hit area matches the drawn shape.
            secondX = GetChartCoordinates().GetXByBar(SecondPos + 1, true);
            var point1Т = GetChartCoordinates().RightBottom;
            var rightBottomX = point1Т.X;
            // Prices are rounded before they are mapped to Y. Convert.ToInt32 rounds halves to
            // even, so 105.6 becomes 106 and 100.2 becomes 100.
            var maxPrice = Convert.ToInt32(Math.Max(FirstPrice, SecondPrice));
            var minPrice = Convert.ToInt32(Math.Min(FirstPrice, SecondPrice));
            // Footprint and volume-profile charts map the lower edge from minPrice - 1 with the
            // second flag set, so prices 106 and 100 span 99 to 106. Other bar types map 100 and
            // 106 directly.
            if (GetChartParameters().BarsType == BarsType.Footprint)
            {
                firstY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(minPrice - 1), true, false);
                secondY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(maxPrice), true, false);

            }
            else if (GetChartParameters().BarsType == BarsType.VolumeProfile)
            {
                firstY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(minPrice - 1), true, false);
                secondY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(maxPrice), true, false);
            }
            else
            {
                firstY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(minPrice), false, false);
                secondY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(maxPrice), false, false);
            }
            var chartSizeY = GetChartCoordinates().ChartArea.Height;
            var firstPosXTmp = Math.Min(firstX, secondX);
            var secondPosXTmp = Math.Max(firstX, secondX);
            // Drawing is skipped only when both edges lie past the same boundary. An ellipse that
            // straddles an edge is still drawn and is clipped in RenderBackground.
            if (firstPosXTmp < 0 && secondPosXTmp < 0)
                return;
            if (firstX > rightBottomX && secondX > rightBottomX)
                return;
            if (firstY > chartSizeY && secondY > chartSizeY)
                return;
            if (firstY < 0 && secondY < 0)
                return;

            // The rectangle is normalised to its left edge with positive sizes: firstX 300 and
            // secondX 200 give X 200 and width |200 - 300| = 100.
            var firstPosX = Math.Min(firstX, secondX);
            var width = Math.Max(firstX, secondX);
            var widthRect = firstPosX - width;

            if (firstY == secondY)
                return;
            var full = new Rectangle(firstPosX, Math.Min(firstY, secondY), Math.Abs(widthRect), Math.Abs(secondY - firstY));

            RenderBackground(context, rightBottomX, chartSizeY, full);
            RenderTools(context, rightBottomX, chartSizeY);

        }
        catch { }
    }

    public override string ToString()
    => Strings.Ellipse2;

    protected override Selection GetSelection(Point point)
    {
        var rightBottomX = GetChartCoordinates().RightBottom.X;
        var chartSizeY = GetChartCoordinates().ChartArea.Height;
        if (point.X > rightBottomX || point.Y < 0 || point.Y > chartSizeY)
            return Selection.NONE;

        if (ContainsPoint(firstRectBounds, point))
            return Selection.FirstRect;
        if (ContainsPoint(secondRectBounds, point))
            return Selection.SecondRect;
        if (ContainsPoint(thirdRectBounds, point))
            return Selection.ThirdRect;
        if (ContainsPoint(fourthRectBounds, point))
            return Selection.FourthRect;

        // A point is inside when (dx/rx)² + (dy/ry)² ≤ 1, with the radii halved by integer
        // division. For example, rx 50, ry 20 and an offset of (30, 10) give 0.36 + 0.25 = 0.61,
        // which counts as Line. A zero radius yields infinity or NaN, so the test fails.
        var rx = Math.Abs(firstX - secondX) / 2;
        var ry = Math.Abs(firstY - secondY) / 2;
        var center = new Point(
            Math.Min(firstX, secondX) + rx,
            Math.Min(firstY, secondY) + ry);
        var xp = point.X - center.X;
        var yp = point.Y - center.Y;
        var value = xp * (double)xp / (rx * (double)rx) + yp * (double)yp / (ry * (double)ry);
        if (value <= 1)
            return Selection.Line;

        return Selection.NONE;
    }

    /// <summary>
    /// When the rectangle passes the right edge or the bottom, drawing is clipped from its origin
    /// to those edges; X 700, width 200 and right 800 give a clip width of 100. Afterwards the clip
    /// is reset to the whole chart.
    /// </summary>
    void RenderBackground(RenderContext context, int right, int bottom, Rectangle bgRect)
    {
        var capped = false;
        if (bgRect.X + bgRect.Width > right || bgRect.Y + bgRect.Height > bottom)
        {
            capped = true;
            var fullBack = new Rectangle(
                bgRect.X,
                bgRect.Y,
                right - bgRect.X,
                bottom - bgRect.Y);
            context.SetClip(fullBack);
        }
        context.FillEllipse(areaColor, bgRect);
        var pen = new RenderPen(lineColor, (float)Width) { DashStyle = Style };
        context.DrawEllipse(pen, bgRect);
        if (capped)
            context.SetClip(new Rectangle(0, 0, GetChartCoordinates().Width, GetChartCoordinates().Height));
        // Handles sit at the corners (firstX, firstY), (secondX, secondY), (firstX, secondY) and
        // (secondX, firstY). A handle outside the drawable range gets default bounds instead of
        // keeping its earlier ones.
        if (Selected)
        {
            if (firstX < right && firstY >= 0 && firstY <= bottom)
            {
                firstRectBounds = GetHandleRect(firstX, firstY);
                RenderSelectionMarker(context, firstRectBounds);
            }
            else
                firstRectBounds = default;
            if (secondX < right && secondY >= 0 && secondY <= bottom)
            {
                secondRectBounds = GetHandleRect(secondX, secondY);
                RenderSelectionMarker(context, secondRectBounds);
            }
            else
                secondRectBounds = default;
            if (firstX < right && secondY >= 0 && secondY <= bottom)
            {
                thirdRectBounds = GetHandleRect(firstX, secondY);
                RenderSelectionMarker(context, thirdRectBounds);
            }
            else
                thirdRectBounds = default;
            if (secondX < right && firstY >= 0 && firstY <= bottom)
            {
                fourthRectBounds = GetHandleRect(secondX, firstY);
                RenderSelectionMarker(context, fourthRectBounds);
            }
            else
                fourthRectBounds = default;
        }
    }

    /// <summary>
    /// Draws the same corner markers while the object is hovered or while AutoSetSecondPos is set,
    /// but stores no bounds; hit-testing uses the ones cached in RenderBackground.
    /// </summary>
    void RenderTools(RenderContext context, int right, int bottom)
    {
        if (Selected || MouseOver || AutoSetSecondPos)
        {
            if (firstX < right && firstY >= 0 && firstY <= bottom)
            {
                var firstRect = GetHandleRect(firstX, firstY);
                RenderSelectionMarker(context, firstRect);
            }
            if (secondX < right && secondY >= 0 && secondY <= bottom)
            {
                var secondRect = GetHandleRect(secondX, secondY);
                RenderSelectionMarker(context, secondRect);
            }
            if (firstX < right && secondY >= 0 && secondY <= bottom)
            {
                var thirdRect = GetHandleRect(firstX, secondY);
                RenderSelectionMarker(context, thirdRect);
            }
            if (secondX < right && firstY >= 0 && firstY <= bottom)
            {
                var fourthRect = GetHandleRect(secondX, firstY);
                RenderSelectionMarker(context, fourthRect);
            }
        }
    }
}
