/*
 * Draws the chart's overlay layers: the state/OHLC info box with strategy states, a temporary
 * fullscreen exit hint, session separator lines, indicator hover markers with callouts, drawing
 * objects and the base chart background with its price axis. RenderChart paints the background and
 * axis, and stops after the info box until history candles have arrived. CollectSessionStarts
 * fills the shared barTimes map, which RenderChart later reads to draw session lines.
 * BuildTooltipText resets the host's MouseOverValues, and DrawIndicatorMarker sets them again for
 * the marker under the mouse. The two FillRegion overloads share lastFillBounds and backColor to
 * skip repeated fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using System.Runtime.Versioning;
using SyveFen;
using SyveFen.Chartingg;
using Utils.Common.Logging;
using Utils.Common.Extensions;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Enums;
using BRARIVIA.Platform.BRARIVIAWindow;
using BRARIVIA.Platform.Settings.Items;
using BRARIVIA.Platform.Tools;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using OBVENO.Indicators.Technical;
using OBVENO.Strategies.Chart;
using OBVENO.Types;
using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;
using ExecutionType = OBVENO.DataFeedsCore.ExecutionType;
using Font = BRARIVIA.Rendering.Tools.RenderFont;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using BRARIVIA.Rendering.Context;
using Pen = BRARIVIA.Rendering.Tools.RenderPen;
using Strings = BRARIVIA.Localization.Strings;
using SyveFen.Indicators.other;
using Utils.Common;

/// <summary>
/// Provides drawing chart methods
/// </summary>
public sealed partial class ChartRenderer
{
    #region Private methods

    /// <summary>
    /// Builds one text block from either Parameters.State or the OHLC/volume of the hovered candle,
    /// then appends a line for every strategy on the engine's non-fake panels. It draws that block
    /// top-left on the background colour, and shows the Esc hint for five seconds after a
    /// fullscreen toggle. Any exception is logged instead of breaking the paint.
    /// </summary>
    private void DrawInfoPanel(RenderContext context)
    {
        try
        {
            var stateColor = GetColorSettings().StateBrush;

            context.SetTextRenderingHint(RenderTextRenderingHint.ClearTypeGridFit);

            // A fully transparent state brush turns off the whole panel, including the fullscreen
            // hint below.
            if (stateColor.A == 0)
                return;

            var state = string.Empty;

            // An explicit state text takes precedence; the hovered-candle summary is only built
            // when no state is set.
            if (Parameters.State != string.Empty)
                state = Parameters.State;
            else
            {
                if (!GetCoordinates().IsMouseLeave && Parameters.CurrentBarBelowMouse <= Parameters.TotalCandles &&
                    Parameters.CurrentBarBelowMouse >= 0)
                {
                    var candle = GetChartModel().Candles[Parameters.CurrentBarBelowMouse];
                    // Candle time is shifted by the model's TimeZone hours before formatting, so
                    // the header shows chart-local time.
                    state =
                    $"{candle.BeginTime.AddHours((double)GetChartModel().TimeZone):d MMMM yyyy ddd HH:mm:ss}:\nO: {GetChartModel().FormatPrice((double)candle.Open)}\nH: {GetChartModel().FormatPrice((double)candle.High)}\nL: {GetChartModel().FormatPrice((double)candle.Low)}\nC: {GetChartModel().FormatPrice((double)candle.Close)}\n{GetCoordinates().TryGetMinimizedVolumeString(candle.Volume)}";
                }
            }

            // Panels are enumerated under their own lock so the collection cannot change while
            // strategy lines are appended.
            lock (GetHost().Engine.Panels)
            {
                foreach (var panel in GetHost().Engine.Panels.Where(x => x as FakePanel == null))
                {
                    foreach (var strategy in panel.Strategies)
                        state += $"{(string.IsNullOrEmpty(state) ? string.Empty : Environment.NewLine)}{strategy} {Strings.Is} {strategy.State}";
                }
            }

            if (!string.IsNullOrWhiteSpace(state))
            {
                var sizeState = context.MeasureString(state, Parameters.TxtFont);
                // The box starts 5 px from the left edge and is 5 px wider than the measured text.
                var stateRect = new Rectangle(5, 0, sizeState.Width + 5, sizeState.Height);
                // The box uses the background's end colour when the gradient end is enabled,
                // otherwise its start colour.
                var color = GetColorSettings().BackgroundBrushSettings.UseEndColor
                     ? GetColorSettings().BackgroundBrushSettings.EndColor.To()
                     : GetColorSettings().BackgroundBrushSettings.StartColor.To();


                context.FillRectangle(color, stateRect);
                context.DrawString(state, Parameters.TxtFont, GetColorSettings().StateBrush, stateRect);
            }

            if (GetHost().GetChartHost().FullscreenMode)
            {
                var diff = DateTime.Now - GetHost().GetChartHost().LastFullScreenModeChangedTime;

                if (diff.TotalSeconds < 5)
                {
                    // The hint is half the canvas wide, capped at 750 px, and centred 30 px from
                    // the top. For example, a width of 1200 gives 600 px at x=300, and a width of
                    // 2000 gives 750 px at x=625.
                    var messageWidth = Math.Min(Convert.ToInt32(canvasWidth * 0.5), 750);
                    var destinationRect = new Rectangle((canvasWidth - messageWidth) / 2, 30, messageWidth, 50);
                    context.DrawFillRectangle(new RenderPen(Color.AliceBlue),
                        Color.FromArgb(180, 0, 0, 0), destinationRect);
                    context.DrawString(Strings.PressEscToExit, fullscreenFont, Color.FromArgb(213, 218, 221), destinationRect, fullscreenFormat);
                }
            }
        }
        catch (Exception exception)
        {
            LoggerHelper.LogError(this, "SyveFen.ChartPaint.DrawPanel()", exception, true);
        }
    }

    /// <summary>
    /// Draws a vertical line at x from the top down to the chart's bottom-right Y. When drawText is
    /// set and index is a valid candle, it also draws that candle's local begin time as a time
    /// label.
    /// </summary>
    private void DrawSessionLine(int x, RenderPen pen, int index, RenderContext context, bool drawText)
    {
        context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
        var bottom = GetCoordinates().RightBottom;

        // Lines at or right of the RightBottom X, such as those over the price axis, are not
        // drawn.
        if (x < bottom.X)
            context.DrawLine(pen, x, 0, x, bottom.Y);

        // The candle lock keeps the Count check and the indexed read consistent with concurrent
        // candle updates.
        lock (GetChartModel().Candles.SyncRoot)
        {
            if (drawText && index >= 0 && index <= Parameters.TotalCandles && index < GetChartModel().Candles.Count)
                DrawTimeLabel(GetChartModel().Candles[index].BeginTime.AddHours((double)GetChartModel().TimeZone), context, x);
        }
        context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
    }

    private string FormatValueAtY(int x)
    {
        // Looks up the panel at (x, 0) and formats the value GetValueByY returns for x with that
        // panel's StringFormat. It yields Strings.Undefined when no panel is found.
        var panel = GetChartModel().FindPanel(x, 0, Parameters.BarsType);

        return panel == null ? Strings.Undefined : string.Format(panel.StringFormat, panel.GetValueByY(x));
    }

    /// <summary>
    /// Draws an 8×8 circle centred on (x, y). When the last mouse position falls in the hit box, it
    /// records the owning series and panel in MouseOverValues and draws a callout with value.
    /// Transparent pens draw nothing.
    /// </summary>
    private void DrawIndicatorMarker(RenderPen pen, int x, int y, RenderContext context, string value, IPanel? owner, IDataSeries dataSeries)
    {
        if (pen.Color.A == 0)
            return;
        
        // The caller's pen is modified in place to width 2.
        pen.Width = 2;
        context.DrawEllipse(pen, new Rectangle(x - 4, y - 4, 8, 8));

        // The hit box spans x-4 to x+8 inclusive horizontally and y-4 up to but excluding y+8
        // vertically, so it reaches further right and down than the circle.
        if (Parameters.LastMousePosition.X >= x - 4)
        {
            if (Parameters.LastMousePosition.X <= x + 8)
            {
                if (Parameters.LastMousePosition.Y >= y - 4)
                {
                    if (Parameters.LastMousePosition.Y < y + 8)
                    {
                        GetHost().MouseOverValues.SetDataSeries(PanelExtensions.GetOwnerOfDataseries(owner, dataSeries));
                        GetHost().MouseOverValues.SetPanel(owner);
                        ChartRenderExtensions.DrawCallout(context, value, x, y, pen.Color, Parameters.Settings.Axisfont,
                            Parameters.Settings.BackgroundBrushSettings.StartColor.To(), true, 12, 20, pen.Color);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws hover markers for every value and candle series at the bar under the mouse. It returns
    /// the text collected from price-selection series whose price range contains the price under
    /// the mouse, each entry preceded by a newline. It returns empty when the mouse has left the
    /// chart or no bar is hovered.
    /// </summary>
    private string BuildTooltipText(RenderContext context)
    {
        if (GetCoordinates().IsMouseLeave)
            return string.Empty;

        var tooltip = string.Empty;

        // Hover targets are cleared first, so after this pass they only hold whatever
        // DrawIndicatorMarker set for a marker actually under the mouse; if several match, the
        // last one drawn wins.
        GetHost().MouseOverValues.SetPanel(null);
        GetHost().MouseOverValues.SetDataSeries(null);

        double rawValue;
        int valueY;
        int closeY;

        var halfSpaceBetweenBars = (int)(Parameters.SpacingBetweenBars / 2M);

        if (!GetHost().MouseOverValues.HasBar())
            return string.Empty;

        var x = GetCoordinates().GetXByBarNumber(GetHost().MouseOverValues.GetBarNumber());
        var markerX = x - halfSpaceBetweenBars;
        // The marker sits at the bar centre: x plus half the bar width, rounded by Convert.ToInt32
        // with banker's rounding. For example, x=100 with BarsWidth=7 gives 103.5, which becomes
        // 104.
        markerX = Convert.ToInt32(markerX + halfSpaceBetweenBars + Parameters.BarsWidth / 2M);


        var panels = GetChartModel().Panels;
        lock (panels)
        {
            foreach (var panel in panels.Where(x=>x as FakePanel == null))
            {
                lock (panel.SyncRoot)
                {
                    foreach (var dataSeries in panel.DataSeries)
                    {
                        if (dataSeries is PriceSelectionDataSeries ps)
                        {
                            if (ps.ShowTooltip)
                            {
                                foreach (var psv in ps[GetHost().MouseOverValues.GetBarIndex()])
                                {
                                    if (string.IsNullOrEmpty(psv.Tooltip))
                                        continue;

                                    // Selection bounds are divided by Step so they compare in the
                                    // same units as CurrentPriceBelowMouse.
                                    var minPrice = psv.MinimumPrice / (decimal)Parameters.Step;
                                    var maxPrice = psv.MaximumPrice / (decimal)Parameters.Step;

                                    if ((decimal)Parameters.CurrentPriceBelowMouse >= minPrice && (decimal)Parameters.CurrentPriceBelowMouse <= maxPrice)
                                        tooltip += $"{Environment.NewLine}{psv.Tooltip}";
                                }
                            }
                        }

                        else if (dataSeries is ValueDataSeries vds)
                        {
                            // A marker needs the series tooltip on, a visual type other than Hide
                            // or Values, and the global show-values-on-mouse-over setting.
                            if (vds.ShowTooltip && vds.VisualType != VisualMode.Hide && vds.VisualType != VisualMode.Values &&
                                GetColorSettings().ShowIndicatorsValuesOnMouseOver && vds.VisualType != VisualMode.Hide)
                            {
                                rawValue = (double)vds[GetHost().MouseOverValues.GetBarIndex()];
                                var color = vds.Colors[GetHost().MouseOverValues.GetBarIndex()];

                                // Zero values are skipped unless the series explicitly asks to
                                // show them.
                                if (!vds.ShowZeroValue && rawValue == 0)
                                    continue;

                                var label = vds.ShowNameOnMouseOver ? $"{vds.Name} = " : string.Empty;

                                if (panel.OverlayOnPrice)
                                {
                                    // Price-overlay values are converted to steps before
                                    // formatting, so FormatPrice receives a step count, not a raw
                                    // price.
                                    var value = rawValue / Parameters.Step;

                                    if (vds.UseMinimizedModeIfEnabled)
                                        label += GetCoordinates().TryGetMinimizedVolumeString((decimal)value);
                                    else 
                                        label += GetChartModel().FormatPrice(value);
                                }
                                else
                                {
                                    if (vds.UseMinimizedModeIfEnabled)
                                        label += GetCoordinates().TryGetMinimizedVolumeString((decimal)rawValue);
                                    else 
                                        label += string.Format(vds.StringFormat, rawValue);
                                }

                                // The Y position uses the raw value, not the step-divided one used
                                // for the label text.
                                valueY = ChartCoordinateExtensions.GetYForValue(GetCoordinates(), rawValue, panel);

                                // Overlay markers that fall below the chart area are dropped
                                // rather than clamped.
                                if (panel.OverlayOnPrice && valueY > GetCoordinates().ChartArea.Height)
                                    continue;

                                // Other markers are clamped into their panel's region so they stay
                                // visible at its top or bottom edge.
                                valueY = Math.Max(panel.Region.Y, valueY);
                                valueY = Math.Min(panel.Region.Bottom, valueY);
                                DrawIndicatorMarker(new RenderPen(color), markerX, valueY, context, label, panel, dataSeries);
                            }
                        }

                        else if (dataSeries is CandleDataSeries cds && GetColorSettings().ShowIndicatorsValuesOnMouseOver)
                        {
                            if (!cds.Visible || !cds.ShowTooltip)
                                continue;

                            var candle = cds[GetHost().MouseOverValues.GetBarIndex()];
                            // The close and open values go through decimal before double, matching
                            // the decimal comparison used for the colour below.
                            var close = (double)(decimal)candle.Close;
                            var open = (double)(decimal)candle.Open;

                            var title = cds.ShowNameOnMouseOver ? $"{cds.Name} = " : string.Empty;

                            if (panel.OverlayOnPrice)
                            {
                                var closeInSteps = close / Parameters.Step;
                                var openInSteps = open / Parameters.Step;
                                title += Environment.NewLine;

                                // Zero open or close values are left out of the callout text.
                                if (openInSteps != 0)
                                    title += $"O = {GetChartModel().FormatPrice(openInSteps)}{Environment.NewLine}";

                                if (closeInSteps != 0)
                                    title += $"C = {GetChartModel().FormatPrice(closeInSteps)}";
                            }
                            else
                            {
                                title += Environment.NewLine;

                                if (open != 0)
                                    title += $"O = {open:N}" + Environment.NewLine;

                                if (close != 0)
                                    title += $"C = {close:N}";
                            }


                            closeY = ChartCoordinateExtensions.GetYForValue(GetCoordinates(), close, panel);
                            closeY = Math.Max(panel.Region.Y, closeY);
                            closeY = Math.Min(panel.Region.Bottom, closeY);

                            // Up colour applies only when close is strictly above open; equal open
                            // and close use the down colour.
                            var candleColor = candle.Close > candle.Open ? cds.UpCandleColor : cds.DownCandleColor;

                            // If the candle colour matches the background start colour, the border
                            // colour is used so the marker stays visible.
                            if (candleColor == Parameters.Settings.BackgroundBrushSettings.StartColor)
                                candleColor = cds.BorderColor;
                            DrawIndicatorMarker(new RenderPen(candleColor.To()), markerX, closeY, context, title, panel, dataSeries);
                        }
                    }
                }
            }
        }
        return tooltip;
    }
            

    /// <summary>
    /// Fills region with color unless the region is empty or identical in bounds and colour to the
    /// last fill made by either overload.
    /// </summary>
    private void FillRegion(RenderContext context, Color color, Rectangle region)
    {
        if (region.Width < 1 || region.Height < 1)
            return;

        if (region.X == lastFillBounds.X && region.Y == lastFillBounds.Y && region.Width == lastFillBounds.Width &&
            region.Height == lastFillBounds.Height && backColor == color)
            return;

        backColor = color;
        lastFillBounds = region;
        context.FillRectangle(color, region);
    }
        
    /// <summary>
    /// Fills region, or only a 1-pixel-high strip along its top edge when bottomBorder is set. It
    /// skips empty regions, a fill colour equal to the border colour when useBorder is on, and any
    /// region whose bounds equal the last fill, whatever the colour.
    /// </summary>
    private void FillRegion(Color color, Rectangle region, RenderContext context, bool bottomBorder, bool useBorder, Color borderColor)
    {
        if (region.Width < 1 || region.Height < 1)
            return;

        if (useBorder && color == borderColor)
            return;

        if (region.X == lastFillBounds.X && region.Y == lastFillBounds.Y && region.Width == lastFillBounds.Width &&
            region.Height == lastFillBounds.Height)
            return;


        backColor = color;
        lastFillBounds = region;
        context.FillRectangle(color, bottomBorder ? new Rectangle(region.X, region.Y, region.Width, 1) : region);
    }

    /// <summary>
    /// Rebuilds barTimes with the pixel centre and local begin time of each visible bar that starts
    /// a new session. RenderChart later reads these entries to draw separator lines.
    /// </summary>
    private void CollectSessionStarts()
    {
        barTimes.Clear();

        var first = Parameters.FirstVisibleBar;

        // The scan starts no lower than bar 1 because each bar is compared with the one before it.
        var firstVisibleBar = Math.Max(1, first);
        var lastVisibleBar = Parameters.LastVisibleBar;
        var candles = GetChartModel().Candles;

        // The loop runs from the newest visible bar down, and TryAdd keeps the first entry per X,
        // so the newer bar wins when two map to the same pixel.
        for (var i = lastVisibleBar; i >= firstVisibleBar; i--)
        {
            var candle = candles[i];

            if (GetChartModel().IsNewSessionBetween(candles[i - 1].BeginTime, candle.BeginTime))
            {
                // Time charts set to Daily, Weekly or Custom with CustomTimeFrame 10080 get no
                // session lines.
                if (Parameters.TimeFrame.Period == ChartPeriod.Time)
                {
                    if (((MinuteTimeFrame)Parameters.TimeFrame.PeriodParameters).TimeFrame == TF.Daily ||
                    (((MinuteTimeFrame)Parameters.TimeFrame.PeriodParameters).TimeFrame == TF.Weekly) ||
                   (((MinuteTimeFrame)Parameters.TimeFrame.PeriodParameters).TimeFrame == TF.Custom &&
                   ((MinuteTimeFrame)Parameters.TimeFrame.PeriodParameters).CustomTimeFrame == 10080))
                        continue;
                }
                // GetXByBarNumber takes the offset from the last visible bar, not the absolute
                // index.
                var x = GetCoordinates().GetXByBarNumber(lastVisibleBar - i);
                // Middle of the bar, truncated: x=100 with BarsWidth=7 gives 207/2 = 103.5, which
                // becomes 103.
                var barMiddleX = (int)((2 * x + Parameters.BarsWidth) / 2M);
                barTimes.TryAdd(barMiddleX, candle.BeginTime.AddHours((double)GetChartModel().TimeZone));
            }
        }
    }

    private void ResetRenderer()
    {
        layerRenderer.Invalidate();
    }

    /// <summary>
    /// Paints the background and sizes the price axis, a zero rectangle when hidden, filling it
    /// with the axis filter colour if enabled. Before history candles arrive it only draws the info
    /// panel. Afterwards it draws axis labels, the vertical grid and a session line for each
    /// barTimes entry as last filled by CollectSessionStarts.
    /// </summary>
    private void RenderChart(RenderContext context)
    {
        Parameters.DrawBackground(context, new Rectangle(0, 0, canvasWidth, canvasHeight));

        GetCoordinates().PriceAxis = GetColorSettings().HidePriceAxis
            ? new Rectangle(0, 0, 0, 0)
            : new Rectangle(GetCoordinates().RightTop,
                new Size(Parameters.AxisWidth, GetCoordinates().Height));

        if (GetColorSettings().AxisColorFilter.Enabled)
        {
            if (GetCoordinates().PriceAxis.Width > 0)
            {
                FillRegion(context,
                    GetColorSettings().AxisColorFilter.Value.Convert(),
                    GetCoordinates().PriceAxis);
            }
        }


        if (!Parameters.IsReceivedHistoryCandles)
        {
            DrawInfoPanel(context);
            return;
        }


        // Axis labels use aliased text, and the grid and later text switch back to ClearType.
        context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);

        if (!GetColorSettings().HidePriceAxis)
            DrawPriceAxisLabels(context);

        context.SetTextRenderingHint(RenderTextRenderingHint.ClearTypeGridFit);

        layerRenderer.DrawVerticalGrid(context, Parameters, GetColorSettings(), GetChartModel(), GetCoordinates());

        foreach (var pair in barTimes)
            DrawSessionLine(pair.Key, GetColorSettings().NewSessionPen.RenderObject, 0, context, false);
    }

    /// <summary>
    /// Merges cached and stored objects for the instrument that are visible and whose Scale flag is
    /// the opposite of global, then renders them. Scale-type objects come first, unclipped and
    /// ordered by ScaleZOrder then ScaleVisible. The rest follow clipped to the chart area, ordered
    /// by ZOrder.
    /// </summary>
    private void DrawDrawingObjects(RenderContext context, bool global)
    {
        List<DrawingObject> draw;
        try
        {
            var list = new List<DrawingObject>();
            if (!global)
            {
                var cachedObjects = GetChartModel().DrawingObjects.GetCachedObjects();
                draw = cachedObjects.Where(x => x.Visible && x.Scale).ToList();
            }
            else
            {
                var cachedObjects = GetChartModel().DrawingObjects.GetCachedObjects();
                draw = cachedObjects.Where(x => x.Visible && !x.Scale).ToList();
            }
            if (!global)
            {
                var storedObjects = GetChartModel().DrawingObjects.GetStoredObjects(GetChartModel().Instrument);
                list = storedObjects.Where(x => x.Visible && x.Scale).ToList();
            }
            else
            {
                var storedObjects = GetChartModel().DrawingObjects.GetStoredObjects(GetChartModel().Instrument);
                list = storedObjects.Where(x => x.Visible && !x.Scale).ToList();
            }
            draw.AddRange(list);

            foreach (var drawingObject in draw.Where(x => x.SettingsTypeId == DrawingObjectSettingsTypes.Scales).OrderBy(x => x.ScaleZOrder).ThenBy(x => x.ScaleVisible))
            {
                if (drawingObject is GlobalHLine)
                    drawingObject.RenderOnChart(context, GetHost());
                else
                    drawingObject.Render(context);
            }

            context.SetClip(GetCoordinates().ChartArea);

            // Within the same ZOrder, GlobalHLine objects sort before others because false orders
            // before true.
            foreach (var drawingObject in draw.Where(x => x.SettingsTypeId != DrawingObjectSettingsTypes.Scales).
                                               OrderBy(x => x.ZOrder).
                                               ThenBy(x => !(x is GlobalHLine)))
            {
                // Objects not attached to a chart with coordinates (its ChartInfo) are skipped.
                if (drawingObject is GlobalHLine)
                    drawingObject.RenderOnChart(context, GetHost());
                else if (drawingObject.ChartCore != null && drawingObject.ChartCore.Coordinates != null)
                    drawingObject.Render(context);

            }
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, "SyveFen.Chart.ChartPaint.DrawHorizontalLines", e, true);
        }
        // The clip is reset after the catch, so a failing object never leaves the context clipped
        // for later drawing.
        context.ResetClip();
    }

    #endregion
}
