/*
 * Turns live market data into two chart views: an order-book heatmap with trade-speed and
 * best-price lines (full mode), and a strip of trade bubbles or boxes (trades mode). OnNewTrades
 * adds trades to the pace calculator, keeps the last price and running buy/sell market volume,
 * and, outside cumulative mode, passes trades to the calbevan collector. OnTimerTick runs under
 * _syncRoot. In full mode each tick snapshots the depth cache as one heatmap bar and appends one
 * point to every Line series, so the same index refers to the same tick. The render methods read
 * those series, _bar, _barsShift and _lastMousePosition to place shapes and hover tooltips.
 */
namespace OBVENO.Indicators.Technical;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media;

using OBVENO.Indicators;

using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;

using Utils.Common;
using Utils.Common.Logging;

using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;

public partial class TradingDepthOfMarket : Indicator, IHeatmap
{
    /// <summary>
    /// Draws a filled, bordered label box with a triangle pointing back to (x, y). Empty text and
    /// the text "0" draw nothing. The box sits xOffset to the right of x when right is true,
    /// otherwise to the left, and yOffset above y. DrawLine passes yOffset -30, which puts the box
    /// below the point instead.
    /// </summary>
    public void DrawToolTip(RenderContext g, string text, int x, int y, Color color, RenderFont font, Color background, bool right, int yOffset, int xOffset, Color textColor)
    {
        if (string.IsNullOrEmpty(text) || text == "0")
        {
            return;
        }

        var textSize = g.MeasureString(text, font);
        // Pads the box 10 px above the text height; for example, text 14 px tall gives a box 24 px
        // high.
        var h = textSize.Height + 10;

        Rectangle rect;

        if (right)
        {
            // The right-hand box starts exactly at x + xOffset, where the triangle's base lies,
            // and is 20 px wider than the text.
            rect = new Rectangle(x + xOffset, y - h - yOffset, textSize.Width + 20, h);
        }
        else
        {
            // The left-hand box is text width + 10 wide, so its right edge lands at x - xOffset,
            // again on the triangle's base.
            rect = new Rectangle(x - xOffset - textSize.Width - 10, y - h - yOffset, textSize.Width + 10, h);
        }

        // Only the top edge is clamped; a box near the bottom of the area is not moved.
        if (rect.Y < 0)
        {
            rect.Y = 0;
        }

        g.FillRectangle(background, rect);

        var pen = new RenderPen(color, 2);
        g.DrawRectangle(pen, rect);

        // Takes the vertical centre after clamping, so the triangle base follows the box if it was
        // pushed down.
        var hh = rect.Y + rect.Height / 2;

        if (right)
        {
            // The base spans 0.3 * h on each side of the box centre; for h = 24 that is (int)7.2 =
            // 7 px up and down.
            var trianglePoints = new Point[]
            {
                new(x, y),
                new(x + xOffset, hh - (int)(0.3 * h)),
                new(x + xOffset, hh + (int)(0.3 * h)),
            };

            g.FillPolygon(pen.Color, trianglePoints);
        }
        else
        {
            var trianglePoints = new Point[]
            {
                new(x, y),
                new(x - xOffset, hh - (int)(0.3 * h)),
                new(x - xOffset, hh + (int)(0.3 * h)),
            };

            g.FillPolygon(pen.Color, trianglePoints);
        }

        // Text is inset 10 px (5 + 5) inside a right-hand box and 5 px inside the narrower
        // left-hand box.
        var xx = 5;

        if (!right)
        {
            xx = 0;
        }

        g.DrawString(text, font, textColor, rect.X + 5 + xx, rect.Y + rect.Height / 2, _drawToolTipRenderStringFormat);
    }

    #region IHeatmap

    /// <summary>
    /// Hidden from the property grid; it only exposes the selected heatmap type through the
    /// interface.
    /// </summary>
    [Browsable(false)]
    HeatmapTypes IHeatmap.HeatmapType => HeatmapType.Value;

    #endregion

    #region Heatmap

