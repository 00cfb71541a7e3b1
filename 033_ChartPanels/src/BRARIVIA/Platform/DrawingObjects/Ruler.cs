/*
 * Implements a three-point ruler drawing: three left clicks place the first, second and third
 * points, and between clicks ProcessMouseMove makes the unplaced points follow the mouse.
 * UpdateStatistics measures the span between the first and second points (rounded price
 * difference, bar count, duration, volume, delta, percent change) from the candle store. OnRender
 * draws the first-to-second segment, a leader to the third point, and a label whose bottom-right
 * corner sits on the third point. OnRender also caches the screen coordinates, handle rectangles
 * and line equation that GetSelection, GetHitDistance and the mouse handlers read, so hit-testing
 * follows the most recent render. Bar times are persisted, and OnChartAttached turns them back
 * into bar indexes.
 */
#nullable enable
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using OBVENO.Types;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace BRARIVIA.Platform.DrawingObjects;

[DataContract]
[ChartKind(1)]
[MarketKind(0)]
internal sealed class Ruler : DrawingObject
{
    /// <summary>
    /// Part of the ruler under a point. NONE means nothing was hit. Line covers both the
    /// first-to-second segment and the label box, so either one drags the whole ruler.
    /// </summary>
    public enum Selection
    {
        FirstRect,
        SecondRect,
        ThirdRect,
        NONE,
        Line
    }

    private bool ShowTotalVolumeV = true;

    private bool ShowPriceChangeV = true;

    private bool ShowBarsV = true;

    private bool ShowTimeV = true;

    private bool ShowTicksV = true;

    private bool ShowDeltaV = true;

    private bool ShowTicksCountV = true;

    private bool ShowPnlPerContractV = true;

    /// <summary>
    /// Element grabbed in ProcessMouseDown and moved by ProcessMouseMove until ProcessMouseUp
    /// resets it to NONE.
    /// </summary>
    [DataMember]
    public Selection _pressedElement = Selection.NONE;

    /// <summary>
    /// Creation stage, counting left clicks from ProcessMouseClick. 1 and 2 mean points are still
    /// following the mouse, and 3 or more means the ruler is complete and can be selected and
    /// dragged.
    /// </summary>
    [DataMember]
    public int _clicks;

    /// <summary>
    /// Persisted bar times for the three points, from which OnChartAttached rebuilds FirstPos,
    /// SecondPos and ThirdPos.
    /// </summary>
    [DataMember]
    public DateTime _firstTime;

    [DataMember]
    public int SecondPos = -1;

    [DataMember]
    public double SecondPrice;

    [DataMember]
    public int ThirdPos = -1;

    [DataMember]
    public double ThirdPrice;

    [DataMember]
    public DateTime _secondTime;

    [DataMember]
    public DateTime _thirdTime;

    /// <summary>
    /// Price and candle under the mouse at the previous step of a Line drag. Each move shifts the
    /// ruler by the change since this anchor and then re-anchors.
    /// </summary>
    private double _dragPrice;

    private System.Drawing.Color _color = System.Drawing.Color.Gray;

    private System.Drawing.Color _textColor = System.Drawing.Color.Gray;

    [DataMember]
    public int FirstPos = -1;

    [DataMember]
    public double FirstPrice;

    private int _width = 1;

    /// <summary>
    /// Line y = _lineSlope * x + _lineOffset through the first and second screen points, set in
    /// OnRender and read by GetSelection and GetHitDistance.
    /// </summary>
    private double _lineOffset;

    private double _priceChangePercent;

    private decimal _delta;

    private double _lineSlope;

    private int _barsCount;

    /// <summary>
    /// Handle and label rectangles from the last OnRender. GetSelection tests them in the order
    /// first, second, third, label.
    /// </summary>
    private Rectangle _firstRect;

    private Rectangle _secondRect;

    private Rectangle _thirdRect;

    private Rectangle _labelRect;

    private DashStyle _dashStyle;

    private int _ticks;

