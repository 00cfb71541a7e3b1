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

    private void DrawCluster(RenderContext context, int barBodyWord, Candle candle, int currentBar, int currentClusterBar, Color defaultColor, List<PriceSelectionValue> allPriceSelectionValues, int barW, int xBorders, uint fontHeight,
        decimal _distanceFromMin, decimal _minPrice, decimal _maxPrice, decimal _minPriceStep, RenderFont v, RenderFont renderFont, bool isDOM, IClustersCoordinate CLUSTERS, int _maxVisiblePrice, int _minVisiblePrice)
    {
        #region  Откуда рисуем

        var barBodyCloseOpenMaxVal = Math.Max(candle.Open, candle.Close);

        var defaultBrush = GetColorSettings().BuyColorBrush;
        if (candle.Close < candle.Open)
            defaultBrush = GetColorSettings().SellColorBrush;
        if (candle.Close == candle.Open)
            defaultBrush = GetColorSettings().CandleBorderPen.Color;

        if (Parameters.BarsType == BarsType.OHLCCluster)
            defaultBrush = Color.Transparent;

        var dataColor = GetPaintbarColor(currentBar);
        if (dataColor != null)
            defaultBrush = dataColor.Value;

        #endregion

        #region  Куда рисуем

        //Левая X сторона ( для тела кластера )
        var barBodyX = barBodyWord + xBorders;

        //Где расположен центр кластера по горизонтали
        var centerX = barBodyX + barW / 2;

        #endregion

        #region  Размер кластера тела ( ВАЖНО: это размер без горизонтального отступа )

        // Prices are whole ticks, so the span runs from Close down to one tick below Open to cover
        // both end rows. For Open 100 and Close 103 that is Y(103) to Y(99), four rows.
        var height = Math.Abs(CLUSTERS.GetYByPrice(candle.Close, true) -
                              CLUSTERS.GetYByPrice(candle.Open - 1, true));

        var wickH = Math.Abs(CLUSTERS.GetYByPrice(candle.High, true) -
                             CLUSTERS.GetYByPrice(candle.Low - 1, true));

        // A zero-height range means the candle has no drawable rows, so nothing at all is drawn
        // for it, not even the border.
        if (wickH == 0)
            return;

        #endregion

        #region  Позиция вертикальной палки

        
        // For a falling candle the one-tick offset moves to Close, the lower end, so the body
        // still includes both its end rows.
        if (candle.Open > candle.Close)
        {
            height = Math.Abs(CLUSTERS.GetYByPrice(candle.Close - 1, true) -
                              CLUSTERS.GetYByPrice(candle.Open, true));
        }
        
        var wickRectangle = new Rectangle(new Point(barBodyX, CLUSTERS.GetYByPrice(candle.High, true)),
            new Size(barW, wickH));

        #endregion


        #region Сам бар

        // The direction marker sits in the left border strip, xBorders wide, from the higher of
        // Open and Close down.
        var bodyRectangle = new Rectangle(new Point(barBodyWord, CLUSTERS.GetYByPrice(barBodyCloseOpenMaxVal, true)),
            new Size( xBorders, height));

        var navYCoord_M = bodyRectangle.Y + height;


        // Clamp the marker so it never runs below the chart area; a negative height is raised to
        // zero.
        if (navYCoord_M > GetCoordinates().ChartArea.Height)
        {
            bodyRectangle.Height = Math.Max(0, GetCoordinates().ChartArea.Height - bodyRectangle.Y);
        }

        // маркер направления
        if (xBorders >= 1 && GetClusterSettings().ShowDirectionMarker && bodyRectangle.Height > 0)
            FillRegion(context, defaultBrush, bodyRectangle);

        FillRegion(context, GetClusterSettings().ClusterBGCl, wickRectangle);


        // In Body mode the rectangle shrinks to the body rows only. The border and the
        // one-pixel shadow fill below then use this body rectangle instead of the full High-Low
        // range.
        if (GetClusterSettings().BorderType == ClusterSettings.ClusterBorderType.Body)
            wickRectangle = new Rectangle(new Point(barBodyX, CLUSTERS.GetYByPrice(Math.Max(candle.Open, candle.Close), true)),
                new Size(barW, height));

        #endregion

        // With a visual mode set, the value area is drawn before the cells so they paint over it;
        // with mode None it is drawn after them instead.
        if (GetClusterSettings().ClustersMode != ClustersVisualModes.None)
            DrawValueArea(candle, CLUSTERS, barBodyX, barW, context);

        var S_1_Shadows = barW == 1;
        if (S_1_Shadows)
            FillRegion(context, GetClusterSettings().VolumeBrush, wickRectangle);


        // Number of tick levels, inclusive of both ends: High 105 and Low 100 give 6.
        var HL = candle.High - candle.Low + 1;

        var probabilityProfile_BuyPrice = Color.Black;
        var probabilityProfile_BuyHighLigth = Color.Black;
        var probabilityProfile_SellPrice = Color.Black;
        var probabilityProfile_SellHighLigth = Color.Black;

        var clusterSettings = GetClusterSettings();

        // The shared histogram is only built for cluster bars 0 to 2 and only for the
        // profile-style modes; otherwise it stays null and is skipped.
        var volumeProfileSizedHistogram = (currentClusterBar < 3 && (clusterSettings.ClustersMode == ClustersVisualModes.HistogramProfile || clusterSettings.ClustersMode == ClustersVisualModes.Quartiles ||
             clusterSettings.ClustersMode == ClustersVisualModes.VolumeProfileSized || clusterSettings.ClustersMode ==  ClustersVisualModes.TPOSized)) ? new MultiColorsHistogramRender(clusterSettings.VolumeBrush, true) : null;

        var distanceShapesRenders = new List<Action>();

        var ihlc = new ClusterDrawState();
        
        // The DOM path visits every tick from Low to High, even those without trades. The other
        // path visits only the prices the candle holds.
        if (isDOM)
        {
            for (var ab1 = 0; ab1 < HL; ab1++)
            {
                var priceCurrent = candle.Low + ab1;


                // Levels more than 10 ticks outside the visible price range are skipped; the
                // margin keeps partly visible cells at the edges.
                if (priceCurrent < _minVisiblePrice - 10 || priceCurrent > _maxVisiblePrice + 10)
                    continue;
                    
                // Cells are not drawn here. Each call returns an action, which runs only after the
                // histogram has been drawn.
                var graph = CreateClusterDrawAction(context, priceCurrent, currentClusterBar, candle,
                    probabilityProfile_SellPrice, probabilityProfile_SellHighLigth, probabilityProfile_BuyPrice,
                    probabilityProfile_BuyHighLigth, renderFont, v, fontHeight, _distanceFromMin, _minPrice, _maxPrice, _minPriceStep, defaultColor,
                    barBodyX, CLUSTERS, barW, isDOM, S_1_Shadows,
                    allPriceSelectionValues, clusterSettings, volumeProfileSizedHistogram, ihlc);

                distanceShapesRenders.Add(graph);
            }
        }
        else
        {
            // Prices are sorted ascending so actions are queued in the same low-to-high order as
            // the DOM path.
            foreach (var (key, _) in from price in candle.AllPrices
                                     orderby price.Key
                                     select price)
            {
                var priceCurrent = key;


                if (priceCurrent < _minVisiblePrice - 10 || priceCurrent > _maxVisiblePrice + 10)
                    continue;

                var graph = CreateClusterDrawAction(context, priceCurrent, currentClusterBar, candle,
                    probabilityProfile_SellPrice, probabilityProfile_SellHighLigth, probabilityProfile_BuyPrice,
                    probabilityProfile_BuyHighLigth, renderFont, v, fontHeight, _distanceFromMin, _minPrice, _maxPrice, _minPriceStep, defaultColor,
                    barBodyX, CLUSTERS, barW, isDOM, S_1_Shadows, allPriceSelectionValues, clusterSettings,
                    volumeProfileSizedHistogram, ihlc);

                distanceShapesRenders.Add(graph);
            }
        }

        // The histogram is drawn before the cell actions so the cell contents appear on top of it.
        if (volumeProfileSizedHistogram != null)
            volumeProfileSizedHistogram.Draw(context, true);

        foreach (var action in distanceShapesRenders)
            action();

        if (GetClusterSettings().ClustersMode == ClustersVisualModes.None)
            DrawValueArea(candle, CLUSTERS, barBodyX, barW, context);


        #region cluster border
        if (GetClusterSettings().BorderType != ClusterSettings.ClusterBorderType.None)
        {
            var renderPen = GetClusterSettings().BorderColorByDirection
                ? new RenderPen(defaultBrush, GetClusterSettings().ClusterBorderPenFilter.Value.Width)
                : GetClusterSettings().ClusterBorderPen.RenderObject;
            context.DrawRectangle(renderPen, wickRectangle);
            if (GetClusterSettings().BorderType == ClusterSettings.ClusterBorderType.Body)
            {
                // In Body mode the wick is drawn as two centre lines, from High to the body top
                // and from the body bottom to below Low.
                context.DrawLine(renderPen,
                    centerX,
                    CLUSTERS.GetYByPrice(candle.High, true),
                    centerX,
                    CLUSTERS.GetYByPrice(Math.Max(candle.Open, candle.Close), true));
                context.DrawLine(renderPen,
                    centerX,
                    CLUSTERS.GetYByPrice(candle.Low - 1, true),
                    centerX, CLUSTERS.GetYByPrice(Math.Min(candle.Open, candle.Close) - 1, true));
            }
        }

        #endregion 

      
    }
    private void DrawValueArea(Candle candle, IClustersCoordinate s, int barBodyX, int barW, RenderContext cl)
    {

        // выводим  Value Area
        if (GetClusterSettings().ShowValueArea)
        {
            var valeArea = candle.GetValueArea();
            // A zero in either value-area bound is taken as no value area, and nothing is filled.
            if (valeArea[0] != 0)
                if (valeArea[1] != 0)
                {
                    var pointYpoc = s.GetYByPrice(valeArea[0], true);
                    var pointYpam = s.GetYByPrice(valeArea[1], true);

                    var valueAreaRectangle = new Rectangle(barBodyX + 1, pointYpoc, barW, Math.Abs(pointYpoc - pointYpam));
                    FillRegion(cl, GetClusterSettings().ValueAreaCl, valueAreaRectangle);
                }
        }
    }
    #endregion
}