    /// <summary>
    /// Adds one heatmap bar per call, numbered by the ever-growing _bar counter.
    /// </summary>
    private void HeatmapOnTimer()
    {
        _bar++;

        // A positive shift shrinks by one per new bar, so end = _bar + _barsShift in DrawHeatmap
        // stays put while the user is scrolled back.
        if (_barsShift != 0)
        {
            _barsShift--;
        }

        // Copies each cached ask and bid level into a HeatmapLevel with its volume, price and
        // side.
        var asks = _depth.Asks.Cache.Select(m => new HeatmapLevel { Volume = m.Volume, Price = m.Price, IsAsk = m.IsAsk });
        var bids = _depth.Bids.Cache.Select(m => new HeatmapLevel { Volume = m.Volume, Price = m.Price, IsAsk = m.IsAsk });

        // calculate hl
        var hls = asks.Concat(bids).OrderByDescending(hl => hl.Price).ToArray();

        // Bars are added even when nothing is drawn; levels arrive sorted from the highest price
        // down.
        _heatmapControl?.AddBar(_bar, hls);

        // Trimming runs only on every 100th bar once more than _maxHeatmapBarsCount bars exist;
        // for example, with a limit of 1000, bar 1100 removes bars up to 100.
        if (_heatmapControl is not null && _bar % 100 == 0 && _bar > _maxHeatmapBarsCount)
        {
            _heatmapControl.RemoveAllBarsUntil(_bar - _maxHeatmapBarsCount);
        }
    }

    /// <summary>
    /// Widens the price range one step above the chart high and one below the low. It then lowers
    /// the low further by enough rows to reach the bottom of the region. Example: region height
    /// 600, lowY 450 and row height 20 give ceil(150 / 20) = 8 extra steps.
    /// </summary>
    private void DrawHeatmap(RenderContext context, Rectangle region)
    {
        var chartHigh = ChartInfo.PriceChartContainer.High + ChartInfo.PriceChartContainer.Step;
        var chartLow = ChartInfo.PriceChartContainer.Low - ChartInfo.PriceChartContainer.Step;

        var lowY = ChartInfo.PriceChartContainer.GetYByPrice(chartLow, true);
        var count = (int)Math.Ceiling((region.Height - lowY) / ChartInfo.PriceChartContainer.PriceRowHeight);

        chartLow -= count * ChartInfo.PriceChartContainer.Step;

        lowY = ChartInfo.PriceChartContainer.GetYByPrice(chartLow, true);

        // Stored before the null check, so the latest region is kept even while there is no
        // heatmap control.
        _heatmapRectangle = region;

        var highY = ChartInfo.PriceChartContainer.GetYByPrice(chartHigh, true);
        var heatmapRectangle = new Rectangle(_heatmapRectangle.X, highY, _heatmapRectangle.Width, lowY - highY);

        if (_heatmapControl is null)
        {
            return;
        }

        // Vertical blur stays 0 unless smoothing is Auto or Manual.
        var vSmooth = 0;

        if (SmoothingMode == VerticalSmoothingModes.Auto)
        {
            // Auto blur shrinks as rows grow: a row height of 10 gives (int)14.7 = 14, and any row
            // taller than about 12.45 px gives 0.
            vSmooth = Math.Max((int)(-6 * ChartInfo.PriceChartContainer.PriceRowHeight + 74.7M), 0);
        }
        else if (SmoothingMode == VerticalSmoothingModes.Manual)
        {
            vSmooth = VerticalSmoothing.Value;
        }

        // The 0–100 smoothing value is rescaled to 0–20 for the control.
        _heatmapControl.VerticalBlurValue = vSmooth.ConvertRange(0, 100, 0, 20, 2F);

        if (PowScale.Enabled)
        {
            _heatmapControl.UsePowerScale = true;
            // The configured power-scale value is halved to form the power base.
            _heatmapControl.PowBase = PowScale.Value / 2F;
        }
        else
        {
            _heatmapControl.UsePowerScale = false;
        }

        _heatmapControl.High = chartHigh;
        _heatmapControl.Low = chartLow;

        _heatmapControl.HeatmapTypes = HeatmapType.Value;
        // Contrast and upper cut-off are percentages here and become fractions for the control.
        _heatmapControl.Contrast = Contrast.Value / 100F;
        _heatmapControl.UpperCutOff = UpperCutOff.Value / 100F;
        _heatmapControl.AnimationTime = TimeSpan.FromMilliseconds(AnimationSpeed);
        _heatmapControl.Region = _heatmapRectangle;

        if (CustomFilter.Enabled)
        {
            // A custom filter fixes the top of the volume scale; null leaves the maximum to the
            // control.
            _heatmapControl.FixedMaxVolume = (float)CustomFilter.Value;
        }
        else
        {
            _heatmapControl.FixedMaxVolume = null;
        }

        // Split mode is on for exactly the three split heatmap types.
        _heatmapControl.SplitMode = HeatmapType.Value == HeatmapTypes.SplitBuySell || HeatmapType.Value == HeatmapTypes.SplitSmooth ||
                                    HeatmapType.Value == HeatmapTypes.SplitHardBorder;

        // The visible window ends at the current bar plus scroll shift and reaches back as many
        // bars as fit. For example, width 800, bar width 4, _bar 1000 and shift 0 give bars 800 to
        // 1000.
        var end = _bar + _barsShift;
        var start = end - region.Width / _heatmapBarWidth;
        _heatmapControl.StartBar = start;
        _heatmapControl.EndBar = end;

        // Drawing is skipped only when the whole window lies before bar 0.
        if (_heatmapControl.StartBar < 0 && _heatmapControl.EndBar < 0)
        {
            return;
        }

        context.DrawHeatmap(_heatmapControl, heatmapRectangle);

        // Trims old bars on every draw as well as on every 100th timer bar.
        _heatmapControl.RemoveAllBarsUntil(_bar - _maxHeatmapBarsCount);

        // The largest visible volume is cached in _maxHeatmapVolume, which the public
        // CreateColorCalculator uses as its upper bound.
        var max = _heatmapControl.MaxVisibleVolume;

        if (max != null)
        {
            _maxHeatmapVolume = (decimal)_heatmapControl.MaxVisibleVolume;
        }
    }

