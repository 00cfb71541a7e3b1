/*
 * Draws the chart's overlay layer and manages the canvas size. RenderChartOverlay holds the panel
 * list's lock while it draws each visible panel's text labels, then draws the axis labels and
 * borders. It then draws a 12-pixel axis button, the last-price label and line, and a 20-pixel
 * arrow button, and stores both button rectangles and the button mode on the coordinates object.
 * DrawPriceAxisLabels spaces price labels and grid lines by a step derived from row height, and
 * the small label helpers all finish through DrawRightAxisLabel or DrawString. Resize and
 * ResetViewport change the canvas size through SetSize inside layoutLock, and ClearCaches empties
 * the layouts, the layer renderer, the bar times and the mouse state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using SyveFen;
using SyveFen.Chartingg;
using SyveFen.Indicators;
using SyveFen.Indicators.other;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using OBVENO.Indicators.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using Utils.Common.Logging;

#nullable disable

public sealed partial class ChartRenderer
{
    private void RenderChartOverlay(RenderContext context)
    {
        // Text is drawn aliased for the whole overlay, and the last statement of the method
        // switches back to anti-aliasing.
        context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
        // The lock is held until every panel label is drawn, so the panel list is not expected to
        // change during the loop.
        lock (this.GetChartModel().Panels)
        {
            // Only visible Panel instances take part; SeparatePanel and PriceTextLabels panels are
            // filtered out.
            foreach (IPanel panel in (IEnumerable<IPanel>) this.GetChartModel().Panels.Where<IPanel>((Func<IPanel, bool>) (x => x.Visible && x is Panel panel && !(panel is SeparatePanel) && !(panel is PriceTextLabels))))
            {
                // The clip is saved before an overlay panel narrows it to the chart area, so the
                // finally block can put it back.
                Rectangle clipBounds = context.ClipBounds;
                if (panel.OverlayOnPrice)
                    context.SetClip(this.GetCoordinates().ChartArea);
                try
                {
                    foreach (KeyValuePair<string, DrawingText> keyValuePair in panel.Labels)
                    {
                        DrawingText drawingText = keyValuePair.Value;
                        // Labels marked AutoSize are drawn only on Volume charts and are skipped
                        // for every other bar type.
                        if (drawingText.AutoSize && this.Parameters.BarsType != SyveFen.BarsType.Volume)
                            continue;
                        // An AutoSize label takes the cluster font scaled to the row height and
                        // vertical DPI, so it grows and shrinks with the rows; other labels use
                        // their own font.
                        RenderFont font = drawingText.AutoSize ? ChartRenderExtensions.ScaleFont(this.GetClusterSettings().ClustersFont, (int) this.Parameters.RowsHeight, this.Parameters.DpiY) : drawingText.TextFont.ToRender();
                        int textWidth = context.MeasureString(drawingText.Text, font).Width;
                        // The box is 5 pixels wider than the measured text, while textWidth, used
                        // for alignment, has no padding.
                        Size size = new Size(context.MeasureString(drawingText.Text, font).Width + 5, context.MeasureString(drawingText.Text, font).Height);
                        int labelX = this.GetCoordinates().GetXByBarInTheVisibleRegion(drawingText.Bar, true);
                        // An X of -1 means the label's bar is outside the visible region, so
                        // nothing is drawn for it.
                        if (labelX != -1)
                        {
                            // The label price is divided by its tick size before GetYByValue maps
                            // it to a pixel row, and YOffset is then added in pixels.
                            int labelY = this.GetCoordinates().GetYByValue((double) (drawingText.TextPrice / drawingText.TickSize)) + drawingText.YOffset;
                            // For a label above the price, the box moves up by its own height so
                            // its bottom edge sits on the price row.
                            if (drawingText.IsAbovePrice)
                                labelY -= size.Height;
                            switch (drawingText.Align)
                            {
                                // Left alignment puts the text's right edge at the bar's X
                                // position.
                                case DrawingText.TextAlign.Left:
                                    labelX -= textWidth;
                                    break;
                                case DrawingText.TextAlign.Right:
                                    // Right alignment starts the text just past the bar's width.
                                    labelX += (int) this.Parameters.BarsWidth;
                                    break;
                                case DrawingText.TextAlign.Center:
                                    // The text is centred on the bar. For example, labelX = 100,
                                    // BarsWidth = 10 and textWidth = 30 give 100 + 5 - 15 = 90. The
                                    // half width uses integer division, so an odd width drops half
                                    // a pixel.
                                    labelX = Convert.ToInt32((decimal) labelX + this.Parameters.BarsWidth / 2.0M - (decimal) (textWidth / 2));
                                    break;
                            }
                            // XOffset is added after alignment, so it shifts the box from wherever
                            // the alignment put it.
                            int boxX = labelX + drawingText.XOffset;
                            // On an overlay panel, a label whose top lies below the chart area's
                            // height is skipped instead of being drawn clipped.
                            if (panel.OverlayOnPrice && labelY > this.GetCoordinates().ChartArea.Height)
                                continue;
                            Rectangle rect = new Rectangle(boxX, labelY, size.Width, size.Height);
                            // Fill, outline and text all use the same rectangle, so the outline
                            // frames the padded box.
                            this.FillRegion(context, drawingText.FillColor, rect);
                            context.DrawRectangle(new RenderPen(drawingText.Outlinecolor), rect);
                            context.DrawString(drawingText.Text, font, drawingText.Textcolor, rect);
                        }
                    }
                    // Continuing from inside the try still runs the finally block, so the clip is
                    // restored for every panel.
                    continue;
                }
                catch (Exception ex)
                {
                    // An exception ends the labels of this panel only; it is logged and the next
                    // panel is drawn.
                    LoggerHelper.LogError((object) this, EmbeddedStringLoader.Lookup(1805375208), ex, true);
                    continue;
                }
                finally
                {
                    if (panel.OverlayOnPrice)
                        context.SetClip(clipBounds);
                }
            }
        }
        // Axis labels are drawn after the panel labels, so they paint on top of any label that
        // reaches the axis.
        this.layerRenderer.DrawAxisLabels(context, this.Parameters, this.GetColorSettings(), this.GetCoordinates());
        if (this.GetColorSettings().DrawAxisBorders)
        {
            // With borders enabled, one line runs down the right edge of the chart and a second
            // runs along its bottom from that corner to X = 0.
            Point rightTop = this.GetCoordinates().RightTop;
            Point rightBottom = this.GetCoordinates().RightBottom;
            context.DrawLine(this.GetColorSettings().IndicatorsSeparator.RenderObject, rightTop.X, rightTop.Y, rightBottom.X, rightBottom.Y);
            context.DrawLine(this.GetColorSettings().IndicatorsSeparator.RenderObject, rightBottom.X, rightBottom.Y, 0, this.GetCoordinates().RightBottom.Y);
        }
        // The axis button has four modes. ResetCustomRowHeight applies when a custom row height is enabled.
        // EnableAutoScale applies when autoscale is disabled. ResetChartOffset applies when
        // ChartOffset differs from 30. None applies otherwise, and then no button is drawn.
        if (!this.GetClusterSettings().CustomRowHeight.Enabled)
        {
            if (this.Parameters.IsAutoScaleDisabled)
            {
                this.GetCoordinates().FButtonMode = ChartCoordinates.FButtonModes.EnableAutoScale;
                ChartCoordinates chartData = this.GetCoordinates();
                Rectangle chartArea = this.GetCoordinates().ChartArea;
                // The button sits 2 pixels from the top, near the right end of the axis: a chart
                // width of 800 and an axis width of 60 give X = 800 + 60 - 15 = 845.
                Rectangle rectangle = new Rectangle(new Point(chartArea.Width + this.Parameters.RealAxisWidth - 15, 2), new Size(12, 12));
                chartData.FButton = rectangle;
                context.DrawRectangle(this.GetColorSettings().AxisTextPen, this.GetCoordinates().FButton);
                RenderFont font = new RenderFont(this.Parameters.TxtFont.FontFamily, 9f, FontStyle.Regular, GraphicsUnit.Pixel, (byte) 204 /*0xCC*/);
                context.DrawString(EmbeddedStringLoader.Lookup(1805329917), font, this.GetColorSettings().AxisTextBrush, this.GetCoordinates().FButton, this.Parameters.ClusterSettings.StringCenterFormat);
            }
            else if (this.GetColorSettings().ChartOffset != 30)
            {
                this.GetCoordinates().FButtonMode = ChartCoordinates.FButtonModes.ResetChartOffset;
                ChartCoordinates chartData = this.GetCoordinates();
                Rectangle chartArea = this.GetCoordinates().ChartArea;
                Rectangle rectangle = new Rectangle(new Point(chartArea.Width + this.Parameters.RealAxisWidth - 15, 2), new Size(12, 12));
                chartData.FButton = rectangle;
                context.DrawRectangle(this.GetColorSettings().AxisTextPen, this.GetCoordinates().FButton);
                RenderFont font = new RenderFont(this.Parameters.TxtFont.FontFamily, 9f, FontStyle.Regular, GraphicsUnit.Pixel, (byte) 204 /*0xCC*/);
                context.DrawString(EmbeddedStringLoader.Lookup(1805375175), font, this.GetColorSettings().AxisTextBrush, this.GetCoordinates().FButton, this.Parameters.ClusterSettings.StringCenterFormat);
            }
            else
                this.GetCoordinates().FButtonMode = ChartCoordinates.FButtonModes.None;
        }
        else
        {
            this.GetCoordinates().FButtonMode = ChartCoordinates.FButtonModes.ResetCustomRowHeight;
            ChartCoordinates chartData = this.GetCoordinates();
            Rectangle chartArea = this.GetCoordinates().ChartArea;
            Rectangle rectangle = new Rectangle(new Point(chartArea.Width + this.Parameters.RealAxisWidth - 15, 2), new Size(12, 12));
            chartData.FButton = rectangle;
            context.DrawRectangle(this.GetColorSettings().AxisTextPen, this.GetCoordinates().FButton);
            RenderFont font = new RenderFont(this.Parameters.TxtFont.FontFamily, 9f, FontStyle.Regular, GraphicsUnit.Pixel, (byte) 204 /*0xCC*/);
            context.DrawString(EmbeddedStringLoader.Lookup(1805375183), font, this.GetColorSettings().AxisTextBrush, this.GetCoordinates().FButton, this.Parameters.ClusterSettings.StringCenterFormat);
        }
        // The buy pen is the default; with no last candle, candleChange stays 0, so the
        // zero-change cases below apply.
        RenderPen pen = this.GetColorSettings().BuyCandlePricePen;
        OBVENO.Types.Candle lastCandle = this.GetChartModel().Candles.LastCandle;
        int candleChange = 0;
        if (lastCandle != null)
            candleChange = lastCandle.Close - lastCandle.Open;
        // When a current-price colour is enabled it overrides every per-type pen choice.
        if (this.GetColorSettings().CurrentPriceColor.Enabled)
            pen = this.GetColorSettings().SolidCurrentPricePen;
        else
            switch (this.Parameters.BarsType)
            {
                case SyveFen.BarsType.Clusters:
                case SyveFen.BarsType.Volume:
                case SyveFen.BarsType.Delta:
                case SyveFen.BarsType.ClusterDelta:
                    // The cluster bar types use the sell pen only when the last candle closed
                    // below its open; a zero or positive change keeps the buy pen.
                    if (candleChange < 0)
                    {
                        pen = this.GetColorSettings().SellCandlePricePen;
                        break;
                    }
                    break;
                case SyveFen.BarsType.Line:
                    pen = this.GetColorSettings().LineChartPricePen;
                    break;
                // OHLC charts pick from three pens: buy when Close is above Open, sell when below,
                // doji when equal.
                case SyveFen.BarsType.OHLC:
                    if (candleChange > 0)
                    {
                        pen = this.GetColorSettings().BuyBarPricePen;
                        break;
                    }
                    if (candleChange < 0)
                    {
                        pen = this.GetColorSettings().SellBarPricePen;
                        break;
                    }
                    pen = this.GetColorSettings().DojiBarPricePen;
                    break;
                case SyveFen.BarsType.Mountain:
                    pen = this.GetColorSettings().MountainChartPricePen;
                    break;
                default:
                    // A bar type outside the listed cases throws here, so the price label, price
                    // line, arrow button and the anti-alias restore below are not reached.
                    throw new ArgumentOutOfRangeException();
            }
        if (!this.GetColorSettings().HidePriceAxis)
        {
            // A non-empty lastPriceText is shown as it is; only an empty one is replaced by the
            // formatted LastPrice.
            string lastPriceText = this.GetChartModel().lastPriceText;
            if (this.GetChartModel().lastPriceText == string.Empty)
                lastPriceText = this.GetChartModel().FormatPrice((double) this.GetChartModel().LastPrice);
            this.DrawPriceLabel(this.labelSize, pen.Color, context, this.GetChartModel().LastPrice, lastPriceText);
        }
        // The price line is drawn when it is set to extend across the chart, or when the last
        // visible bar is the last candle.
        if (this.GetColorSettings().ExtendPriceLine || this.Parameters.CachedLastVisibleBarNumber == this.Parameters.TotalCandles)
        {
            int lineStartX;
            if (!this.GetColorSettings().ExtendPriceLine)
            {
                Point rightTop = this.GetCoordinates().RightTop;
                // The bar-width terms cancel, leaving rightTop.X - 2 * spacing - offset:
                // rightTop.X = 800, BarsWidth = 10, spacing = 2 and offset = 30 give 800 - 24 - 30
                // + 20 = 766.
                lineStartX = (int) ((decimal) rightTop.X - 2M * (this.Parameters.BarsWidth + this.Parameters.SpacingBetweenBars) - (decimal) this.Parameters.CachedOffsetX + 2M * this.Parameters.BarsWidth);
            }
            else
                lineStartX = 0;
            int yByPrice = this.GetCoordinates().GetYByPrice(this.GetChartModel().LastPrice);
            context.DrawLine(pen, lineStartX, yByPrice, this.GetCoordinates().RightBottom.X, yByPrice);
        }
        // The arrow button appears when the view is not at the last candle or the X offset differs
        // from its default value.
        if (this.Parameters.CachedLastVisibleBarNumber != this.Parameters.TotalCandles || this.Parameters.CachedOffsetX != this.GetCoordinates().DeafaultOffset)
        {
            // The button colour is the inverse of the background's start colour, so it contrasts
            // with the background.
            RenderPen renderPen = new RenderPen(ChartRenderExtensions.InvertColor(this.GetColorSettings().BackgroundBrushSettings.StartColor.To()), 1f);
            Color color = renderPen.Color;
            ChartCoordinates chartData = this.GetCoordinates();
            Rectangle chartArea = this.GetCoordinates().ChartArea;
            // The 20-by-20 button is placed 45 pixels left of the chart area's right edge and 2
            // pixels from the top.
            Rectangle rectangle = new Rectangle(chartArea.Width - 45, 2, 20, 20);
            chartData.ScrollToTheStartButton = rectangle;
            context.DrawRectangle(renderPen, this.GetCoordinates().ScrollToTheStartButton);
            Point[] points = new Point[3];
            Rectangle scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int buttonX = scrollToTheStartButton.X;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int thirdOfWidth = scrollToTheStartButton.Width / 3;
            // The triangle's base sits at one third of the button width, less one pixel: a button
            // at X = 755 gives 755 + 6 - 1 = 760.
            int baseX = buttonX + thirdOfWidth - 1;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int buttonY = scrollToTheStartButton.Y;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int fifthOfHeight = scrollToTheStartButton.Height / 5;
            int baseTopY = buttonY + fifthOfHeight;
            Point baseTop = new Point(baseX, baseTopY);
            points[0] = baseTop;
            int bottomX = points[0].X;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int buttonTopY = scrollToTheStartButton.Y;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int buttonHeight = scrollToTheStartButton.Height;
            int buttonBottomY = buttonTopY + buttonHeight;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int bottomInset = scrollToTheStartButton.Height / 5;
            // The base runs from one fifth of the height below the top to one fifth above the
            // bottom: at Y = 2 with height 20 that is 6 to 18, so baseHeight is 12.
            int baseBottomY = buttonBottomY - bottomInset;
            Point baseBottom = new Point(bottomX, baseBottomY);
            points[1] = baseBottom;
            int baseHeight = points[1].Y - points[0].Y;
            int tipY = points[0].Y + baseHeight / 2;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int buttonLeftX = scrollToTheStartButton.X;
            scrollToTheStartButton = this.GetCoordinates().ScrollToTheStartButton;
            int twoThirdsOfWidth = 2 * scrollToTheStartButton.Width / 3;
            // The tip lies at two thirds of the width and halfway down the base: 755 + 13 = 768
            // and 6 + 6 = 12, so the triangle points right.
            int tipX = buttonLeftX + twoThirdsOfWidth;
            Point tip = new Point(tipX, tipY);
            points[2] = tip;
            context.FillPolygon(color, points);
            // A 2-pixel-wide bar as tall as the base is filled at the tip's X, closing the arrow
            // with a vertical stroke.
            this.FillRegion(context, color, new Rectangle(new Point(points[2].X, points[0].Y), new Size(2, baseHeight)));
        }
        context.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);
    }

    private void DrawPriceAxisLabels(RenderContext context)
    {
        // rowsPer50Px counts the price rows in 50 pixels; Convert.ToInt32 rounds halves to even,
        // so RowsHeight 4 gives 12 and RowsHeight 20 gives 2.
        int rowsPer50Px = Convert.ToInt32(50.0 / (double) this.Parameters.RowsHeight);
        int gridStep;
        // A positive custom step overrides the derived one.
        if (this.GetColorSettings().CustomGridStep > 0)
            gridStep = this.GetColorSettings().CustomGridStep;
        else if (rowsPer50Px == 0)
            gridStep = 1;
        else if (rowsPer50Px < 5)
        {
            gridStep = 5;
        }
        else
        {
            // From 10 rows up the step is rounded to tens: 12 rows give Convert.ToInt32(1.2) * 10
            // = 10, and 25 rows give Convert.ToInt32(2.5) * 10 = 20, since 2.5 rounds to even.
            gridStep = rowsPer50Px < 10 ? 10 : Convert.ToInt32((double) rowsPer50Px / 10.0) * 10;
        }
        // The loop steps by 1 until it meets the first multiple of the grid step, then jumps by
        // the whole step. This keeps labels aligned to multiples of gridStep.
        int priceStep = 1;
        // The range is inclusive, so a label can fall on LowerPrice + PriceLevelsCount itself.
        for (int priceAtPosition = this.Parameters.LowerPrice; priceAtPosition <= this.Parameters.LowerPrice + this.Parameters.PriceLevelsCount; priceAtPosition += priceStep)
        {
            if (priceAtPosition % gridStep == 0)
            {
                priceStep = gridStep;
                string priceText = this.GetChartModel().FormatPrice((double) priceAtPosition);
                int textY = this.GetCoordinates().GetYByPrice(priceAtPosition);
                // The tick mark and grid line use this Y, which passes the Volume flag, while the
                // text uses the plain price Y, so on Volume charts they can differ.
                int numJumpValue = this.GetCoordinates().GetYByPrice(priceAtPosition, this.Parameters.BarsType == SyveFen.BarsType.Volume);
                Point rightBottom = this.GetCoordinates().RightBottom;
                // The label cell starts 8 pixels right of the axis edge and is centred vertically
                // on the price row.
                Point point = new Point(rightBottom.X + 8, textY - this.Parameters.PriceCellOnAxisSize.Height / 2);
                Rectangle layout = new Rectangle(point, this.Parameters.PriceCellOnAxisSize);
                context.DrawString(priceText, this.Parameters.Settings.Axisfont, this.GetColorSettings().AxisTextBrush, layout, this.Parameters.ClusterSettings.StringAxisFormat);
                // The 7-pixel tick mark fills the gap between the axis edge and the label and is
                // not drawn on Volume charts.
                if (this.GetColorSettings().DrawAxisBorders && this.Parameters.BarsType != SyveFen.BarsType.Volume)
                {
                    RenderContext renderContext = context;
                    RenderPen renderPen = this.GetColorSettings().AxisTextPen;
                    rightBottom = this.GetCoordinates().RightBottom;
                    int x1 = rightBottom.X;
                    int y1 = numJumpValue;
                    rightBottom = this.GetCoordinates().RightBottom;
                    int x2 = rightBottom.X + 7;
                    int y2 = numJumpValue;
                    renderContext.DrawLine(renderPen, x1, y1, x2, y2);
                }
                // The horizontal grid line spans from the chart area's left X to the axis edge.
                if (this.GetColorSettings().ShowVHorizontalGrid)
                {
                    RenderContext renderContext = context;
                    RenderPen pen = this.GetColorSettings().GridPen.RenderObject;
                    int x3 = this.GetCoordinates().ChartArea.X;
                    int y3 = numJumpValue;
                    rightBottom = this.GetCoordinates().RightBottom;
                    int x4 = rightBottom.X;
                    int y4 = numJumpValue;
                    renderContext.DrawLine(pen, x3, y3, x4, y4);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when a label was drawn and false when the value's Y falls outside the panel, so
    /// callers can tell whether anything was drawn.
    /// </summary>
    private bool DrawVolumeLabel(
      IPanel panel,
      Decimal value,
      Color drawColor,
      RenderContext context,
      string valueFormat,
      IDataSeries series)
    {
        if (panel.OverlayOnPrice)
        {
            // An overlay panel maps the value through the chart coordinates and must also fit
            // above the chart area's bottom, as well as inside the panel's own bounds.
            int yByValue = ChartCoordinateExtensions.GetYForValue(this.GetCoordinates(), (double) value, panel);
            if (yByValue > this.GetCoordinates().ChartArea.Height || yByValue < panel.ChartPoint.Y || yByValue > ((IContainer) panel).Region.Bottom)
                return false;
            // The value is divided by the step before formatting, so it is shown as a price rather
            // than a raw volume.
            value /= (Decimal) this.Parameters.Step;
            this.DrawRightAxisLabel(this.GetChartModel().FormatPrice((double) value), yByValue, drawColor, context);
        }
        else
        {
            int yByValue = panel.GetYByValue((double) value);
            if (yByValue < panel.ChartPoint.Y || yByValue > ((IContainer) panel).Region.Bottom)
                return false;
            // Panels that are not overlays show either the minimized volume string or valueFormat
            // applied to the value, depending on the series setting.
            string volumeText = series.UseMinimizedModeIfEnabled ? this.GetCoordinates().TryGetMinimizedVolumeString(value) : string.Format(valueFormat, (object) value);
            this.DrawRightAxisLabel(volumeText, yByValue, drawColor, context);
        }
        return true;
    }

    private void DrawRightAxisLabel(string text, int yCoord, Color drawColor, RenderContext context)
    {
        // Every right-axis label is anchored at the axis edge, the X of RightBottom.
        int right = this.GetCoordinates().RightBottom.X;
        context.RenderRightAxisLabel(right, yCoord, text, drawColor, this.Parameters.Settings.AxisCurrentForeBrush, this.Parameters.Settings.Axisfont);
    }

    private void DrawPriceLabel(
      Size size,
      Color color,
      RenderContext context,
      int price,
      string lastPriceValue)
    {
        // The label rectangle is centred on the price's Y, sits at the axis edge and has the given
        // size.
        int top = this.GetCoordinates().GetYByPrice(price) - size.Height / 2;
        Point rightBottom = this.GetCoordinates().RightBottom;
        Rectangle labelRect = new Rectangle(new Point(rightBottom.X, top), size);
        // Labels that begin below the chart area or end above its top are not drawn.
        if (labelRect.Y > this.GetCoordinates().ChartArea.Height) return;
        if (labelRect.Y + labelRect.Height < 0)
            return;
        // Y + Height / 2 uses integer division, so the centre lands back on the price's Y for any
        // height: a height of 15 gives top = Y - 7 and a centre of Y.
        int centerY = Convert.ToInt32(Math.Round(Convert.ToDouble(labelRect.Y + labelRect.Size.Height / 2), 0));
        this.DrawRightAxisLabel(lastPriceValue, centerY, color, context);
    }

    private void DrawTimeLabel(DateTime time, RenderContext context, int xCoord)
    {
        // The time is formatted with the current culture's default pattern, so the label width
        // depends on the locale.
        string timeText = time.ToString((IFormatProvider) CultureInfo.CurrentCulture);
        RenderFont font = this.Parameters.Settings.Axisfont;
        Size size = context.MeasureString(timeText, font);
        // The box is the text width rounded down to even, plus 3 pixels, and is centred on xCoord.
        int x = Convert.ToInt32(size.Width / 2);
        // The box starts 6 pixels below the chart's bottom edge and is 8 pixels shorter than the
        // bottom axis.
        Rectangle rectangle = new Rectangle(new Point(xCoord - x, this.GetCoordinates().RightBottom.Y + 6), new Size(2 * x + 3, this.Parameters.BottomAxisHeight - 8));
        // The background uses the current-price brush, so a time label looks like the last-price
        // label on the other axis.
        context.FillRectangle(this.GetColorSettings().CurrentPriceBgBrush, rectangle);
        RenderFont axisfont = this.Parameters.Settings.Axisfont;
        Color axisCurrentForeBrush = this.Parameters.Settings.AxisCurrentForeBrush;
        ClusterSettings clusterSettings = this.Parameters.ClusterSettings;
        Rectangle layout = rectangle;
        RenderStringFormat stringFormat = clusterSettings.StringFormat;
        context.DrawString(timeText, axisfont, axisCurrentForeBrush, layout, stringFormat);
    }

    public void Resize(int width, int height)
    {
        lock (this.layoutLock)
        {
            // A zero width or height is ignored, keeping the previous size, and the size is
            // checked under the lock.
            if (width == 0 || height == 0)
                return;
            // The canvas and the coordinates take the same size inside one lock, so they change
            // together.
            this.SetSize(width, height);
            this.GetCoordinates().Width = width;
            this.GetCoordinates().Height = height;
        }
    }

    public void ClearCaches()
    {
        // Each layout is cleared under its own lock, and the other caches and the mouse state are
        // reset without locking.
        lock (this.mainLayout)
            this.mainLayout.Clear();
        lock (this.historyLayout)
            this.historyLayout.Clear();
        this.layerRenderer.Clear();
        this.barTimes.Clear();
        this.GetMouseState().Reset();
    }

    private void ApplySmoothing(RenderContext context)
    {
        // The colour settings choose between high-quality and high-speed smoothing for each
        // context passed in.
        context.SetSmoothingMode(this.GetColorSettings().UseSmoothing ? RenderSmoothingModes.HighQuality : RenderSmoothingModes.HighSpeed);
    }

    /// <summary>
    /// The canvas takes the coordinates' current size; with fullRedraw the main layer is rebuilt
    /// at that size.
    /// </summary>
    public void ResetViewport(bool fullRedraw)
    {
        // The size is read from the coordinates inside layoutLock, the same lock Resize uses when
        // it writes it.
        lock (this.layoutLock)
            this.SetSize(this.GetCoordinates().Width, this.GetCoordinates().Height);
        if (fullRedraw)
            this.SetFullRedrawPending(true);
    }

    /// <summary>
    /// Both Resize and ResetViewport call this inside layoutLock, so the width and height fields
    /// change as a pair.
    /// </summary>
    private void SetSize(int width, int height)
    {
        this.canvasWidth = width;
        this.canvasHeight = height;
    }
}
