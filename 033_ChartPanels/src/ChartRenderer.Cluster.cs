/*
 * Draws one candle as a cluster bar: a direction strip at barX, a background over the High to Low
 * rows, an optional value area, one piece of content per price row, and an optional border.
 * DrawCluster works out the geometry through the coordinate mapper and fills the backgrounds. It
 * then queues one draw action per price level near the visible range. The shared histogram, when
 * one exists, is drawn before those actions run, so row content paints over it. The value area
 * goes under the rows when a cluster mode is set and over them when the mode is None.
 */
using OBVENO.Indicators;
using OBVENO.Types;
using SyveFen;
using SyveFen.Chartingg;
using BRARIVIA.Controls.Chart.enums;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Helpers;
using BRARIVIA.Rendering.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

public sealed partial class ChartRenderer
{
    #region  Private functions

    /// <summary>
    /// Each price row spans from GetYByPrice(price) down to GetYByPrice(price - 1), so a Low of 100
    /// and a High of 105 give a rectangle covering six rows. This matches levelCount = High - Low +
    /// 1.
    /// </summary>
    private void DrawCluster(RenderContext context, int barX, Candle candle, int currentBar, int rowHeight, Color backgroundColor, List<PriceSelectionValue> allPriceSelectionValues, int clusterWidth, int markerWidth, uint maxTime,
        decimal maxVolume, decimal maxNegativeDelta, decimal maxPositiveDelta, decimal maxTicks, RenderFont font, RenderFont boldFont, bool showText, IClustersCoordinate coordinates, int maxVisiblePrice, int minVisiblePrice)
    {
        #region  Откуда рисуем

        var bodyTopPrice = Math.Max(candle.Open, candle.Close);

        // Colour priority rises down the list: buy by default, sell when Close < Open, the border
        // pen colour when Close equals Open, transparent in OHLCCluster mode, and finally any
        // paintbar colour, which overrides all the others.
        var directionColor = GetColorSettings().BuyColorBrush;
        if (candle.Close < candle.Open)
            directionColor = GetColorSettings().SellColorBrush;
        if (candle.Close == candle.Open)
            directionColor = GetColorSettings().CandleBorderPen.Color;

        if (Parameters.BarsType == BarsType.OHLCCluster)
            directionColor = Color.Transparent;

        var paintbarColor = GetPaintbarColor(currentBar);
        if (paintbarColor != null)
            directionColor = paintbarColor.Value;

        #endregion

        #region  Куда рисуем

        //Левая X сторона ( для тела кластера )
        var barBodyX = barX + markerWidth;

        //Где расположен центр кластера по горизонтали
        var centerX = barBodyX + clusterWidth / 2;

        #endregion

        #region  Размер кластера тела ( ВАЖНО: это размер без горизонтального отступа )

        // This form suits Close >= Open: it runs from Close's top edge to Open's bottom edge.
        var height = Math.Abs(coordinates.GetYByPrice(candle.Close, true) -
                              coordinates.GetYByPrice(candle.Open - 1, true));

        var wickHeight = Math.Abs(coordinates.GetYByPrice(candle.High, true) -
                             coordinates.GetYByPrice(candle.Low - 1, true));

        // A zero-height range has nothing to show, so the method returns before any fill or
        // border.
        if (wickHeight == 0)
            return;

        #endregion

        #region  Позиция вертикальной палки

        
        // For a falling candle the edges swap. Open 110 and Close 105 measure from y(110) to
        // y(104), which covers rows 105 to 110.
        if (candle.Open > candle.Close)
        {
            height = Math.Abs(coordinates.GetYByPrice(candle.Close - 1, true) -
                              coordinates.GetYByPrice(candle.Open, true));
        }
        
        var wickRectangle = new Rectangle(new Point(barBodyX, coordinates.GetYByPrice(candle.High, true)),
            new Size(clusterWidth, wickHeight));

        #endregion


        #region Сам бар

        // The direction marker sits in the left border strip, markerWidth wide, from the higher of
        // Open and Close down.
        var bodyRectangle = new Rectangle(new Point(barX, coordinates.GetYByPrice(bodyTopPrice, true)),
            new Size( markerWidth, height));

        var markerBottom = bodyRectangle.Y + height;


        // Clamps the marker so it does not run below the chart area. If its top is already past
        // the area, the height becomes 0 and the fill below is skipped.
        if (markerBottom > GetCoordinates().ChartArea.Height)
        {
            bodyRectangle.Height = Math.Max(0, GetCoordinates().ChartArea.Height - bodyRectangle.Y);
        }

        // маркер направления
        if (markerWidth >= 1 && GetClusterSettings().ShowDirectionMarker && bodyRectangle.Height > 0)
            FillRegion(context, directionColor, bodyRectangle);

        // The background always covers the full High to Low range, because the Body-mode shrink
        // happens only after this fill.
        FillRegion(context, GetClusterSettings().ClusterBGCl, wickRectangle);


        // In Body mode the rectangle shrinks to the body rows only. The border and the
        // one-pixel shadow fill below then use this body rectangle instead of the full High-Low
        // range.
        if (GetClusterSettings().BorderType == ClusterSettings.ClusterBorderType.Body)
            wickRectangle = new Rectangle(new Point(barBodyX, coordinates.GetYByPrice(Math.Max(candle.Open, candle.Close), true)),
                new Size(clusterWidth, height));

        #endregion

        // Drawn before the rows so that row content paints over the value area.
        if (GetClusterSettings().ClustersMode != ClustersVisualModes.None)
            DrawValueArea(candle, coordinates, barBodyX, clusterWidth, context);

        // At one pixel wide there is no room for row detail, so the whole rectangle is filled with
        // the volume brush. In Body mode this is just the body.
        var onePixelWide = clusterWidth == 1;
        if (onePixelWide)
            FillRegion(context, GetClusterSettings().VolumeBrush, wickRectangle);


        var levelCount = candle.High - candle.Low + 1;

        var ejectionBackground = Color.Black;
        var ejectionForeground = Color.Black;
        var askEjectionColor = Color.Black;
        var bidEjectionColor = Color.Black;

        // Fetched once and passed to every action, so all rows of this candle use the same
        // settings instance.
        var clusterSettings = GetClusterSettings();

        // The shared histogram is only built for row heights 0 to 2 and only for the
        // profile-style modes; otherwise it stays null and is skipped.
        var volumeProfileSizedHistogram = (rowHeight < 3 && (clusterSettings.ClustersMode == ClustersVisualModes.HistogramProfile || clusterSettings.ClustersMode == ClustersVisualModes.Quartiles ||
             clusterSettings.ClustersMode == ClustersVisualModes.VolumeProfileSized || clusterSettings.ClustersMode ==  ClustersVisualModes.TPOSized)) ? new MultiColorsHistogramRender(clusterSettings.VolumeBrush, true) : null;

        // Actions are collected first and run only after the shared histogram is drawn, which
        // keeps row content on top of it.
        var drawActions = new List<Action>();

        // One state object is shared by all of this candle's row actions.
        var drawState = new ClusterDrawState();
        
        // The showText path visits every tick from Low to High, even those without trades. The other
        // path visits only the prices the candle holds.
        if (showText)
        {
            for (var levelIndex = 0; levelIndex < levelCount; levelIndex++)
            {
                var priceCurrent = candle.Low + levelIndex;


                // Rows more than 10 ticks outside the visible price range are skipped. Rows just
                // outside it are still queued so partly visible rows near the edges draw.
                if (priceCurrent < minVisiblePrice - 10 || priceCurrent > maxVisiblePrice + 10)
                    continue;
                    
                var drawAction = CreateClusterDrawAction(context, priceCurrent, rowHeight, candle,
                    askEjectionColor, bidEjectionColor, ejectionBackground,
                    ejectionForeground, boldFont, font, maxTime, maxVolume, maxNegativeDelta, maxPositiveDelta, maxTicks, backgroundColor,
                    barBodyX, coordinates, clusterWidth, showText, onePixelWide,
                    allPriceSelectionValues, clusterSettings, volumeProfileSizedHistogram, drawState);

                drawActions.Add(drawAction);
            }
        }
        else
        {
            // Prices are sorted ascending so actions are queued in the same low-to-high order as
            // the showText path.
            foreach (var (key, _) in from price in candle.AllPrices
                                     orderby price.Key
                                     select price)
            {
                var priceCurrent = key;


                // Same 10-tick margin as in the showText loop.
                if (priceCurrent < minVisiblePrice - 10 || priceCurrent > maxVisiblePrice + 10)
                    continue;

                var drawAction = CreateClusterDrawAction(context, priceCurrent, rowHeight, candle,
                    askEjectionColor, bidEjectionColor, ejectionBackground,
                    ejectionForeground, boldFont, font, maxTime, maxVolume, maxNegativeDelta, maxPositiveDelta, maxTicks, backgroundColor,
                    barBodyX, coordinates, clusterWidth, showText, onePixelWide, allPriceSelectionValues, clusterSettings,
                    volumeProfileSizedHistogram, drawState);

                drawActions.Add(drawAction);
            }
        }

        // Drawn after every row action has been created but before any of them runs.
        if (volumeProfileSizedHistogram != null)
            volumeProfileSizedHistogram.Draw(context, true);

        foreach (var action in drawActions)
            action();

        // With no cluster mode the value area is drawn last, over the rows.
        if (GetClusterSettings().ClustersMode == ClustersVisualModes.None)
            DrawValueArea(candle, coordinates, barBodyX, clusterWidth, context);


        #region cluster border
        if (GetClusterSettings().BorderType != ClusterSettings.ClusterBorderType.None)
        {
            // With BorderColorByDirection set, the pen takes the direction colour, including a
            // paintbar override, at the configured border width. Otherwise the configured border
            // pen is used as is.
            var renderPen = GetClusterSettings().BorderColorByDirection
                ? new RenderPen(directionColor, GetClusterSettings().ClusterBorderPenFilter.Value.Width)
                : GetClusterSettings().ClusterBorderPen.RenderObject;
            context.DrawRectangle(renderPen, wickRectangle);
            if (GetClusterSettings().BorderType == ClusterSettings.ClusterBorderType.Body)
            {
                // In Body mode the wick is drawn as two centre lines, from High to the body top
                // and from the body bottom to below Low.
                context.DrawLine(renderPen,
                    centerX,
                    coordinates.GetYByPrice(candle.High, true),
                    centerX,
                    coordinates.GetYByPrice(Math.Max(candle.Open, candle.Close), true));
                // The lower wick runs from the bottom edge of the Low row to the bottom edge of
                // the body's lower row.
                context.DrawLine(renderPen,
                    centerX,
                    coordinates.GetYByPrice(candle.Low - 1, true),
                    centerX, coordinates.GetYByPrice(Math.Min(candle.Open, candle.Close) - 1, true));
            }
        }

        #endregion 

      
    }
    /// <summary>
    /// Fills a band between the two prices returned by GetValueArea, across the cluster width and
    /// shifted one pixel right of barBodyX.
    /// </summary>
    private void DrawValueArea(Candle candle, IClustersCoordinate coordinates, int barBodyX, int clusterWidth, RenderContext context)
    {

        // выводим  Value Area
        if (GetClusterSettings().ShowValueArea)
        {
            var valueArea = candle.GetValueArea();
            // A zero in either slot skips the fill.
            if (valueArea[0] != 0)
                if (valueArea[1] != 0)
                {
                    var pointYpoc = coordinates.GetYByPrice(valueArea[0], true);
                    var pointYpam = coordinates.GetYByPrice(valueArea[1], true);

                    // The top edge is taken from valueArea[0] and the height is the absolute pixel
                    // distance to valueArea[1].
                    var valueAreaRectangle = new Rectangle(barBodyX + 1, pointYpoc, clusterWidth, Math.Abs(pointYpoc - pointYpam));
                    FillRegion(context, GetClusterSettings().ValueAreaCl, valueAreaRectangle);
                }
        }
    }
    #endregion
}