    /// <summary>
    /// Builds a calculator from the cached minimum and the maximum last seen by DrawHeatmap.
    /// </summary>
    public IHeatmapColorCalculator CreateColorCalculator()
    {
        return CreateColorCalculator(_minHeatmapVolume, _maxHeatmapVolume);
    }

    /// <summary>
    /// Passes the current cut-off, contrast and heatmap type as raw percentages; the calculator
    /// does its own scaling.
    /// </summary>
    private IHeatmapColorCalculator CreateColorCalculator(decimal minimum, decimal maximum)
    {
        decimal min = minimum;
        decimal max = maximum;

        decimal upperCutOff = UpperCutOff.Value;
        decimal contrast = Contrast.Value;

        // A disabled custom colour step is passed as null.
        int? customColorStep =
            CustomColorStep.Enabled
                ? CustomColorStep.Value
                : null;

        return new TradingDepthOfMarketHeatmapColorCalculator(
            min,
            max,
            upperCutOff,
            contrast,
            customColorStep,
            HeatmapType.Value);
    }

    #endregion

    #region CalbeVan

    /// <summary>
    /// Each batch is added to the pace calculator first, then walked trade by trade. Stamping
    /// _lastMarketDataUpdate keeps OnTimerTick working, because ticks stop 60 s after the last
    /// trade.
    /// </summary>
    protected override void OnNewTrades(IEnumerable<MarketDataArg> trades)
    {
        _paceCalculator.AddTrades(trades);

        _lastMarketDataUpdate = DateTime.Now;

        foreach (var trade in trades)
        {
            // After the loop _price holds the price of the last trade in the batch, which the next
            // full-mode tick records.
            _price = trade.Price;

            // Trades with a direction other than Buy or Sell still update the price but add no
            // market volume.
            if (trade.Direction == TradeDirection.Buy)
            {
                _buyMarketsVolume += trade.Volume;
            }
            else if (trade.Direction == TradeDirection.Sell)
            {
                _sellMarketsVolume += trade.Volume;
            }

            // In cumulative mode the trades only add to the pace and market volumes and are not
            // passed to the calbevan collector.
            if (!CumulativeMode)
            {
                // Small trades are dropped only when HideFilteredTrades is set. Otherwise they
                // reach the collector, and trades mode just omits their volume text.
                if (HideFilteredTrades && trade.Volume < CalbeVanFilter.Value)
                {
                    continue;
                }

                _calbeVanCollector.OnNewTrade(trade);
                // Any collected trade asks the next timer tick to redraw.
                _redrawAll = true;
            }
        }
    }