    private TimeSpan _duration;

    private decimal _volume;

    private int _dragCandle;

    /// <summary>
    /// Screen coordinates of the three points, cached by OnRender.
    /// </summary>
    private int _x1;

    private int _x2;

    private int _x3;

    private string _ticksText = string.Empty;

    private int _y1;

    private int _y2;

    private int _y3;

    private RenderControlMouseEventArgs? _mouseDownArgs;

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Visualization")]
    public System.Windows.Media.Color Color
    {
        get
        {
            return _color.To();
        }
        // Stored as a System.Drawing color for rendering and exposed to the property editor as a
        // WPF color.
        set => _color = value.To();
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "TextColor", GroupName = "Visualization")]
    public System.Windows.Media.Color TextColor
    {
        get
        {
            return _textColor.To();
        }
        set => _textColor = value.To();
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "Width", GroupName = "Visualization")]
    public int Width
    {
        get
        {
            return _width;
        }
        // Values below 1 are clamped, so 0 or -3 gives a 1-pixel pen.
        set => _width = Math.Max(value, 1);
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "DashStyle", GroupName = "Visualization")]
    public DashStyle Style
    {
        get
        {
            return _dashStyle;
        }
        set
        {
            // Custom is replaced with Solid, because the pen built in OnRender gets only this
            // style and no custom dash pattern.
            if (value == DashStyle.Custom)
            {
                value = DashStyle.Solid;
            }
            _dashStyle = value;
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ShowTotalVolume", GroupName = "Settings")]
    public bool ShowTotalVolume
    {
        get
        {
            return ShowTotalVolumeV;
        }
        set => ShowTotalVolumeV = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ShowPercPriceChange", GroupName = "Settings")]
    public bool ShowPriceChange
    {
        get
        {
            return ShowPriceChangeV;
        }
        set => ShowPriceChangeV = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ShowBars", GroupName = "Settings")]
    public bool ShowBars
    {
        get
        {
            return ShowBarsV;
        }
        set => ShowBarsV = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ShowTime", GroupName = "Settings")]
    public bool ShowTime
    {
        get
        {
            return ShowTimeV;
        }
        set => ShowTimeV = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ShowPriceChange", GroupName = "Settings")]
    public bool ShowTicks
    {
        get
        {
            return ShowTicksV;
        }
        set => ShowTicksV = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ShowDelta", GroupName = "Settings")]
    public bool ShowDelta
    {
        get
        {
            return ShowDeltaV;
        }
        set => ShowDeltaV = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ShowTicksCount", GroupName = "Settings")]
    public bool ShowTicksCount
    {
        get
        {
            return ShowTicksCountV;
        }
        set => ShowTicksCountV = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "PnlPerContract", GroupName = "Settings")]
    public bool ShowPnlPerContract
    {
        get
        {
            return ShowPnlPerContractV;
        }
        set => ShowPnlPerContractV = value;
    }

    public Ruler(ChartViewModel chart)
        : base(chart)
    {
        folderPath = EmbeddedStringLoader.Lookup(1805352859);
    }

    protected override void OnRender(RenderContext context)
    {
        // While IsUnderCursor is true, no point has been placed yet (ProcessMouseClick clears it
        // on the first click), so there is nothing to draw.
        if (IsUnderCursor)
        {
            return;
        }
        if (_clicks < 1)
        {
            return;
        }
        _x1 = GetChartCoordinates().GetXByBar(FirstPos, false);
        _x2 = GetChartCoordinates().GetXByBar(SecondPos, false);
        _x3 = GetChartCoordinates().GetXByBar(ThirdPos, false);
        int right = GetChartCoordinates().RightBottom.X;
        int top = 0;
        // Prices are converted to int with Convert.ToInt32, which rounds to the nearest integer
        // (halves to even) before mapping to y.
        _y1 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice), false, false);
        _y2 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(SecondPrice), false, false);
        _y3 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(ThirdPrice), false, false);
        int bottom = GetChartCoordinates().ChartArea.Height;
        string text = string.Empty;
        string ticksAndChangeText = string.Empty;
        // The tick text and the percent change share one line when both are shown. When only the
        // change is shown, it gets a line of its own.
        if (ShowTicks)
        {
            ticksAndChangeText = EmbeddedStringLoader.Lookup(1805351022) + _ticksText;
            if (ShowPriceChange)
            {
                ticksAndChangeText = ticksAndChangeText + EmbeddedStringLoader.Lookup(1805320608) + Math.Round(_priceChangePercent, 3) + EmbeddedStringLoader.Lookup(1805351035);
            }
            ticksAndChangeText += Environment.NewLine;
        }
        else if (ShowPriceChange)
        {
            ticksAndChangeText = $"{EmbeddedStringLoader.Lookup(1805351022)}{Math.Round(_priceChangePercent, 3)}{EmbeddedStringLoader.Lookup(1805320734)}{Environment.NewLine}";
        }
        if (ShowBars)
        {
            text += $"{EmbeddedStringLoader.Lookup(1805350976)}{_barsCount}{Environment.NewLine}";
        }
        if (ShowTime)
        {
            text += $"{EmbeddedStringLoader.Lookup(1805350988)}{_duration}{Environment.NewLine}";
        }
        if (ticksAndChangeText != string.Empty)
        {
            text += ticksAndChangeText;
        }
        if (ShowTicksCount)
        {
            text += $"{EmbeddedStringLoader.Lookup(1805351000)}{_ticks}{Environment.NewLine}";
        }
        if (ShowTotalVolume)
        {
            text += $"{EmbeddedStringLoader.Lookup(1805350949)}{_volume}{Environment.NewLine}";
        }
        if (ShowDelta)
        {
            text += $"{EmbeddedStringLoader.Lookup(1805350967)}{_delta}{Environment.NewLine}";
        }
        if (ShowPnlPerContract)
        {
            // Profit per contract is the rounded tick difference times the instrument's TickCost.
            // It has no trailing newline, and Trim removes the one left by any earlier last line.
            text += $"{EmbeddedStringLoader.Lookup(1805350912)}{_ticks * GetChartSource().Instrument.TickCost}";
        }
        text = text.Trim();
        _firstRect = GetHandleRect(_x1, _y1);
        _secondRect = GetHandleRect(_x2, _y2);
        _thirdRect = GetHandleRect(_x3, _y3);
        // Midpoint marker of the first segment. It has no Selection value of its own, so a click
        // there hits the segment band and resolves to Line.
        Rectangle rectangle = GetHandleRect((_x1 + _x2) / 2, (_y1 + _y2) / 2);
        // Slope of the first segment in screen pixels. A vertical segment gets slope 0, so the
        // line degenerates to y = y1. For example, (100,200) to (300,100) gives slope -0.5 and
        // offset 250.
        _lineSlope = ((_x2 - _x1 != 0) ? ((double)(_y2 - _y1) / (_x2 - _x1)) : 0.0);
        _lineOffset = _y1 - _lineSlope * _x1;
        SizeF sizeF = context.MeasureString(text, GetChartParameters().Settings.Axisfont);
        // These culling checks skip drawing when every point lies off the same side of the chart
        // area. The third point's tests on the right and bottom edges also account for the label
        // size.
        if (_x1 > right && _x2 > right && _x3 - sizeF.Width - 5f > right)
        {
            return;
        }
        if (_y1 > bottom && _y2 > bottom && _y3 - sizeF.Height - 2f > bottom)
        {
            return;
        }
        if (_y1 < top && _y2 < top && _y3 < top)
        {
            return;
        }
        if (_x1 < 0 && _x2 < 0 && _x3 < 0)
        {
            return;
        }
        RenderPen renderPen = new RenderPen(_color, _width)
        {
            DashStyle = Style
        };
        // The first segment is drawn even at one click, while its second point still follows the
        // mouse.
        context.DrawLine(renderPen, _x1, _y1, _x2, _y2);
        if (_x3 - sizeF.Width - 5f > right)
        {
            return;
        }
        if (_y3 - sizeF.Height > bottom && _y2 > bottom)
        {
            return;
        }
        // The leader to the third point, the markers and the label appear only from the second
        // click on.
        if (_clicks < 2)
        {
            return;
        }
        context.DrawLine(renderPen, _x2, _y2, _x3, _y3);
        // Handle markers show while the ruler is selected, hovered or still being created. Each
        // marker is drawn only if its point is inside the visible chart area.
        if (Selected || MouseOver || _clicks < 3)
        {
            if (_x1 < right && _y1 >= top && _y1 <= bottom)
            {
                RenderSelectionMarker(context, _firstRect);
            }
            if (_x2 < right && _y2 >= top && _y2 <= bottom)
            {
                RenderSelectionMarker(context, _secondRect);
            }
            if (_x3 < right && _y3 >= top && _y3 <= bottom)
            {
                RenderSelectionMarker(context, _thirdRect);
            }
            if ((_x1 + _x2) / 2 < right && (_y1 + _y2) / 2 >= top && (_y1 + _y2) / 2 <= bottom)
            {
                RenderSelectionMarker(context, rectangle);
            }
        }
        // The label box is text width + 5 by height + 2, placed so that its right and bottom edges
        // lie on (x3, y3). GetSelection reuses this box to start a Line drag.
        _labelRect = new Rectangle((int)(_x3 - sizeF.Width - 5f), (int)(_y3 - sizeF.Height - 2f), (int)(sizeF.Width + 5f), (int)(sizeF.Height + 2f));
        context.DrawFillRectangle(renderPen, GetChartParameters().Settings.BackgroundBrushSettings.StartColor.To(), _labelRect);
        context.DrawString(text, GetChartParameters().Settings.Axisfont, _textColor, _labelRect.X + 2, _labelRect.Y + 2);
    }

    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        _lastScale = GetChartParameters().ChartScale;
        // Clicks that FindPanel assigns to another panel are left to that panel and do not count
        // toward _clicks.
        if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null)
        {
            return false;
        }
        if (e.Button == MouseButtons.Left)
        {
            // Every other left click advances the creation stage. Only the first click
            // (IsUnderCursor) places all three points at the mouse position, and later clicks
            // freeze the point that was following the mouse.
            _clicks++;
            if (IsUnderCursor)
            {
                IsUnderCursor = false;
                FirstPos = (SecondPos = (ThirdPos = GetChartParameters().CurrentCandle));
                _firstTime = (_secondTime = (_thirdTime = GetBarTime(FirstPos, false)));
                FirstPrice = (SecondPrice = (ThirdPrice = GetChartParameters().CurrentPriceBelowMouse));
                return true;
            }
        }
        else if (e.Button == MouseButtons.Right && HandleDoubleClick(e))
        {
            return true;
        }
        return false;
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        bool mouseOver = MouseOver;
        // Hover state means the mouse is over a handle, the label or the first segment. Comparing
        // it with the previous value decides the return value at the end.
        MouseOver = IsDoubleClickHandled(e);
        // During creation the next unplaced points track the mouse. At one click the second and
        // third points move together, and at two clicks only the third moves.
        if (_clicks < 3)
        {
            if (_clicks == 1)
            {
                SecondPos = (ThirdPos = GetChartParameters().CurrentCandle);
                _secondTime = GetBarTime(SecondPos, false);
                SecondPrice = (ThirdPrice = GetChartParameters().CurrentPriceBelowMouse);
                UpdateStatistics();
            }
            else if (_clicks == 2)
            {
                ThirdPos = GetChartParameters().CurrentCandle;
                _thirdTime = GetBarTime(ThirdPos, false);
                ThirdPrice = GetChartParameters().CurrentPriceBelowMouse;
                UpdateStatistics();
            }
        }
        if (_pressedElement != Selection.NONE)
        {
            // When TryFinishCreation takes the move, the drag ends here without moving any point.
            if (TryFinishCreation(e))
            {
                _pressedElement = Selection.NONE;
                return true;
            }
            switch (_pressedElement)
            {
                case Selection.FirstRect:
                    {
                        // Handle drags read CurrentBarBelowMouse and let FindNearestPoint adjust
                        // the bar and price by reference before storing them.
                        int bar = GetChartParameters().CurrentBarBelowMouse;
                        double price = GetChartParameters().CurrentPriceBelowMouse;
                        FindNearestPoint(ref price, ref bar);
                        FirstPos = bar;
                        _firstTime = GetBarTime(FirstPos, false);
                        FirstPrice = price;
                        UpdateStatistics();
                        return true;
                    }
                case Selection.SecondRect:
                    {
                        int bar = GetChartParameters().CurrentBarBelowMouse;
                        double price = GetChartParameters().CurrentPriceBelowMouse;
                        FindNearestPoint(ref price, ref bar);
                        SecondPos = bar;
                        _secondTime = GetBarTime(SecondPos, false);
                        SecondPrice = price;
                        UpdateStatistics();
                        return true;
                    }
                // Statistics read only the first and second points, so moving the third point
                // needs no UpdateStatistics.
                case Selection.ThirdRect:
                    {
                        int bar = GetChartParameters().CurrentBarBelowMouse;
                        double price = GetChartParameters().CurrentPriceBelowMouse;
                        FindNearestPoint(ref price, ref bar);
                        ThirdPos = bar;
                        _thirdTime = GetBarTime(ThirdPos, false);
                        ThirdPrice = price;
                        return true;
                    }
                case Selection.Line:
                    {
                        // Moves all three points by the change since the last anchor. For example,
                        // an anchor at price 100 and candle 50 with the mouse at 103 and candle 52
                        // adds 3 to every price and 2 to every position, then re-anchors at 103
                        // and 52.
                        double currentPriceBelowMouse = GetChartParameters().CurrentPriceBelowMouse;
                        double priceShift = _dragPrice - currentPriceBelowMouse;
                        int barShift = _dragCandle - GetChartParameters().CurrentCandle;
                        FirstPos -= barShift;
                        SecondPos -= barShift;
                        FirstPrice -= priceShift;
                        SecondPrice -= priceShift;
                        ThirdPos -= barShift;
                        ThirdPrice -= priceShift;
                        _thirdTime = GetBarTime(ThirdPos, false);
                        _secondTime = GetBarTime(SecondPos, false);
                        _firstTime = GetBarTime(FirstPos, false);
                        _dragPrice = currentPriceBelowMouse;
                        _dragCandle = GetChartParameters().CurrentCandle;
                        UpdateStatistics();
                        return true;
                    }
            }
        }
        // While the ruler is being created, every move returns true so the following point is
        // redrawn. Afterwards, a move returns true only when the hover state changed.
        if (_clicks < 3)
        {
            return true;
        }
        return mouseOver != MouseOver;
    }

    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    {
        return GetSelection(e.Location) != Selection.NONE;
    }

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return false;
        }
        // While the ruler is being created, left presses are consumed and do not start a drag or
        // selection.
        if (IsUnderCursor || _clicks < 3)
        {
            return true;
        }
        if (_clicks > 2)
        {
            // Kept so ProcessMouseUp can tell a click without movement (toggle selection) from a
            // drag.
            _mouseDownArgs = e;
        }
        else
        {
            return true;
        }
        // A drag starts only on a selected ruler. The pressed element and the current price and
        // candle become the anchor that ProcessMouseMove works from.
        if (IsDoubleClickHandled(e) && Selected)
        {
            if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
            {
                isCreating = true;
            }
            _pressedElement = GetSelection(e.Location);
            _dragPrice = GetChartParameters().CurrentPriceBelowMouse;
            _dragCandle = GetChartParameters().CurrentCandle;
        }
        if (IsDoubleClickHandled(e))
        {
            return true;
        }
        return base.ProcessMouseDown(e);
    }

    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        // The pending lastCreated object gets this mouse-up first and is cleared whatever the
        // button.
        if (lastCreated != null)
        {
            lastCreated.ProcessMouseUp(e);
        }
        lastCreated = null;
        if (e.Button == MouseButtons.Middle)
        {
            return false;
        }
        // The return value reports whether a drag was in progress, and the pressed element is
        // cleared before the selection toggle.
        bool result = _pressedElement != Selection.NONE;
        _pressedElement = Selection.NONE;
        // A left release at exactly the mouse-down position over a handle, the label or the
        // segment toggles selection.
        if (e.Button == MouseButtons.Left && _mouseDownArgs != null && _mouseDownArgs.X == e.X && _mouseDownArgs.Y == e.Y && IsDoubleClickHandled(e))
        {
            Selected = !Selected;
            return true;
        }
        if (_clicks < 3)
        {
            return true;
        }
        return result;
    }

    public override void OnChartAttached(ChartViewModel chart)
    {
        ChartCore = chart;
        // Bar indexes can differ between charts, so positions are rebuilt from the persisted
        // times.
        FirstPos = GetBarIndex(_firstTime);
        SecondPos = GetBarIndex(_secondTime);
        ThirdPos = GetBarIndex(_thirdTime);
        // When the chart scale differs from the one recorded at the last click, prices are
        // rescaled by lastScale / newScale. For example, 4 / 2 doubles a price of 100 to 200.
        if (Panel == null && _lastScale != GetChartParameters().ChartScale)
        {
            double scaleRatio = (double)_lastScale / GetChartParameters().ChartScale;
            FirstPrice *= scaleRatio;
            SecondPrice *= scaleRatio;
            ThirdPrice *= scaleRatio;
            _lastScale = GetChartParameters().ChartScale;
        }
        UpdateStatistics();
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        // During creation the IBeam cursor is kept whatever is under the mouse.
        if (IsUnderCursor || _clicks < 3)
        {
            return StdCursor.IBeam;
        }
        // A selected ruler shows SizeWE over the segment or label (whole-ruler drag) and Cross
        // over a handle. A selected ruler with nothing under the mouse falls through to the base
        // cursor.
        if (Selected)
        {
            Selection selection = GetSelection(e.Location);
            switch (selection)
            {
                case Selection.Line:
                    return StdCursor.SizeWE;
                case Selection.FirstRect:
                case Selection.SecondRect:
                case Selection.ThirdRect:
                    return StdCursor.Cross;
            }
        }
        else if (MouseOver)
        {
            return StdCursor.IBeam;
        }
        return base.GetCursor(e);
    }

    public override double GetHitDistance(Point p)
    {
        // During creation the ruler returns a fixed -2. A completed ruler returns -1 for a handle
        // hit.
        if (IsUnderCursor || _clicks < 3)
        {
            return -2.0;
        }
        Selection selection = GetSelection(p);
        switch (selection)
        {
            default:
                if (selection != Selection.NONE)
                {
                    break;
                }
                return base.GetHitDistance(p);
            case Selection.FirstRect:
            case Selection.SecondRect:
            case Selection.ThirdRect:
                return -1.0;
            // A Line hit can come from the label box, which may lie far from the segment. Only
            // points within DefaultLabelHeight vertically of the line return that vertical
            // distance, and the rest fall back to the base distance.
            case Selection.Line:
                {
                    double lineY = _lineSlope * p.X + _lineOffset;
                    if (!(Math.Abs(lineY - p.Y) <= DrawingObject.DefaultLabelHeight))
                    {
                        return base.GetHitDistance(p);
                    }
                    return Math.Abs(p.Y - lineY);
                }
        }
        // GetSelection returns only the five named values, all handled above, so this throw is not
        // reached by them.
        throw new ArgumentOutOfRangeException();
    }

    public override string ToString()
    {
        return EmbeddedStringLoader.Lookup(1805350931);
    }

    private Selection GetSelection(Point p)
    {
        int right = GetChartCoordinates().RightBottom.X;
        int top = 0;
        int bottom = GetChartCoordinates().ChartArea.Height;
        // Points outside the chart area never hit, even where a handle or the label lies there.
        if (p.X > right || p.Y < top || p.Y > bottom)
        {
            return Selection.NONE;
        }
        if (p.Y >= _firstRect.Y && p.Y <= _firstRect.Y + _firstRect.Height && p.X >= _firstRect.X && p.X <= _firstRect.X + _firstRect.Width)
        {
            return Selection.FirstRect;
        }
        if (p.Y >= _secondRect.Y && p.Y <= _secondRect.Y + _secondRect.Height && p.X >= _secondRect.X && p.X <= _secondRect.X + _secondRect.Width)
        {
            return Selection.SecondRect;
        }
        if (p.Y >= _thirdRect.Y && p.Y <= _thirdRect.Y + _thirdRect.Height && p.X >= _thirdRect.X && p.X <= _thirdRect.X + _thirdRect.Width)
        {
            return Selection.ThirdRect;
        }
        if (p.Y >= _labelRect.Y && p.Y <= _labelRect.Y + _labelRect.Height && p.X >= _labelRect.X && p.X <= _labelRect.X + _labelRect.Width)
        {
            return Selection.Line;
        }
        // The band test accepts points whose y lies between y1 and y2 and that are within 10
        // pixels vertically of the line. A horizontal segment (y1 == y2) matches only on its exact
        // row.
        if (p.Y >= Math.Min(_y1, _y2) && p.Y <= Math.Max(_y1, _y2) && Math.Abs(_lineSlope * p.X + _lineOffset - p.Y) <= 10.0)
        {
            return Selection.Line;
        }
        return Selection.NONE;
    }

    private void UpdateStatistics()
    {
        try
        {
            // Delta and volume are reset because the loop below adds to them.
            _delta = 0m;
            _volume = 0m;
            // Ticks are the price difference rounded to an integer, using the same value for
            // display, the tick count and PnL.
            _ticks = Convert.ToInt32(Math.Abs(FirstPrice - SecondPrice));
            _ticksText = FormatPrice(_ticks);
            // The count includes both end bars, so positions 10 and 14 give 5.
            _barsCount = Math.Abs(SecondPos - FirstPos) + 1;
            CandlesStore candles = GetChartSource().Candles;
            lock (candles.SyncRoot)
            {
                // Both ends are clamped into [0, Count-1] and ordered, so a reversed drag or a
                // point off the loaded range still sums a valid span; e.g. FirstPos 120, SecondPos
                // -5, Count 100 gives startIndex 0, endIndex 99. With no candles both become 0.
                int startIndex = Math.Max(0, Math.Min(candles.Count - 1, Math.Min(FirstPos, SecondPos)));
                int endIndex = Math.Max(0, Math.Min(candles.Count - 1, Math.Max(FirstPos, SecondPos)));
                // Duration runs from the start of the earlier candle to the last time of the later
                // one. It is TimeSpan.MinValue when the store has no candles.
                _duration = (candles.HasCandles ? (candles[endIndex].LastTime - candles[startIndex].BeginTime) : TimeSpan.MinValue);
                for (int index = startIndex; index <= endIndex; index++)
                {
                    if (index < candles.Count && index >= 0)
                    {
                        Candle candle = candles[index];
                        _delta += candle.Delta;
                        _volume += candle.Volume;
                    }
                }
            }
            // With a zero first price the percent change is not recomputed and keeps its previous
            // value. For example, 200 to 210 gives 5.
            if (FirstPrice != 0.0)
            {
                _priceChangePercent = 100.0 * (SecondPrice - FirstPrice) / FirstPrice;
            }
        }
        catch (Exception ex)
        {
            // Failures are logged at debug level and swallowed, so statistics set before the
            // failure stay in place.
            LoggerHelper.LogDebug(this, ex.Message);
        }
    }
}
