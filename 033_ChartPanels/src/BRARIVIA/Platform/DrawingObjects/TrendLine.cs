using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using RenderMouseButtons = BRARIVIA.Rendering.Control.RenderControlMouseButtons;
using Color = System.Windows.Media.Color;
using Strings = BRARIVIA.Localization.Strings;

namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// Serialized through data contracts; fields without DataMember, such as pixel coordinates,
    /// handle rectangles and alert history, are not part of the saved state.
    /// </summary>
    [DataContract, KnownType(typeof(DrawingObject))]
    [ChartKind(1)]
    [MarketKind(0)]
    internal sealed class TrendLine : DrawingObject
    {
        /// <summary>
        /// Background colour of the alert popup, exposed through AlertBGColor.
        /// </summary>
        private System.Drawing.Color color = System.Drawing.Color.Black;

        /// <summary>
        /// Previous observed value used by the cross test: loaded from prevValues per series on a
        /// panel, or the previous tick price on the main chart.
        /// </summary>
        private double alertCoeff;
        /// <summary>
        /// While true, every mouse move carries the second anchor to the cursor; the placement
        /// click sets it and the next left click clears it.
        /// </summary>
        [DataMember] public bool _autoSetSecondPos;

        /// <summary>
        /// Foreground colour of the alert popup, exposed through AlertForeColor.
        /// </summary>
        private System.Drawing.Color ColorAlert = System.Drawing.Color.White;

        /// <summary>
        /// Line colour used by the pen in DrawLine.
        /// </summary>
        private System.Drawing.Color colorTL = System.Drawing.Color.DodgerBlue;
        /// <summary>
        /// Bar index under the cursor at the last mouse down or line-drag step; the time offset of
        /// a line drag is measured from it.
        /// </summary>
        private int currentCandleAtLastDown;
        /// <summary>
        /// Time of the first anchor's bar; OnChartAttached turns it back into FirstPos.
        /// </summary>
        [DataMember] public DateTime _firstTime;
        /// <summary>
        /// Pixel Y of the second anchor, set in OnRender and then moved by ray extension and
        /// clipping in DrawLine.
        /// </summary>
        private int linePoints;
        /// <summary>
        /// Pixel Y of the first anchor, set the same way as linePoints.
        /// </summary>
        private int linePrices;

        /// <summary>
        /// Per panel series, the line price at which the last alert fired, or 0 after a repetitive
        /// alert rearms it; created on the first tick with alerts on.
        /// </summary>
        private Dictionary<IDataSeries, double> lines;
        /// <summary>
        /// Per panel series, the value seen on the previous tick, read into alertCoeff for the
        /// cross test.
        /// </summary>
        private Dictionary<IDataSeries, double> prevValues;
        /// <summary>
        /// Main-chart counterpart of lines: the line price of the last alert, or 0 when rearmed.
        /// </summary>
        private double lstPrice;
        /// <summary>
        /// Price under the cursor at the last mouse down or line-drag step; the price offset of a
        /// line drag is measured from it.
        /// </summary>
        private double myPrice;
        /// <summary>
        /// Screen rectangles of the two anchor handles as last drawn by DrawSelection; an empty
        /// rectangle means the handle was outside the plot. GetSelectPoint tests them before the
        /// line.
        /// </summary>
        private Rectangle firstHandleRect;
        private Rectangle secondHandleRect;
        /// <summary>
        /// True until the first anchor has been fixed; while set, only the first handle is drawn
        /// and the object claims every mouse position.
        /// </summary>
        [DataMember] private bool _isNew = true;
        /// <summary>
        /// Time of the second anchor's bar, rebuilt into SecondPos by OnChartAttached.
        /// </summary>
        [DataMember] public DateTime _secondTime;
        private DashStyle dashStyle;
        /// <summary>
        /// Pixel X of the anchors from the last render, after DrawLine's extension and clipping.
        /// </summary>
        private int firstPointX;
        private int secondPointX;
        /// <summary>
        /// Slope and intercept of the drawn line in pixels, y = aCoef * x + bCoef; only DrawLine
        /// refreshes them.
        /// </summary>
        private double aCoef;
        private double bCoef;

        /// <summary>
        /// Pen width, kept at 1 or more by the Width setter.
        /// </summary>
        private int tl_Width = 1;
        /// <summary>
        /// Which part the current drag grabbed: a handle, the whole line or nothing.
        /// </summary>
        [DataMember] public Selection _pressedElement = Selection.NONE;

        [DataMember]
        [Browsable(false)]
        public int BarsDiff { get; set; } = 0;

        /// <summary>
        /// First anchor price; on the main chart it passes through Convert.ToInt32 before mapping
        /// to pixels, and OnChartAttached rescales it when ChartScale changes.
        /// </summary>
        [DataMember] public double FirstPrice;

        /// <summary>
        /// First anchor bar index; -1 marks a line whose first point has not been placed.
        /// </summary>
        [DataMember] public int FirstPos = -1;

        /// <summary>
        /// Mouse-down event kept so ProcessMouseUp can tell a click without movement from a drag.
        /// </summary>
        private RenderControlMouseEventArgs RenderControlMouseEventArgs;

        [DataMember] public double SecondPrice;

        /// <summary>
        /// Second anchor bar index; when it equals FirstPos the line is vertical.
        /// </summary>
        [DataMember] public int SecondPos = -1;

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "UseAlert", GroupName = "AproximationAlert")]
        public bool UseApproximationAlert { get; set; }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "CrossAlert", GroupName = "AproximationAlert")]
        public bool UseCrossAlert { get; set; } = true;

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "RepetitiveAlert", GroupName = "AproximationAlert")]
        public bool UseRepetitiveAlert { get; set; }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "ApproximationFilter", GroupName = "AproximationAlert")]
        public int ApproximationFilter { get; set; } = 3;

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "AlertFile", GroupName = "AproximationAlert")]
        public string AlertFile { get; set; } = @"alert1.wav";

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "ShowAlertIcon", GroupName = "AproximationAlert")]
        public bool ShowAlertIcon { get; set; } = true;

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "AproximationAlert")]
        public Color AlertForeColor
        {
            // Stored as a System.Drawing colour and converted with To in both directions.
            get => ColorAlert.To();
            set => ColorAlert = value.To();
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "BackGround", GroupName = "AproximationAlert")]
        public Color AlertBGColor
        {
            get => color.To();
            set => color = value.To();
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "AsRay", GroupName = "Visualization")]
        public bool Ray { get; set; }

        /// <summary>
        /// Цвет линии
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Visualization")]
        public Color Color
        {
            get => colorTL.To();
            set => colorTL = value.To();
        }

        /// <summary>
        /// Толщина линии
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "Width", GroupName = "Visualization")]
        public int Width { get => tl_Width; set => tl_Width = Math.Max(value, 1); }

        /// <summary>
        /// Стиль линии
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DashStyle", GroupName = "Visualization")]
        public DashStyle Style
        {
            get => dashStyle;
            set
            {
                // Custom dash patterns are not kept; they become Solid.
                if (value == DashStyle.Custom)
                {
                    value = DashStyle.Solid;
                }

                dashStyle = value;
            }
        }

        /// <summary>
        /// Заменять последнюю точку линии на стрелку
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "EndLineAsArrow", GroupName = "Visualization")]
        public bool EndLineAsArrow { get; set; }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "StartLineAsArrow", GroupName = "Visualization")]
        public bool StartLineAsArrow { get; set; }

        /// <summary>
        /// A new line starts with its first anchor at the current cursor bar and price, snapped to
        /// the nearest point on the main chart, and records that bar's time.
        /// </summary>
        public TrendLine(ChartViewModel chart) : base(chart)
        {
            folderPath = nameof(TrendLine);

            // FirstPos still holds its initializer of -1 here, so this is true for a freshly built
            // object.
            _isNew = FirstPos == -1;

            // Without a chart there is no cursor to read, so the anchor stays unset.
            if (ChartCore == null)
            {
                return;
            }

            if (!_isNew)
            {
                return;
            }

            FirstPos = GetChartParameters().CurrentCandle;
            FirstPrice = GetChartParameters().CurrentPriceBelowMouse;
            if (Panel == null)
                FindNearestPoint(ref FirstPrice, ref FirstPos);
            _firstTime = GetBarTime(FirstPos, false);
        }

        protected override void MergeProperties()
        {
            // Recomputes the placement flag from FirstPos, so an object whose first anchor has a
            // bar index is treated as placed.
            _isNew = FirstPos == -1;
        }

        /// <summary>
        /// Evaluates the line at the last candle and raises an alert for each panel series, or for
        /// the tick stream on the main chart, whose value approaches or crosses it.
        /// </summary>
        public override void OnTickUpdate(List<Tick> ticks)
        {
            if (!UseApproximationAlert)
            {
                return;
            }

            // Index of the last candle, the bar at which the line is evaluated.
            int verticalBarPosition = ChartCore.Candles.Count - 1;

            // Stops when the last candle lies past both anchors on a plain segment, or past
            // FirstPos when FirstPos is the later anchor; && binds tighter than ||, so Ray only
            // lifts the first case.
            if (verticalBarPosition > Math.Max(FirstPos, SecondPos) && !Ray || (verticalBarPosition > FirstPos && FirstPos > SecondPos))
            {
                return;
            }

            if (lines == null)
            {
                lines = new Dictionary<IDataSeries, double>();
                prevValues = new Dictionary<IDataSeries, double>();
            }

            // Extrapolates from the earlier anchor. Example: FirstPos 10 at 100, SecondPos 20 at
            // 120 and last candle 25 give coef 2, offset 15 and price 130.
            var barsOffset = verticalBarPosition - Math.Min(FirstPos, SecondPos);
            double price;
            var coef = (SecondPrice - FirstPrice) / (SecondPos - FirstPos);
            if (FirstPos < SecondPos)
            {
                price = FirstPrice + coef * barsOffset;
            }
            else
            {
                price = SecondPrice + coef * barsOffset;
            }

            // On an indicator panel, every ValueDataSeries is checked against the line value in
            // panel units, and the main-chart tick path below is skipped.
            if (Panel != null)
            {
                var chartPanel = (IPanel)Panel;
                // Holds the panel's lock while reading its series.
                lock (chartPanel.SyncRoot)
                {
                    foreach (var dataSeries in chartPanel.DataSeries)
                    {
                        if (!(dataSeries is ValueDataSeries))
                            continue;

                        // Latest value of the series, converted through decimal to double.
                        var last = (double)(decimal)dataSeries[dataSeries.Count - 1];

                        // Both lookups yield 0 for a series not seen before, so its first tick
                        // compares against a previous value of 0.
                        lines.TryGetValue(dataSeries, out var lastValue);
                        prevValues.TryGetValue(dataSeries, out alertCoeff);

                        // A line price different from the one that last fired means this level has
                        // not alerted yet for this series.
                        if (Math.Abs(lastValue - price) > 0.000001)
                        {
                            // Cross test: the previous value is below the band and the current one
                            // is at or above its lower edge, or the mirror case from above;
                            // without cross mode, the current value must equal an edge within
                            // 0.00001. Example with filter 3, scale 1 and price 130: previous 126
                            // and current 127.5 fire.
                            if (UseCrossAlert && (alertCoeff < price - ApproximationFilter &&
                                                  last >= price - ApproximationFilter * GetChartParameters().ChartScale
                                                  || alertCoeff > price + ApproximationFilter &&
                                                  last <= price + ApproximationFilter * GetChartParameters().ChartScale)
                                || !UseCrossAlert && (Math.Abs(last - price - ApproximationFilter * GetChartParameters().ChartScale) < 0.00001 ||
                                                      Math.Abs(last - price + ApproximationFilter * GetChartParameters().ChartScale) < 0.00001))
                            {
                                // Remembers the fired price so the same level stays silent on
                                // later ticks.
                                lines[dataSeries] = price;
                                ChartCore.ShowAlert(AlertFile,
                                    GetChartSource().Instrument.Name,
                                    string.Empty + price,
                                    AlertBGColor,
                                    AlertForeColor,
                                    null,
                                    null);
                            }
                        }
                        else if (UseRepetitiveAlert)
                        {
                            // Same test again; on success the stored price is cleared to 0, so the
                            // next tick can fire unless the line price is itself 0.
                            if (UseCrossAlert && (alertCoeff < price - ApproximationFilter &&
                                                  last >= price - ApproximationFilter * GetChartParameters().ChartScale
                                                  || alertCoeff > price + ApproximationFilter &&
                                                  last <= price + ApproximationFilter * GetChartParameters().ChartScale)
                                || !UseCrossAlert && (Math.Abs(last - price - ApproximationFilter * GetChartParameters().ChartScale) < 0.00001 ||
                                                      Math.Abs(last - price + ApproximationFilter * GetChartParameters().ChartScale) < 0.00001))
                            {
                                lines[dataSeries] = 0;
                            }
                        }

                        // The previous value is kept per series, so each comparison uses that
                        // series' own last value.
                        prevValues[dataSeries] = last;
                    }
                }

                // Panel lines never reach the tick loop.
                return;
            }

            // Main-chart line prices are multiplied by ChartScale and rounded before comparison
            // with tick prices. Example: 130 at scale 0.25 gives 32.5, which Math.Round takes to
            // 32 because it rounds halves to even.
            price *= GetChartParameters().ChartScale;
            price = Math.Round(price);

            foreach (var level in ticks)
            {
                // Single-valued history: lstPrice holds the level that last fired for the whole
                // tick stream.
                if (Math.Abs(lstPrice - price) > 0.0001)
                {
                    if (UseCrossAlert && (alertCoeff < price - ApproximationFilter &&
                                          level.Price >= price - ApproximationFilter * GetChartParameters().ChartScale
                                          || alertCoeff > price + ApproximationFilter &&
                                          level.Price <= price + ApproximationFilter * GetChartParameters().ChartScale)
                        || !UseCrossAlert && (Math.Abs(level.Price - price - ApproximationFilter * GetChartParameters().ChartScale) < 0.00001 ||
                                              Math.Abs(level.Price - price + ApproximationFilter * GetChartParameters().ChartScale) < 0.00001))
                    {
                        // Suppresses further alerts at this level until the line price moves or a
                        // repetitive alert clears it.
                        lstPrice = price;
                        ChartCore.ShowAlert(AlertFile,
                            GetChartSource().Instrument.Name,
                            string.Empty + FormatPrice(price),
                            AlertBGColor,
                            AlertForeColor,
                            null,
                            null);
                    }
                }
                else if (UseRepetitiveAlert)
                {
                    if (UseCrossAlert && (alertCoeff < price - ApproximationFilter &&
                                          level.Price >= price - ApproximationFilter * GetChartParameters().ChartScale
                                          || alertCoeff > price + ApproximationFilter &&
                                          level.Price <= price + ApproximationFilter * GetChartParameters().ChartScale)
                        || !UseCrossAlert && (Math.Abs(level.Price - price - ApproximationFilter * GetChartParameters().ChartScale) < 0.00001 ||
                                              Math.Abs(level.Price - price + ApproximationFilter * GetChartParameters().ChartScale) < 0.00001))
                    {
                        // Rearms the alert for the next tick.
                        lstPrice = 0;
                    }
                }

                // Each tick becomes the previous value for the next one, also across calls.
                alertCoeff = level.Price;
            }
        }

        /// <summary>
        /// Maps both anchors to pixels, then draws the line once it is placed, and the handles
        /// whenever DrawSelection's conditions hold.
        /// </summary>
        protected override void OnRender(RenderContext context)
        {
            firstPointX = GetChartCoordinates().GetXByBar(FirstPos, false);
            secondPointX = GetChartCoordinates().GetXByBar(SecondPos, false);

            int right = GetChartCoordinates().RightBottom.X;

            // Vertical limits of the drawing area: 0 to the chart area height on the main chart,
            // the panel rectangle otherwise.
            int top = 0, chartAreaBottom;

            if (Panel == null)
            {
                // Main-chart prices are rounded to integers by Convert.ToInt32 before the
                // price-to-pixel mapping.
                linePrices = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice), false, false);

                linePoints = GetChartCoordinates().GetYByPrice(Convert.ToInt32(SecondPrice), false, false);
                var chartArea = GetChartCoordinates().ChartArea;
                chartAreaBottom = chartArea.Height;
            }
            else
            {
                var chartPanel = (IPanel)Panel;
                linePrices = chartPanel.GetYByValue(FirstPrice);

                linePoints = chartPanel.GetYByValue(SecondPrice);

                var rect = chartPanel.Rectangle;
                top = rect.Y;
                rect = chartPanel.Rectangle;
                var rectY = rect.Y;
                rect = chartPanel.Rectangle;
                chartAreaBottom = rectY + rect.Height;
            }

            // A line still waiting for its first anchor draws only its first handle.
            if (!_isNew)
            {
                DrawLine(context, right, chartAreaBottom, top);
            }

            DrawSelection(context, right,chartAreaBottom, top);
        }

        /// <summary>
        /// A left click while IsUnderCursor is the placement click; any other left click ends
        /// second-anchor tracking.
        /// </summary>
        public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
        {
            // Records the scale the prices belong to, for rescaling in OnChartAttached.
            _lastScale = GetChartParameters().ChartScale;
            if (e.Button == RenderMouseButtons.Left)
            {
                if (IsUnderCursor)
                {
                    // The panel under the click decides whether the line lives on the main chart
                    // (null) or on that panel.
                    IPanel pane = GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType);
                    IsUnderCursor = false;
                    FirstPos = GetChartParameters().CurrentCandle;
                    SecondPos = GetChartParameters().CurrentCandle;
                    Panel = pane;
                    // Both anchors start at the clicked point; on the main chart only the first is
                    // then snapped.
                    var tempPrice = pane == null ? GetChartParameters().CurrentPriceBelowMouse : pane.GetValueByY(e.Y);
                    FirstPrice = tempPrice;
                    SecondPrice = tempPrice;
                    if (pane == null)
                        FindNearestPoint(ref FirstPrice, ref FirstPos);
                    _firstTime = GetBarTime(FirstPos, false);
                    _secondTime = GetBarTime(SecondPos, false);
                    // BarsDiff is 0 here since both positions are equal.
                    BlockDraw();
                    _isNew = false;
                    // From now on, mouse moves drag the second anchor until the next left click.
                    _autoSetSecondPos = true;
                    return true;
                }

                _autoSetSecondPos = false;
            }
            else if (e.Button == RenderMouseButtons.Right)
            {
                // A right click is passed to HandleDoubleClick and consumed when it reports true.
                if (HandleDoubleClick(e))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates hover state and moves anchors while placing or dragging; returns true when an
        /// anchor moved, second-anchor tracking is active, or the hover state changed.
        /// </summary>
        public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
        {
            var prevMouseOver = MouseOver;

            MouseOver = IsDoubleClickHandled(e);

            // The second anchor follows the cursor during placement.
            if (_autoSetSecondPos)
            {
                SecondPos = GetChartParameters().CurrentCandle;
                SecondPrice = Panel == null
                    ? GetChartParameters().CurrentPriceBelowMouse
                    : ((IPanel)Panel).GetValueByY(e.Y);
                if (Panel == null)
                    FindNearestPoint(ref SecondPrice, ref SecondPos);
                _secondTime = GetBarTime(SecondPos, false);
            }

            // Before the first click, the first anchor follows the cursor so its handle tracks the
            // mouse.
            if (_isNew)
            {
                FirstPos = GetChartParameters().CurrentCandle;
                this.FirstPrice = Panel == null
                    ? GetChartParameters().CurrentPriceBelowMouse
                    : ((IPanel)Panel).GetValueByY(e.Y);
                if (Panel == null)
                    FindNearestPoint(ref FirstPrice, ref FirstPos);
                _firstTime = GetBarTime(FirstPos, false);
            }

            if (_pressedElement != Selection.NONE)
            {
                // TryFinishCreation takes precedence over any drag; when it reports true, the drag
                // ends.
                if (TryFinishCreation(e))
                {
                    _pressedElement = Selection.NONE;
                    return true;
                }

                if (_pressedElement == Selection.FirstRect)
                {
                    FirstPos = GetChartParameters().CurrentCandle;
                    _firstTime = GetBarTime(FirstPos, false);
                    this.FirstPrice = Panel == null
                        ? GetChartParameters().CurrentPriceBelowMouse
                        : ((IPanel)Panel).GetValueByY(e.Y);
                    if (Panel == null)
                        FindNearestPoint(ref FirstPrice, ref FirstPos);
                    // Refreshes BarsDiff for the new span.
                    BlockDraw();
                    return true;
                }

                if (_pressedElement == Selection.SecondRect)
                {
                    SecondPos = GetChartParameters().CurrentCandle;
                    _secondTime = GetBarTime(SecondPos, false);
                    SecondPrice = Panel == null
                        ? GetChartParameters().CurrentPriceBelowMouse
                        : ((IPanel)Panel).GetValueByY(e.Y);
                    if (Panel == null)
                        FindNearestPoint(ref SecondPrice, ref SecondPos);
                    return true;
                }

                // Moving the whole line shifts both anchors by the cursor's change in price and
                // bars since the last step. Example: reference 100 at bar 50 and cursor now 104 at
                // bar 53 give p = -4 and deltaTime = -3, so both prices rise by 4 and both
                // positions by 3.
                if (_pressedElement == Selection.Line)
                {
                    var curPrice = Panel == null
                        ? GetChartParameters().CurrentPriceBelowMouse
                        : ((IPanel)Panel).GetValueByY(e.Y);

                    var p = myPrice - curPrice; // смещение цены
                    var deltaTime = currentCandleAtLastDown - GetChartParameters().CurrentCandle; // смещение по времени

                    FirstPos = FirstPos - deltaTime;
                    SecondPos = SecondPos - deltaTime;
                    FirstPrice = FirstPrice - p;
                    SecondPrice = SecondPrice - p;

                    _firstTime = GetBarTime(FirstPos, false);
                    _secondTime = GetBarTime(SecondPos, false);

                    // Resets the reference so the next move applies only its own increment.
                    myPrice = curPrice;
                    currentCandleAtLastDown = GetChartParameters().CurrentCandle;

                    BlockDraw();
                    return true;
                }
            }

            // Keeps claiming the move while the second anchor is being placed.
            if (_autoSetSecondPos)
            {
                return true;
            }

            return MouseOver != prevMouseOver;
        }

        /// <summary>
        /// True when the point is on a handle or the line, and always true before the first anchor
        /// is placed, so the new line takes every position.
        /// </summary>
        public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
        {
            if (GetSelectPoint(e.Location) != Selection.NONE)
            {
                return true;
            }

            return _isNew;
        }

        /// <summary>
        /// Left button only. During placement the press is consumed without starting a drag.
        /// </summary>
        public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
        {
            if (e.Button != RenderMouseButtons.Left)
            {
                return false;
            }

            if (IsUnderCursor || _autoSetSecondPos)
            {
                return true;
            }

            if (!_autoSetSecondPos)
            {
                // Kept for the click test in ProcessMouseUp.
                RenderControlMouseEventArgs = e;
            }

            var selected = IsDoubleClickHandled(e);

            // A drag starts only on an already selected line; the grabbed element and the cursor's
            // price and bar become the drag reference.
            if (selected && Selected)
            {
                if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                {
                    isCreating = true;
                }

                _pressedElement = GetSelectPoint(e.Location);
                myPrice = Panel == null
                    ? GetChartParameters().CurrentPriceBelowMouse
                    : ((IPanel)Panel).GetValueByY(e.Y);
                currentCandleAtLastDown = GetChartParameters().CurrentCandle;
            }

            return selected;
        }

        /// <summary>
        /// Ends a drag; a left release at the exact mouse-down position over the line toggles
        /// selection, otherwise the result says whether a drag was under way.
        /// </summary>
        public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
        {
            // Forwards the release to lastCreated once, then drops it.
            lastCreated?.ProcessMouseUp(e);

            lastCreated = null;

            if (e.Button == RenderMouseButtons.Middle)
            {
                return false;
            }

            if (IsUnderCursor || _autoSetSecondPos)
            {
                return true;
            }

            var res = _pressedElement != Selection.NONE;

            _pressedElement = Selection.NONE;

            if (e.Button == RenderMouseButtons.Left)
            {
                // The same coordinates as the stored mouse down count as a click without movement.
                if (RenderControlMouseEventArgs != null && RenderControlMouseEventArgs.X == e.X &&
                    RenderControlMouseEventArgs.Y == e.Y)
                {
                    if (IsDoubleClickHandled(e))
                    {
                        Selected = !Selected;
                        return true;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Cross while placing; for a selected line, hand over the line and size-all over a handle;
        /// cross over an unselected line.
        /// </summary>
        public override StdCursor GetCursor(RenderControlMouseEventArgs e)
        {
            if (IsUnderCursor || _autoSetSecondPos)
            {
                return StdCursor.Cross;
            }

            var selectPoint = GetSelectPoint(e.Location);

            if (Selected)
            {
                if (selectPoint == Selection.Line)
                {
                    return StdCursor.Hand;
                }

                if (selectPoint == Selection.FirstRect || selectPoint == Selection.SecondRect)
                {
                    return StdCursor.SizeAll;
                }
            }
            else
            {
                if (selectPoint == Selection.Line)
                {
                    return StdCursor.Cross;
                }
            }


            return base.GetCursor(e);
        }

        /// <summary>
        /// Re-binds to a chart: positions are recovered from the stored bar times, and main-chart
        /// prices are rescaled when ChartScale differs from the scale last recorded.
        /// </summary>
        public override void OnChartAttached(ChartViewModel chartCore)
        {
            ChartCore = chartCore;

            FirstPos = GetBarIndex(_firstTime);
            SecondPos = GetBarIndex(_secondTime);

            // Panel values do not depend on ChartScale.
            if (Panel != null)
            {
                return;
            }

            if (_lastScale != GetChartParameters().ChartScale)
            {
                // Example: recorded scale 0.5 and current 0.25 give c = 2, so a price of 100
                // becomes 200.
                var c = (double)_lastScale / (double)GetChartParameters().ChartScale;
                FirstPrice = FirstPrice * c;
                SecondPrice = SecondPrice * c;
                _lastScale = GetChartParameters().ChartScale;
            }
        }

        /// <summary>
        /// Returns -2 while placing and -1 on a handle; on the line, the vertical pixel distance to
        /// y = aCoef * x + bCoef; otherwise the base result.
        /// </summary>
        public override double GetHitDistance(Point p)
        {
            if (IsUnderCursor || _autoSetSecondPos)
            {
                return -2;
            }

            var resSelect = GetSelectPoint(p);

            switch (resSelect)
            {
                case Selection.FirstRect:
                case Selection.SecondRect:
                    return -1;
                case Selection.Line:
                    // For a vertical line aCoef is 0, so this measures against bCoef, the first
                    // point's Y; a miss falls back to the base result.
                    var y = aCoef * p.X + bCoef;

                    if (Math.Abs(y - p.Y) <= DrawingObject.DefaultLabelHeight)
                    {
                        return Math.Abs(p.Y - y);
                    }

                    return base.GetHitDistance(p);
                case Selection.NONE:
                    return base.GetHitDistance(p);
                default:
                    // Selection has no other members, so this is reached only for an undefined
                    // value.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override string ToString()
        {
            return @"Trend Line";
        }

        /// <summary>
        /// Stores the absolute span. Example: FirstPos 30 and SecondPos 12 give 18.
        /// </summary>
        private void BlockDraw()
        {
            BarsDiff = Math.Max(FirstPos, SecondPos) - Math.Min(FirstPos, SecondPos);
        }

        /// <summary>
        /// Classifies a screen point against the last rendered geometry: handles first, then the
        /// line, else NONE.
        /// </summary>
        private Selection GetSelectPoint(Point p)
        {
            int top = 0, mainPanelBottom;
            if (Panel == null)
            {
                var mainPanel = GetChartCoordinates().ChartArea;
                mainPanelBottom = mainPanel.Height;
            }
            else
            {
                var chartPanel = (IPanel)Panel;
                var rect = chartPanel.Rectangle;
                top = rect.Y;
                rect = chartPanel.Rectangle;
                var rectY = rect.Y;
                rect = chartPanel.Rectangle;
                mainPanelBottom = rectY + rect.Height;
            }

            var right = GetChartCoordinates().RightBottom.X;

            // Points right of the plot or outside the vertical limits select nothing.
            if (p.X > right || p.Y < top || p.Y > mainPanelBottom)
            {
                return Selection.NONE;
            }

            // Edges are inclusive, and handles are tested first, so a handle wins over the line
            // where they overlap.
            if (p.Y >= firstHandleRect.Y && p.Y <= firstHandleRect.Y + firstHandleRect.Height && p.X >= firstHandleRect.X && p.X <= firstHandleRect.X + firstHandleRect.Width)
            {
                return Selection.FirstRect;
            }

            if (p.Y >= secondHandleRect.Y && p.Y <= secondHandleRect.Y + secondHandleRect.Height && p.X >= secondHandleRect.X && p.X <= secondHandleRect.X + secondHandleRect.Width)
            {
                return Selection.SecondRect;
            }
            
            // A box test comes first: the segment's bounding box grown by DefaultLabelHeight on
            // every side.
            if (p.Y >= Math.Min(linePrices, linePoints) - DefaultLabelHeight &&
                p.Y <= Math.Max(linePrices, linePoints) + DefaultLabelHeight &&
                p.X >= Math.Min(firstPointX, secondPointX) - DefaultLabelHeight &&
                p.X <= Math.Max(firstPointX, secondPointX) + DefaultLabelHeight)
            {
                double y;
                y = aCoef * p.X + bCoef;

                // Matches within DefaultLabelHeight pixels vertically of the line, or, for a
                // vertical segment where aCoef is 0, within that distance horizontally of its X.
                if (System.Math.Abs(y - p.Y) <= DefaultLabelHeight || (secondPointX == firstPointX && Math.Abs(firstPointX - p.X) <= DefaultLabelHeight))
                {
                    return Selection.Line;
                }
            }
            
            return Selection.NONE;
        }

        /// <summary>
        /// Derives slope and intercept from the pixel anchors, applies ray extension, clips to the
        /// plot and strokes the line; it rewrites the pixel fields that hit-testing later uses.
        /// </summary>
        private void DrawLine(RenderContext context, int right, int chartAreaBottom, int top)
        {
            // Example: first (100,200) and second (300,100) give aCoef -0.5 and bCoef 250; equal X
            // gives slope 0, the vertical case.
            aCoef = secondPointX - firstPointX != 0 ? (double)(linePoints - linePrices) / (secondPointX - firstPointX) : 0;
            bCoef = linePrices - aCoef * firstPointX;

            // A ray keeps the first anchor and moves the second to the right edge if it is later,
            // or to x = 0 if earlier; for a vertical line it goes to the bottom when the first
            // price is higher and to the top when it is lower.
            if (Ray)
            {
                if (SecondPos > FirstPos)
                {
                    secondPointX = right;
                    // With the example slope and a right edge of 800, Y becomes -0.5 * 800 + 250 =
                    // -150, above the plot, and is clipped below.
                    linePoints = Convert.ToInt32(aCoef * secondPointX + bCoef);
                }
                else if (SecondPos < FirstPos)
                {
                    secondPointX = 0;
                    linePoints = Convert.ToInt32(aCoef * secondPointX + bCoef);
                }
                else if (FirstPrice > SecondPrice)
                {
                    linePoints = chartAreaBottom;
                    secondPointX = firstPointX;
                }
                else if (FirstPrice < SecondPrice)
                {
                    linePoints = 0;
                    secondPointX = firstPointX;
                }
            }

            // Nothing is drawn when both ends are right of the plot, both below it, or both above
            // it.
            if ((firstPointX > right && secondPointX > right) ||
                (linePrices > chartAreaBottom && linePoints > chartAreaBottom) ||
                (linePrices < top && linePoints < top))
            {
                return;
            }

            // Ends past the right edge are pulled back along the line.
            if (firstPointX > right)
            {
                firstPointX = right;
                linePrices = Convert.ToInt32(aCoef * firstPointX + bCoef);
            }

            if (secondPointX > right)
            {
                secondPointX = right;
                linePoints = Convert.ToInt32(aCoef * secondPointX + bCoef);
            }

            // Ends above or below the plot are moved onto the edge, and X is solved from the line;
            // continuing the example, Y -150 becomes 0 and X becomes (0 - 250) / -0.5 = 500.
            // Skipped when aCoef is 0, since X cannot be solved.
            if (linePrices < top && aCoef != 0)
            {
                linePrices = top;
                firstPointX = Convert.ToInt32((linePrices - bCoef) / aCoef);
            }

            if (linePoints < top && aCoef != 0)
            {
                linePoints = top;
                secondPointX = Convert.ToInt32((linePoints - bCoef) / aCoef);
            }

            if (linePrices > chartAreaBottom && aCoef != 0)
            {
                linePrices = chartAreaBottom;
                firstPointX = Convert.ToInt32((linePrices - bCoef) / aCoef);
            }

            if (linePoints > chartAreaBottom && aCoef != 0)
            {
                linePoints = chartAreaBottom;
                secondPointX = Convert.ToInt32((linePoints - bCoef) / aCoef);
            }

            RenderPen pen = new RenderPen(colorTL, tl_Width);

            pen.DashStyle = Style;

            // Arrow caps are 5 by 5 for pens under 3 wide and 3 by 3 otherwise.
            if (StartLineAsArrow)
            {
                if (Width < 3)
                {
                    pen.CustomStartCap = new RenderAdjustableArrowCap(5, 5);
                }
                else
                {
                    pen.CustomStartCap = new RenderAdjustableArrowCap(3, 3);
                }
            }

            if (EndLineAsArrow)
            {
                if (Width < 3)
                {
                    pen.CustomEndCap = new RenderAdjustableArrowCap(5, 5);
                }
                else
                {
                    pen.CustomEndCap = new RenderAdjustableArrowCap(3, 3);
                }
            }

            context.DrawLine(pen, firstPointX, linePrices, secondPointX, linePoints);
        }

        /// <summary>
        /// Draws handles while the line is selected, hovered or being placed, and stores their
        /// rectangles for GetSelectPoint; positions come from the anchors directly, not from the
        /// clipped line.
        /// </summary>
        private void DrawSelection(RenderContext context, int right, int chartAreaBottom, int top)
        {
            if (Selected || MouseOver || _autoSetSecondPos || _isNew)
            {
                int point1Y, point2Y;

                var point1X = GetChartCoordinates().GetXByBar(FirstPos, false);
                var point2X = GetChartCoordinates().GetXByBar(SecondPos, false);

                if (Panel == null)
                {
                    point1Y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice), false, false);
                    point2Y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(SecondPrice), false, false);
                }
                else
                {
                    var chartPanel = (IPanel)Panel;
                    point1Y = chartPanel.GetYByValue(FirstPrice);

                    point2Y = chartPanel.GetYByValue(SecondPrice);
                }

                // A handle is drawn only inside the plot; otherwise its rectangle is emptied so an
                // old one cannot be hit.
                if (point1X < right && point1Y >= top && point1Y <= chartAreaBottom)
                {
                    firstHandleRect = GetHandleRect(point1X, point1Y);
                    RenderSelectionMarker(context, firstHandleRect);
                }
                else
                {
                    firstHandleRect = new Rectangle();
                }

                // Before placement only the first handle exists.
                if (_isNew)
                {
                    return;
                }

                if (point2X < right && point2Y >= top && point2Y <= chartAreaBottom)
                {
                    secondHandleRect = GetHandleRect(point2X, point2Y);
                    RenderSelectionMarker(context, secondHandleRect);
                }
                else
                {
                    secondHandleRect = new Rectangle();
                }

                // The midpoint handle is drawn but not stored; GetSelectPoint treats that spot as
                // part of the line.
                if ((point1X + point2X)/2 < right && (point1Y + point2Y) / 2 >= top && (point1Y + point2Y) / 2 <= chartAreaBottom)
                {
                    var middleHandleRect = GetHandleRect((point1X + point2X) / 2, (point1Y + point2Y) / 2);
                    RenderSelectionMarker(context, middleHandleRect);
                }
            }
        }

        /// <summary>
        /// Element under the cursor, returned by GetSelectPoint and held in _pressedElement during
        /// a drag.
        /// </summary>
        public enum Selection
        {
            FirstRect = 0,
            SecondRect = 1,
            NONE = 2,
            Line = 3
        }
    }
}