    /// <summary>
    /// Draws the full-mode view clipped to the rectangle, then a hover tooltip for any bubbles
    /// under the mouse.
    /// </summary>
    protected void RenderCalbeVanFullMode(RenderContext context, Rectangle rectangle)
    {
        var saved = context.ClipBounds;
        context.SetClip(rectangle);

        var buyVol = 0M;
        var sellVol = 0M;

        // Heatmap
        DrawHeatmap(context, rectangle);

        try
        {
            // Sets the capacity of every series before drawing.
            CutCalbeVanItems(rectangle.Width);

            // With no recorded pace nothing but the heatmap is drawn; the finally block still
            // restores the clip, and the tooltip is skipped.
            if (_pace.Maximum == decimal.Zero)
            {
                return;
            }

            // Both speed areas share the pace maximum and each can fill half the height: buy speed
            // rises from the bottom edge and sell speed hangs from the top (reverse true).
            if (SpeedIndicatorEnabled)
            {
                DrawLine(
                    _buys,
                    _heatmapSpeedBuyBorder.RenderObject,
                    rectangle,
                    context,
                    _pace.Maximum,
                    _heatmapSpeedBuyColor,
                    true,
                    true,
                    false);

                DrawLine(
                    _sells,
                    _heatmapSpeedSellBorder.RenderObject,
                    rectangle,
                    context,
                    _pace.Maximum,
                    _heatmapSpeedSellColor,
                    true,
                    true,
                    true);
            }

            // Ask
            var askPoints = DrawLine(
                _bestAskLine,
                _bestAskLinePen.RenderObject,
                rectangle,
                context,
                _pace.Maximum,
                _bestAskLinePen.RenderObject.Color,
                false,
                false,
                false).Reverse().ToArray();

            // bid
            var bidPoint = DrawLine(
                _bestBidLine,
                _bestBidLinePen.RenderObject,
                rectangle,
                context,
                _pace.Maximum,
                _bestBidLinePen.RenderObject.Color,
                false,
                false,
                false).Reverse().ToArray();

            //info
            var max = Math.Max(_buyMarkets.Maximum, _sellMarkets.Maximum);

            // A positive custom maximum replaces the larger of the two market maxima as the bubble
            // scale.
            if (CalbeVanCustomMaximumValue.Value > decimal.Zero)
            {
                max = CalbeVanCustomMaximumValue.Value;
            }

            // trades
            if (max != 0)
            {
                var sellValues = _sellMarkets.GetValues();
                var buyValues = _buyMarkets.GetValues();

                var height = CalbeVanSize.Value;

                // Walks ticks from newest to oldest, putting sell bubbles on the best-bid line and
                // buy bubbles on the best-ask line at the same index.
                for (var index = bidPoint.Count() - 1; index >= 0; index--)
                {
                    var value = sellValues[index];

                    if (value > 0)
                    {
                        // Bubble radius scales with volume against max and never drops below 3 px;
                        // for example 40 of a max of 200 with CalbeVanSize 30 gives 6 px.
                        var col = Math.Max(3, (int)(value * height / max));

                        var point = bidPoint[index];
                        var rectSell = new Rectangle(point.X - col, point.Y - col, col * 2, col * 2);
                        context.FillEllipse(_heatmapSellTradesColor, rectSell);

                        // A bubble under the mouse adds its volume to the tooltip total and is
                        // filled a second time.
                        if (IsPointInsideRectangle(_lastMousePosition, rectSell))
                        {
                            sellVol += value;
                            context.FillEllipse(_heatmapSellTradesColor, rectSell);
                        }
                    }

                    var buyValue = buyValues[index];

                    if (buyValue <= 0)
                    {
                        continue;
                    }

                    var col2 = Math.Max(3, (int)(buyValue * height / max));
                    var point2 = askPoints[index];
                    var rectBuy = new Rectangle(point2.X - col2, point2.Y - col2, col2 * 2, col2 * 2);
                    context.FillEllipse(_heatmapBuyTradesColor, rectBuy);

                    if (IsPointInsideRectangle(_lastMousePosition, rectBuy))
                    {
                        buyVol += buyValue;
                        context.FillEllipse(_heatmapBuyTradesColor, rectBuy);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            // Errors while drawing are logged, not thrown, so the clip is still restored.
            this.LogError("RenderCalbeVanFullMode error", exception);
        }
        finally
        {
            context.SetClip(saved);
        }

        // The tooltip is drawn after the clip is restored, so it may reach past the calbevan
        // rectangle.
        if (buyVol + sellVol > 0)
        {
            string msg;

            // Both lines appear only when buy and sell bubbles are both under the mouse.
            if (buyVol > 0 && sellVol > 0)
            {
                msg = $"Buys:  {ChartInfo.TryGetMinimizedVolumeString(buyVol)}" + Environment.NewLine +
                      $"Sells: {ChartInfo.TryGetMinimizedVolumeString(sellVol)}";
            }
            else if (buyVol > 0)
            {
                msg = "Buys:  " + ChartInfo.TryGetMinimizedVolumeString(buyVol);
            }
            else
            {
                msg = "Sells:  " + ChartInfo.TryGetMinimizedVolumeString(sellVol);
            }

            var textSize = context.MeasureString(msg, _labelFont);
            // The box sits up and to the right of the mouse pointer, with 10 px of padding around
            // the text and a translucent black fill.
            var rectangleMsg = new Rectangle(_lastMousePosition.X + 5, _lastMousePosition.Y - textSize.Height - 25, textSize.Width + 20, textSize.Height + 20);

            context.FillRectangle(Color.FromArgb(120, 0, 0, 0), rectangleMsg);
            context.DrawString(msg, _labelFont, Color.Azure, _lastMousePosition.X + 15, _lastMousePosition.Y - textSize.Height - 15);
        }
    }

    /// <summary>
    /// Lays out the latest collected trades left to right, one every CalbeVanInterval px. It then
    /// shifts them all so the last shape's right edge meets the region's right edge, and draws a
    /// connecting line plus bubbles or boxes.
    /// </summary>
    private void RenderCalbeVanTradesMode(RenderContext context, Rectangle region)
    {
        CutCalbeVanItems(region.Width);

        // Regions narrower than 5 px draw nothing, after the series capacities have been set.
        if (region.Width < 5)
        {
            return;
        }

        // Only as many trades as fit are requested; for example, width 600 with interval 30 asks
        // for 20.
        var count = region.Width / CalbeVanInterval;
        var trades = _calbeVanCollector.GetTrades(count).ToList();

        var positionX = 0;
        var lastPositionX = 0;

        var points = new List<Tuple<int, int>>();

        foreach (var item in trades)
        {
            var positionY = ChartInfo.PriceChartContainer.GetYByPrice(item.MiddlePrice, false);

            // Keeps centres 15 px away from the top and bottom of the region height so shapes stay
            // visible.
            if (positionY < 15)
            {
                positionY = 15;
            }

            if (positionY > region.Height - 15)
            {
                positionY = region.Height - 15;
            }

            positionX += CalbeVanInterval;
            var pX = positionX + region.X;
            points.Add(new Tuple<int, int>(pX, positionY));
            // Without volume text the shape is sized as if for 5×5 text.
            var sizeString = new Size(5, 5);
            string volumeText = null;

            if (item.Volume >= CalbeVanFilter.Value)
            {
                volumeText = ChartInfo.TryGetMinimizedVolumeString(item.Volume);

                // A volume that formats as "0" gets no label.
                if (volumeText == "0")
                {
                    volumeText = null;
                }
                else
                {
                    sizeString = context.MeasureString(volumeText, _calbeVanfont.RenderObject);
                }
            }

            // The half-width comes from the larger text dimension plus 7 px. With no text, (5 + 7)
            // / 2 = 6; text 30×14 gives (30 + 7) / 2 = 18.
            var radius = (Math.Max(sizeString.Width, sizeString.Height) + 7) / 2;
            Rectangle rectangle;

            if (item.IsOnePrice)
            {
                var height = radius;

                // In rectangle mode a single-price trade takes half the row height, if the row is
                // taller than its text.
                if (CalbeVanVisualType == CalbeVanVisualTypes.Rectangles)
                {
                    if (ChartInfo.PriceChartContainer.PriceRowHeight > sizeString.Height)
                    {
                        height = (int)ChartInfo.PriceChartContainer.PriceRowHeight / 2;
                    }
                }

                rectangle = new Rectangle(pX - radius, positionY - height, radius * 2, height * 2);
            }
            else
            {
                // A multi-price trade is as tall as the distance from its top price to the row
                // below its lowest price, centred on its middle price.
                var maxYValue = ChartInfo.PriceChartContainer.GetYByPrice(item.MaxPrice, true);
                var height =
                    (ChartInfo.PriceChartContainer.GetYByPrice(item.MinPrice - ChartInfo.PriceChartContainer.Step, true) - maxYValue) /
                    2;
                rectangle = new Rectangle(pX - radius, positionY - height, radius * 2, height * 2);
            }

            item.Rectangle = rectangle;
            item.StrVol = volumeText;

            // Remembers the right edge of the last shape, which sets the final horizontal shift.
            lastPositionX = rectangle.X + rectangle.Width;
        }

        // The offset can be negative; for example, region X 0 and width 600 with a last edge at
        // 640 move everything 40 px left.
        var offsetX = region.X + region.Width - lastPositionX;
        var pointList = new List<Point>();

        foreach (var pair in points)
        {
            pointList.Add(new Point(pair.Item1 + offsetX, pair.Item2));
        }

        // The line is drawn only when there are more than two points.
        if (pointList.Count > 2)
        {
            context.DrawLines(CalbeVanLineFilter.Value.RenderObject, pointList.ToArray());
        }

        var textColor = CalbeVanTextColorFilter.Value.Convert();

        // Each shape is first filled with the chart background so anything beneath, such as the
        // connecting line, does not show through. Then come the buy or sell fill, the centred
        // volume text and the border.
        for (var i = 0; i < trades.Count; i++)
        {
            TradingDepthOfMarket.CalbeVanCollector.TradeInfo item = trades[i];

            item.Rectangle = new Rectangle(item.Rectangle.X + offsetX, item.Rectangle.Y, item.Rectangle.Width, item.Rectangle.Height);

            if (CalbeVanVisualType == CalbeVanVisualTypes.Bubbles)
            {
                context.FillEllipse(ChartInfo.ColorsStore.BaseBackgroundColor, item.Rectangle);
                context.FillEllipse(item.IsBuy ? _calbeVanBuyColor : _calbeVanSellColor, item.Rectangle);

                if (item.StrVol is not null)
                {
                    context.DrawString(item.StrVol, _calbeVanfont.RenderObject, textColor, item.Rectangle, _centerFormat);
                }

                context.DrawEllipse(item.IsBuy ? _calbeVanBuyBorder.RenderObject : _calbeVanSellBorder.RenderObject, item.Rectangle);
            }
            else
            {
                context.FillRectangle(ChartInfo.ColorsStore.BaseBackgroundColor, item.Rectangle);
                context.FillRectangle(item.IsBuy ? _calbeVanBuyColor : _calbeVanSellColor, item.Rectangle);

                if (item.StrVol is not null)
                {
                    context.DrawString(item.StrVol, _calbeVanfont.RenderObject, textColor, item.Rectangle, _centerFormat);
                }

                context.DrawRectangle(item.IsBuy ? _calbeVanBuyBorder.RenderObject : _calbeVanSellBorder.RenderObject, item.Rectangle);
            }
        }
    }

    /// <summary>
    /// Caps every Line series at _maxHeatmapBarsCount + 5 points, keeping the plotted history about
    /// as long as the heatmap bar history.
    /// </summary>
    private void CutCalbeVanItems(int width)
    {
        var markets = _buyMarkets;
        var markets1 = _sellMarkets;
        var pace = _pace;
        var buys = _buys;
        var sells = _sells;
        var price = _currentPrice;

        _bestAskLine.MaxItemsCount = _bestBidLine.MaxItemsCount = price.MaxItemsCount = sells.MaxItemsCount = buys.MaxItemsCount = pace.MaxItemsCount = markets1.MaxItemsCount =
            markets.MaxItemsCount = _maxHeatmapBarsCount + 5;
    }

    /// <summary>
    /// Plots a Line from the right edge leftward, one _heatmapBarWidth per value, newest first. A
    /// positive _barsShift first skips that many empty slots. Y is either the price position on the
    /// chart or value × (half height) / maximum from the bottom, or from the top when reverse is
    /// set. It returns every plotted point; the drawn outline is a reduced step path.
    /// </summary>
    private Point[] DrawLine(Line line, RenderPen pen, Rectangle bounds, RenderContext context, decimal maximum, Color areaColor, bool drawArea, bool useInternalScale, bool reverse)
    {
        var saved = Array.Empty<Point>();

        var values = line.GetValues();
        var maxY = bounds.Y + bounds.Height;
        var height = bounds.Height / 2;
        var savedPoints = new List<Point>();
        var points = new List<Point>();

        var x = bounds.X + bounds.Width;
        var count = 0;
        var p1 = new Point();
        var p2 = new Point();
        var valueYForMouse = 0;
        decimal valueForMouse = 0;

        // Indexes above the last value are the scrolled-back empty slots; they only move x.
        for (var i = values.Count - 1 + _barsShift; i >= 0; i--)
        {
            if (i > values.Count - 1)
            {
                x -= _heatmapBarWidth;

                continue;
            }

            var value = values[i];
            int yValue;

            if (useInternalScale)
            {
                var y = (int)(value * height / maximum);

                if (reverse)
                {
                    yValue = bounds.Y + y;
                }
                else
                {
                    yValue = maxY - y;
                }
            }
            else
            {
                yValue = ChartInfo.PriceChartContainer.GetYByPrice(value, false);
            }

            // Only a point whose x equals the mouse x exactly can be picked for the hover marker.
            if (x == _lastMousePosition.X)
            {
                valueYForMouse = yValue;
                valueForMouse = value;
            }

            points.Add(new Point(x, yValue));

            // While y repeats over the last two kept points, no point is added, so flat runs
            // become one horizontal segment.
            if (x > 1 && count > 1 && p1.Y == yValue && p2.Y == yValue)
            {
                p1.X = x;
            }
            else
            {
                if (count > 0)
                {
                    // When y changes, a point at the old level and the new x is added first, so
                    // the path steps horizontally and then vertically.
                    savedPoints.Add(new Point(x, p1.Y));
                }

                p2 = p1;
                p1 = new Point(x, yValue);
                savedPoints.Add(p1);
                count++;
            }

            x -= _heatmapBarWidth;
        }

        if (savedPoints.Any())
        {
            saved = points.ToArray();

            // The area is closed by dropping from the last point to the bottom edge (or the top
            // edge when reversed) and back along it to the first x.
            if (drawArea)
            {
                if (reverse)
                {
                    savedPoints.Add(new Point(p1.X, p1.Y));
                    savedPoints.Add(new Point(p1.X, bounds.Y));
                    savedPoints.Add(new Point(savedPoints.First().X, bounds.Y));
                }
                else
                {
                    savedPoints.Add(new Point(p1.X, p1.Y));
                    savedPoints.Add(new Point(p1.X, maxY));
                    savedPoints.Add(new Point(savedPoints.First().X, maxY));
                }

                context.FillPolygon(areaColor, savedPoints.ToArray());
            }

            context.DrawLines(pen, savedPoints.ToArray());
        }

        // A y of 0 means no hover value was found, so a point exactly on y = 0 gets no marker.
        if (valueYForMouse != 0)
        {
            var rect = new Rectangle(_lastMousePosition.X - 4, valueYForMouse - 4, 8, 8);
            context.DrawEllipse(pen, rect);

            if (IsPointInsideRectangle(_lastMousePosition, rect))
            {
                // The tooltip opens to the right while the mouse is in the left half of the
                // calbevan rectangle, and to the left otherwise.
                var isRightSide = _lastMousePosition.X < _calbeVanRectangle.X + _calbeVanRectangle.Width / 2;

                DrawToolTip(context, valueForMouse.ToString(), _lastMousePosition.X, _lastMousePosition.Y, Color.FromArgb(255, 0, 122, 204), _editorFont,
                    Color.FromArgb(255, 0, 122, 204), isRightSide, -30, 30, Color.White);
            }
        }

        return saved;
    }

    /// <summary>
    /// Runs on a timer and does nothing once 60 s pass without trades.
    /// </summary>
    private void OnTimerTick(object state)
    {
        if (DateTime.Now > _lastMarketDataUpdate.AddSeconds(60)) // stop update
        {
            return;
        }

        // All tick work runs under _syncRoot.
        lock (_syncRoot)
        {
            // Sampling happens only in full mode, appending exactly one point to each series per
            // tick.
            if (CalbeVanVisualType == CalbeVanVisualTypes.FullMode)
            {
                HeatmapOnTimer();

                _paceCalculator.OnTimer();
                _pace.AddPoint(_paceCalculator.Speed);
                _buys.AddPoint(_paceCalculator.AsksSpeed);
                _sells.AddPoint(_paceCalculator.BidsSpeed);

                _currentPrice.AddPoint(_price);
                // A missing best ask or bid is recorded as 0.
                _bestAskLine.AddPoint(_bestAsk?.Price ?? 0);
                _bestBidLine.AddPoint(_bestBid?.Price ?? 0);
                _buyMarkets.AddPoint(_buyMarketsVolume);
                _sellMarkets.AddPoint(_sellMarketsVolume);

                // Market volumes are reset so each stored point holds one tick's volume.
                _buyMarketsVolume = _sellMarketsVolume = decimal.Zero;

                _redrawAll = true;
            }

            _timerTickCount++;

            // Every third tick the price is re-centred and the counter restarts.
            if (_timerTickCount % 3 == 0)
            {
                TryCenterPrice();

                _timerTickCount = 0;
            }

            // _redrawAll is set by collected trades or by a full-mode tick.
            if (_redrawAll && Container is not null)
            {
                RedrawChart(new RedrawArg(Container.Region) { ForceRedraw = true });
            }
        }
    }

    #endregion

    private partial class TradingDepthOfMarketHeatmapColorCalculator : IHeatmapColorCalculator
    {
        private readonly decimal? _customColorStep;

        private readonly HeatmapTypes _heatmapType;
        private readonly decimal _range;

        private readonly decimal _max;
        private readonly decimal _min;

        private readonly decimal _oneRange;

        /// <summary>
        /// Trims the volume range from both ends by percentages: upperCutOff lowers the top and
        /// contrast raises the bottom. Example: min 0, max 1000, cut-off 10 and contrast 20 give
        /// _max 900, _min 200 and _range 700.
        /// </summary>
        public TradingDepthOfMarketHeatmapColorCalculator(
            decimal minimum,
            decimal maximum,
            decimal upperCutOff,
            decimal contrast,
            int? customColorStep,
            HeatmapTypes heatmapType)
        {
            _heatmapType = heatmapType;

            _customColorStep = customColorStep;

            _range = maximum - minimum;

            _max = maximum - (_range * upperCutOff / 100);
            _min = minimum + (_range * contrast / 100);

            // The range is never below 1, even when the cut-offs cross.
            _range = Math.Max(1, _max - _min);

            if (_customColorStep is { } step)
            {
                // With a custom step, _oneRange is 100 divided by it; for example, a step of 20
                // gives 5. Otherwise it stays 0.
                _oneRange = 100M / step;
            }
        }
    }
}
