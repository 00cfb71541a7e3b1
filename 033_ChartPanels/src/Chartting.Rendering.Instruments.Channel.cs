/*
 * Draws the chart's indicator panels and, bar by bar, the data series inside a panel. DrawSeries
 * handles one bar. It draws candles, price selections and most value-series shapes directly. Range
 * and line series are only added as points to the per-series BucketCache objects passed in
 * `valueCharts`. DrawPanels and DrawPanelObjects pick panels from the chart model by layer and
 * hand drawing to each panel. DrawPanelHeaders draws splitter highlights, legends and hover
 * buttons, and stores the button rectangles back on each panel for later hit tests. The model's
 * Panels collection is locked while it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OBVENO.Indicators;
using SyveFen.Indicators.other;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;
using BarsType = SyveFen.BarsType;

public sealed partial class ChartRenderer
{
    /// <summary>
    /// Draws every series of `blackPanel` at index `bar`. `halfW` is the x used for wicks, marker
    /// centres and thin histograms. `x` is the left edge of candle bodies and selection bands.
    /// `left` and `w` give the span of hash lines, square steps and wide histograms. When
    /// `checkLayer` is true, only series whose DrawAbovePrice equals `onTopOfPrice` are drawn.
    /// `valueCharts` must hold an entry for every range series and every line or square value
    /// series, or the dictionary indexer throws.
    /// </summary>
    private void DrawSeries(IPanel blackPanel, RenderContext context, int currentBarsDataVisualizationMode,
        int bar, int left, int x, int halfW, int w, bool clipping, bool clipToArea,
        Dictionary<IDataSeries, BucketCache> valueCharts, bool onTopOfPrice, bool checkLayer)
    {
        // Coordinates are fetched again on every call, so each conversion uses the current chart
        // state.
        int GetYFromPrice(double price) =>
            ChartCoordinateExtensions.GetYForValue(GetCoordinates(), price, blackPanel);

        int ChartHeight() => GetCoordinates().ChartArea.Height;

        // The histogram baseline is 0 clamped into the panel's value range, and the range bounds
        // are truncated by the int casts. For example, a range of 5..20 gives a baseline of 5, and
        // a maximum of -3 gives -3.
        var zeroValue = 0;
        if (blackPanel.CashMaxValue < zeroValue)
            zeroValue = (int)blackPanel.CashMaxValue;

        if (blackPanel.CashMinValue > zeroValue)
            zeroValue = (int)blackPanel.CashMinValue;

        double zeroPrice = zeroValue;
        // For a panel overlaid on price, the baseline is scaled by Step * ChartScale before it is
        // converted to a y coordinate.
        if (blackPanel.OverlayOnPrice)
            zeroPrice *= Parameters.Step * Parameters.ChartScale;

        // This is the y coordinate of the baseline; only the histogram branch uses it.
        var newBasedLimitBox = GetYFromPrice(zeroPrice);

        // The panel's SyncRoot is held for the whole loop over its series.
        lock (blackPanel.SyncRoot)
            foreach (var instrument in blackPanel.DataSeries)
            {
                if (instrument.DrawAbovePrice != onTopOfPrice && checkLayer)
                    continue;

                // Each typed branch ends in `continue`, so a series is handled by exactly one
                // branch.
                if (instrument is CandleDataSeries candle)
                {
                    // With clipping in visualization mode 1, candles are skipped, as are price
                    // selections and every value shape except lines; ranges are not affected.
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    if (!candle.Visible)
                        continue;

                    var candleValue = candle[bar];
                    // The current-value label is drawn only in mode 0. A doji (Close equal to
                    // Open) gets the down colour here.
                    if (currentBarsDataVisualizationMode == 0 && candle.ShowCurrentValue)
                    {
                        var candleColor =
                            (candleValue.Close > candleValue.Open ? candle.UpCandleColor : candle.DownCandleColor)
                            .To();
                        var candleValueClose = candleValue.Close;
                        DrawVolumeLabel(blackPanel, candleValueClose, candleColor, context, candle.StringFormat, candle);
                    }

                    // Candles mode draws a wick in the border colour plus a body. Any other mode
                    // draws a bar with open and close ticks.
                    if (candle.Mode == CandleVisualMode.Candles)
                    {
                        var candleMode0HighCoord = GetYFromPrice((double)candleValue.High);
                        var candleMode0LowCoord = GetYFromPrice((double)candleValue.Low);
                        var candleBorderPen =
                            new RenderPen(candle.BorderColor.To());

                        // With clipToArea, a candle whose high y lies past the chart height is
                        // skipped entirely, while a low past it is clamped to the chart height.
                        if (clipToArea && candleMode0HighCoord > ChartHeight())
                            continue;

                        if (clipToArea && candleMode0LowCoord > ChartHeight())
                            candleMode0LowCoord = ChartHeight();

                        context.DrawLine(candleBorderPen, halfW, candleMode0HighCoord, halfW,
                            candleMode0LowCoord);

                        var candleMode0OpenValue = GetYFromPrice((double)candleValue.Open);
                        var candleMode0CloseValue = GetYFromPrice((double)candleValue.Close);

                        if (clipToArea)
                        {
                            candleMode0OpenValue =
                                Math.Min(ChartHeight(), candleMode0OpenValue);
                            candleMode0CloseValue =
                                Math.Min(ChartHeight(), candleMode0CloseValue);
                        }

                        // These names hold pixel coordinates: "Highest" is the larger y and
                        // "Lowest" the smaller, which becomes the rectangle's top.
                        var candleMode0CandleHighest = Math.Max(candleMode0OpenValue, candleMode0CloseValue);
                        var candleMode0CandleLowest = Math.Min(candleMode0OpenValue, candleMode0CloseValue);

                        // When open and close map to the same pixel row, the body becomes a
                        // horizontal line BarsWidth long instead of a zero-height rectangle.
                        if (Math.Abs(candleMode0CandleHighest - candleMode0CandleLowest) == 0)
                        {
                            context.DrawLine(candleBorderPen, x, candleMode0CandleHighest, x + (int)this.Parameters.BarsWidth,
                                candleMode0CandleHighest);
                        }
                        else
                        {
                            var candleMode0Rectangle =
                                new Rectangle(x, candleMode0CandleLowest, (int)this.Parameters.BarsWidth,
                                    Math.Max(candleMode0CandleHighest - candleMode0CandleLowest, 1));
                            // Bodies 2 px wide or narrower get only the outline, with no fill.
                            if (candleMode0Rectangle.Width > 2)
                            {
                                var candleValueColor = (candleValue.Open > candleValue.Close
                                    ? candle.DownCandleColor
                                    : candle.UpCandleColor).To();
                                FillRegion(context, candleValueColor, candleMode0Rectangle);
                            }

                            context.DrawRectangle(candleBorderPen, candleMode0Rectangle);
                        }
                    }
                    else
                    {
                        // The bar mode draws the high-low line in the candle's up or down colour.
                        var candleMode1HighCoord =
                            GetYFromPrice((double)candleValue.High);
                        var candleMode1LowCoord =
                            GetYFromPrice((double)candleValue.Low);

                        if (clipToArea && candleMode1HighCoord > ChartHeight())
                            continue;

                        if (clipToArea && candleMode1LowCoord > ChartHeight())
                            candleMode1LowCoord = ChartHeight();

                        var candleMode1Pen =
                            new RenderPen((candleValue.Open > candleValue.Close ? candle.DownCandleColor : candle.UpCandleColor)
                                .To());
                        context.DrawLine(candleMode1Pen, halfW, candleMode1HighCoord, halfW, candleMode1LowCoord);

                        var candleMode1OpenPrice =
                            GetYFromPrice((double)candleValue.Open);
                        var candleMode1ClosePrice =
                            GetYFromPrice((double)candleValue.Close);

                        // The open tick extends left and the close tick extends right, each
                        // BarsWidth / 2 long. For example, BarsWidth 7 gives 3 px ticks. Ticks are
                        // drawn only when BarsWidth is above 2.
                        if (Parameters.BarsWidth > 2)
                        {
                            context.DrawLine(candleMode1Pen, halfW - (int)(Parameters.BarsWidth / 2),
                                candleMode1OpenPrice, halfW, candleMode1OpenPrice);

                            context.DrawLine(candleMode1Pen, halfW + (int)(Parameters.BarsWidth / 2),
                                candleMode1ClosePrice, halfW, candleMode1ClosePrice);
                        }
                    }

                    continue;
                }

                if (instrument is PriceSelectionDataSeries item)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    // The series object is locked first, then the selection collection of this
                    // bar.
                    lock (item)
                    {
                        var selections = item[bar];
                        lock (selections.SyncRoot())
                        {
                            foreach (var priceSelectionValue in selections)
                            {
                                var maxPrice = (double)priceSelectionValue.MaximumPrice;
                                var minPrice = (double)priceSelectionValue.MinimumPrice;

                                var maxPriceSelectionY = GetYFromPrice(maxPrice);

                                // A selection whose maximum price y lies past the chart height is
                                // skipped, whatever the value of clipToArea.
                                if (maxPriceSelectionY > ChartHeight())
                                    continue;

                                // When both prices are equal, the second conversion is skipped and
                                // the selection collapses to one row.
                                var minPriceSelectionY = maxPrice != minPrice
                                    ? GetYFromPrice(minPrice)
                                    : maxPriceSelectionY;

                                var centerY = (maxPriceSelectionY + minPriceSelectionY) / 2;
                                // The coloured band is not drawn for Line bar types, and it is not
                                // drawn when its colour is fully transparent.
                                if (this.Parameters.BarsType != BarsType.Line)
                                {
                                    var colorsOfChart = priceSelectionValue.GetPriceSelectionColor();
                                    if (colorsOfChart.A != 0)
                                    {
                                        var rowHeight = ChartCoordinateExtensions.GetRowHeight(GetCoordinates(), blackPanel);
                                        // HeightFactor is a percentage of the row height, with
                                        // floor 2 px; 0 and 100 leave the row height unchanged.
                                        // For example, a 10 px row at 50 gives 5, and at 10 it
                                        // gives 1, raised to 2.
                                        if (priceSelectionValue.HeightFactor != 0M &&
                                            priceSelectionValue.HeightFactor != 100M)
                                            rowHeight = Math.Max(2d,
                                                rowHeight * (double)priceSelectionValue.HeightFactor /
                                                100d);

                                        var halfRowHeight = Convert.ToInt32(rowHeight / 2d);

                                        // The band extends half a row beyond each price. For
                                        // example, maxY 100, minY 140 and a row of 10 give top 95
                                        // and height 50, so the band covers 95..145.
                                        double selectionHeight = minPriceSelectionY - maxPriceSelectionY +
                                                                 rowHeight;
                                        var selectionWidth = (int)this.Parameters.BarsWidth;
                                        // A zero bar width still yields a band 1 px wide.
                                        if (selectionWidth == 0)
                                            selectionWidth = 1;

                                        var selectionRectangle = new Rectangle(x, maxPriceSelectionY - halfRowHeight,
                                            selectionWidth, (int)selectionHeight);
                                        FillRegion(context, colorsOfChart, selectionRectangle);
                                    }
                                }

                                // The marker is centred between the two prices at `halfW`. A
                                // VisualObject other than these four shapes draws no marker.
                                if (priceSelectionValue.VisualObject == ObjectType.Rectangle)
                                    ChartRenderExtensions.DrawSquareMarker(context,
                                        priceSelectionValue.Size, new Point(halfW, centerY),
                                        priceSelectionValue.GetBorderPen(),
                                        priceSelectionValue.GetObjectsColor());
                                else if (priceSelectionValue.VisualObject == ObjectType.Diamond)
                                    ChartRenderExtensions.DrawDiamondMarker(context,
                                        priceSelectionValue.Size, new Point(halfW, centerY),
                                        priceSelectionValue.GetBorderPen(),
                                        priceSelectionValue.GetObjectsColor());
                                else if (priceSelectionValue.VisualObject == ObjectType.Circle)
                                    ChartRenderExtensions.DrawCircleMarker(context,
                                        priceSelectionValue.Size, new Point(halfW, centerY),
                                        priceSelectionValue.GetBorderPen(),
                                        priceSelectionValue.GetObjectsColor());
                                else if (priceSelectionValue.VisualObject == ObjectType.Triangle)
                                    ChartRenderExtensions.DrawTriangleMarker(context,
                                        priceSelectionValue.Size, new Point(halfW, centerY),
                                        priceSelectionValue.GetBorderPen(),
                                        priceSelectionValue.GetObjectsColor());
                            }
                        }
                    }

                    continue;
                }

                // Range series are not drawn here. The upper point goes in through AddPoint and
                // the lower through AddPointToColor, both in RenderColor, for the cache to render
                // later.
                if (instrument is RangeDataSeries rangeInstrument)
                {
                    if (!rangeInstrument.Visible)
                        continue;

                    var upperPrice = (double)rangeInstrument[bar].Upper;
                    var chartUpperCoord = GetYFromPrice(upperPrice);
                    var lowerPrice = (double)rangeInstrument[bar].Lower;
                    var chartLowerCoord = GetYFromPrice(lowerPrice);
                    valueCharts[rangeInstrument].AddPoint(new Point(halfW, chartUpperCoord),
                        rangeInstrument.RenderColor);
                    valueCharts[rangeInstrument].AddPointToColor(new Point(halfW, chartLowerCoord),
                        rangeInstrument.RenderColor);
                    continue;
                }

                // Any series that is not a ValueDataSeries, and any hidden value series, ends
                // processing here.
                if (instrument is not ValueDataSeries valueSeries || valueSeries.VisualType == VisualMode.Hide)
                    continue;

                // The label is drawn in mode 0 only. A zero value is labelled only when
                // ShowZeroValue is set. If DrawVolumeLabel returns false, the series draws no
                // shape for this bar.
                if (
                    currentBarsDataVisualizationMode == 0 &&
                    valueSeries.ShowCurrentValue &&
                    valueSeries.VisualType != VisualMode.Hide)
                {
                    var currentValue = valueSeries[bar];
                    if ((valueSeries.ShowZeroValue || currentValue != 0M) &&
                        !DrawVolumeLabel(blackPanel, currentValue, valueSeries.Colors[bar], context,
                            valueSeries.StringFormat, valueSeries))
                        continue;
                }

                // Line points are accumulated in the series' cache rather than drawn. At the
                // series' start bar the cache is cleared first, so the new line does not join
                // earlier points.
                if (valueSeries.VisualType == VisualMode.Line)
                {
                    var lineValue = (double)valueSeries[bar];
                    var lineY = GetYFromPrice(lineValue);
                    if (valueSeries.IsThisPointOfStartBar(bar))
                        valueCharts[valueSeries].ClearAll();

                    valueCharts[valueSeries].AddPoint(new Point(halfW, lineY),
                        valueSeries.Colors[bar + 1]);
                }

                // The hash is a horizontal line across the bar's span at the value, in the series
                // width and this bar's colour.
                if (valueSeries.VisualType == VisualMode.Hash)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    var hashValue = (double)valueSeries[bar];
                    var hashY = GetYFromPrice(hashValue);
                    context.DrawLine(new RenderPen(valueSeries.Colors[bar], valueSeries.Width), left,
                        hashY, left + w, hashY);
                }

                // Square mode builds step paths in the bucket for this bar's colour. The start bar
                // or a zero value begins a new path. Otherwise two points are added: (x1, y) and
                // then (left, y). x1 is left + w unless the bucket already has a lastX.
                if (valueSeries.VisualType == VisualMode.Square)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    var squareValue = (double)valueSeries[bar];
                    var squareY = GetYFromPrice(squareValue);
                    var x1 = left + w;
                    var isStartBar = valueSeries.IsThisPointOfStartBar(bar);
                    var colorBucket = valueCharts[valueSeries].GetBucket(valueSeries.Colors[bar]);
                    if (isStartBar)
                        colorBucket.StartNewPath();

                    if (colorBucket.lastX.HasValue)
                        x1 = colorBucket.lastX.Value;

                    if (squareValue == 0d)
                        colorBucket.StartNewPath();
                    else
                    {
                        colorBucket.AddPoint(new Point(x1, squareY));
                        colorBucket.AddPoint(new Point(left, squareY));
                    }
                }

                if (valueSeries.VisualType == VisualMode.Histogram)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    var histogramValue = (double)valueSeries[bar];
                    var histogramY = GetYFromPrice(histogramValue);

                    // At width 1 the histogram is a filled rectangle across the bar span between
                    // the value and the baseline. For example, y 120 with baseline 200 gives top
                    // 120 and height 80. Wider series draw a vertical line of that width at halfW
                    // instead.
                    if (valueSeries.Width == 1)
                    {
                        var histogramHeight = Math.Abs(histogramY - newBasedLimitBox);

                        // Zero-height bars are skipped, and so are bars whose right edge is not
                        // past x = 0.
                        if (histogramHeight > 0 && left + w > 0)
                        {
                            var bufObject = new FilledRectangleRenderer(
                                new Rectangle(new Point(left, Math.Min(histogramY, newBasedLimitBox)), new Size(w, histogramHeight)),
                                valueSeries.Colors[bar]);
                            bufObject.Render(context, GetCoordinates().IsMovingChartUsingMouse);
                        }
                    }
                    else
                        context.DrawLine(new RenderPen(valueSeries.Colors[bar], valueSeries.Width), halfW,
                            histogramY, halfW, newBasedLimitBox);
                }

                // A zero value draws no dot. Each dot is a filled square of side 2 * Width centred
                // on (halfW, y); for example, Width 3 gives a 6x6 square.
                if (valueSeries.VisualType == VisualMode.Dots)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    var dotValue = (double)valueSeries[bar];
                    if (dotValue != 0.0)
                    {
                        var ySetting = GetYFromPrice(dotValue);
                        var dotRect = new Rectangle(halfW - valueSeries.Width, ySetting - valueSeries.Width,
                            valueSeries.Width * 2, valueSeries.Width * 2);
                        FillRegion(context, valueSeries.Colors[bar], dotRect);
                    }
                }

                // Circles use the same centred 2 * Width box as dots, filled as an ellipse, and
                // zero values are skipped.
                if (valueSeries.VisualType == VisualMode.Circles)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    var circleValue = (double)valueSeries[bar];
                    if (circleValue != 0.0)
                    {
                        var ySetting = GetYFromPrice(circleValue);
                        var circleRect = new Rectangle(halfW - valueSeries.Width, ySetting - valueSeries.Width,
                            valueSeries.Width * 2, valueSeries.Width * 2);
                        context.FillEllipse(valueSeries.Colors[bar], circleRect);
                    }
                }

                // The cross is two 1 px lines reaching Width pixels each side of the point. Here
                // Width sets size, not stroke.
                if (valueSeries.VisualType == VisualMode.Cross)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    var crossValue = (double)valueSeries[bar];
                    if (crossValue != 0.0)
                    {
                        var graph = GetYFromPrice(crossValue);

                        context.DrawLine(new RenderPen(valueSeries.Colors[bar], 1),
                            halfW - valueSeries.Width, graph, halfW + valueSeries.Width, graph);

                        context.DrawLine(new RenderPen(valueSeries.Colors[bar], 1),
                            halfW, graph - valueSeries.Width, halfW, graph + valueSeries.Width);
                    }
                }

                // The up flag is drawn only for non-zero values, with Width passed as its size.
                if (valueSeries.VisualType == VisualMode.UpArrow)
                {
                    if (clipping && currentBarsDataVisualizationMode == 1)
                        continue;

                    var upValue = (double)valueSeries[bar];
                    if (upValue != 0.0)
                        ChartRenderExtensions.DrawFlagMarker(context, halfW, true, GetYFromPrice(upValue),
                            valueSeries.Colors[bar], valueSeries.Width);
                }

                if (valueSeries.VisualType == VisualMode.DownArrow)
                {
                    // This is the same skip rule as the other shapes, written as the inverse
                    // condition.
                    if (!clipping || currentBarsDataVisualizationMode != 1)
                    {
                        var downValue = (double)valueSeries[bar];
                        if (downValue != 0.0)
                            ChartRenderExtensions.DrawFlagMarker(context, halfW, false, GetYFromPrice(downValue),
                                valueSeries.Colors[bar], valueSeries.Width);
                    }
                }
            }
    }

    /// <summary>
    /// In Custom layout, panels are chosen by IsCustomDrawn whatever the value of `onTopOfPrice`.
    /// In other layouts the flag picks between the below-price and on-top filters. The selection is
    /// copied to a list under the lock, so panels are drawn after the lock is released. Panels
    /// passing IsVisibleBelowPrice are drawn with the clip set to the chart area, and the previous
    /// clip bounds are restored afterwards. Panels passing IsShownUnderPrice are then drawn without
    /// that clip, so a panel matching both filters is drawn twice. An exception is logged and not
    /// rethrown, and panels not yet drawn are skipped.
    /// </summary>
    private void DrawPanels(RenderContext context, bool onTopOfPrice, DrawingLayouts drawingLayout)
    {
        try
        {
            List<IPanel> instrumentPanels;
            var panels = GetChartModel().Panels;
            lock (panels)
            {
                if (drawingLayout == DrawingLayouts.Custom)
                    instrumentPanels = GetChartModel().Panels
                        .Where(PanelFilters.Instance.IsCustomDrawn)
                        .ToList();
                else if (!onTopOfPrice)
                    instrumentPanels = GetChartModel().Panels
                        .Where(PanelFilters.Instance.IsCustomBelowPrice)
                        .ToList();
                else
                    instrumentPanels = GetChartModel().Panels
                        .Where(PanelFilters.Instance.IsCustomOnTop)
                        .ToList();
            }

            var clippedPanels = instrumentPanels
                .Where(PanelFilters.Instance.IsVisibleBelowPrice)
                .ToList();

            if (clippedPanels.Any())
            {
                var clipBounds = context.ClipBounds;
                context.SetClip(GetCoordinates().ChartArea);
                foreach (var blackPanel in clippedPanels)
                    blackPanel.Draw(context, blackPanel, GetCoordinates(), this.Parameters, drawingLayout);
                context.SetClip(clipBounds);
            }

            foreach (var blackPanel in instrumentPanels.Where(PanelFilters.Instance.IsShownUnderPrice))
                blackPanel.Draw(context, blackPanel, GetCoordinates(), this.Parameters, drawingLayout);
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805375474), e, true);
        }
    }

    /// <summary>
    /// Draws objects of expanded panels whose OnTopOfPrice matches `onTopOfPrice`. Unlike
    /// DrawPanels, drawing happens while the Panels lock is held. Overlay panels are clipped to the
    /// chart area, and ResetClip then removes clipping entirely rather than restoring an earlier
    /// clip. Exceptions are logged and not rethrown.
    /// </summary>
    private void DrawPanelObjects(RenderContext context, bool onTopOfPrice)
    {
        try
        {
            var panels = GetChartModel().Panels;
            lock (panels)
                foreach (var blackPanel in GetChartModel().Panels.Where(PanelFilters.Instance.IsExpandedPanel))
                {
                    if (onTopOfPrice && !blackPanel.OnTopOfPrice ||
                        !onTopOfPrice && blackPanel.OnTopOfPrice)
                        continue;

                    if (blackPanel.OverlayOnPrice)
                        context.SetClip(GetCoordinates().ChartArea);

                    blackPanel.DrawObjects(context, GetCoordinates(), this.Parameters);

                    if (blackPanel.OverlayOnPrice)
                        context.ResetClip();
                }
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805375482), e, true);
        }
    }

    /// <summary>
    /// The button colour is the inverse of the background start colour, so buttons contrast with
    /// any background. A second, nearly transparent pen is also passed to every button.
    /// </summary>
    private void DrawPanelHeaders(RenderContext context)
    {
        var backgroundColor = GetColorSettings().BackgroundBrushSettings.StartColor.To();
        var buttonColor = ChartRenderExtensions.InvertColor(backgroundColor);
        var buttonPen = new RenderPen(buttonColor);
        var faintButtonPen = new RenderPen(buttonColor.SetTransparency((byte)8));
        var panels = GetChartModel().Panels;
        lock (panels)
        {
            foreach (var blackPanel in GetChartModel().Panels.Where(PanelFilters.Instance.IsVisibleOffPrice))
            {
                // The splitter under the last mouse position is highlighted with a faint fill in
                // the separator colour.
                if (blackPanel.Splitter.IsPointInRectangle(Parameters.LastMousePosition))
                    context.FillRectangle(
                        GetColorSettings().IndicatorsSeparator.RenderObject.Color.SetTransparency((byte)6),
                        blackPanel.Splitter);
                // Vertical panels get neither a legend nor buttons; only the splitter highlight
                // applies to them.
                if (blackPanel.IsVerticalPanel)
                    continue;

                if (blackPanel.ShowLegend)
                {
                    var point = blackPanel.ChartPoint;
                    var x = point.X + 5;
                    point = blackPanel.ChartPoint;
                    var y = point.Y;
                    var panelRect = blackPanel.Rectangle;
                    var width = panelRect.Width;
                    // The legend box starts 5 px right of ChartPoint, spans the panel width and is
                    // 100 px tall. Overflowing text is cut with an ellipsis.
                    var legendRect = new Rectangle(x, y, width, 100);
                    if (!string.IsNullOrEmpty(blackPanel.Legend))
                        context.DrawString(blackPanel.Legend, this.Parameters.TxtFont,
                            GetColorSettings().TextHistogramBrush, legendRect,
                            ChartRenderExtensions.LeftTopEllipsisFormat);
                }

                // Buttons appear only while the mouse is over the panel. They are laid out right
                // to left, 4 px apart. For example, with panel X 0 and width 400: close at x 375
                // (20 wide), collapse at 351 (20), visibility at 321 (26) and settings at 292
                // (25). Each rectangle is stored on the panel for hit testing.
                if (blackPanel.Rectangle.IsPointInRectangle(Parameters.LastMousePosition))
                {
                    var buttonSize = 20;
                    var buttonGap = 4;
                    var point = blackPanel.Point;
                    // Buttons sit 5 px below the panel's top point when it is collapsed, and 8 px
                    // below otherwise.
                    var y = blackPanel.Collapsed ? 5 : 8;
                    var panelRect = blackPanel.Rectangle;
                    var x = panelRect.X;
                    panelRect = blackPanel.Rectangle;
                    var width = panelRect.Width;
                    var bounds = new Rectangle(x + width - buttonSize - 5, point.Y + y, buttonSize, buttonSize);
                    blackPanel.CloseRectangle = bounds;
                    DrawCloseButton(context, bounds, buttonPen, faintButtonPen, backgroundColor);
                    var collapseRect = new Rectangle(bounds.X - buttonGap - buttonSize, bounds.Y, buttonSize, buttonSize);
                    blackPanel.CollapseRectangle = collapseRect;
                    DrawCollapseButton(context, collapseRect, buttonPen, faintButtonPen, backgroundColor, blackPanel.Collapsed);
                    var visibilityRect =
                        new Rectangle(collapseRect.X - buttonGap - buttonSize - 6, collapseRect.Y,
                            (buttonSize + 6), buttonSize);
                    DrawVisibilityButton(context, visibilityRect, buttonPen, faintButtonPen, !blackPanel.Visible, backgroundColor);
                    blackPanel.VisibilityRectangle = visibilityRect;
                    var settingsRect = new Rectangle(visibilityRect.X - buttonGap - buttonSize - 5, visibilityRect.Y,
                        (buttonSize + 5), buttonSize);
                    DrawSettingsButton(context, settingsRect, buttonPen, faintButtonPen, backgroundColor);
                    blackPanel.SettingsRectangle = settingsRect;
                }
                else
                    blackPanel.CloseRectangle = blackPanel.VisibilityRectangle = default;
            }
        }
    }
}
