/*
 * Draws a Fibonacci-style extension from three anchors, each a bar position, a price and a bar
 * time, which the user places with three left clicks counted in Clicks. While Clicks is below 3,
 * mouse moves carry the unplaced anchors with the cursor. After that, a mouse down on a selected
 * object picks a handle or the first leg, and later moves drag it. OnRender stores screen
 * coordinates and handle rectangles in fields that RenderBackground, MouseOverSelection and
 * GetHitDistance read. RenderBackground also sets the line coefficients k and h.
 */
namespace BRARIVIA.Platform.DrawingObjects;

using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Rendering;

using System;
using Size = System.Drawing.Size;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Runtime.Serialization;

[DataContract]
[ChartKind(1)]
[MarketKind(0)]
sealed class FiboExtensions : FiboRetracement
{
    #region Fields

    /// <summary>
    /// These are the slope and intercept of the first leg in screen pixels (y = k·x + h), set in
    /// RenderBackground and read by hit-testing.
    /// </summary>
    double k = 0;
    double h = 0;
    /// <summary>
    /// Holds the candle index at the previous drag step; together with lastPrice it gives the
    /// baseline that a Line drag measures its movement from.
    /// </summary>
    int lastx = 0;
    /// <summary>
    /// Holds the last left press after placement, which ProcessMouseUp compares with the release
    /// point to tell a click from a drag.
    /// </summary>
    RenderControlMouseEventArgs MouseDownEventArgs;

    double lastPrice;

    Rectangle _firstRectSelect;
    Rectangle _secondRectSelect;
    Rectangle _thirdRectSelect;
    Rectangle _lineRectSelect;
    Rectangle _centerRectSelect;

    int x1;
    int x2;
    int x3;

    int y1;
    int y2;
    int y3;

    readonly Size selectRectSize = new(8, 8);

    [DataMember]
    public new int ThirdPos = -1;
    /// <summary>
    /// Counts placement clicks and is serialized, so a restored object with 3 or more skips every
    /// placement branch.
    /// </summary>
    [DataMember]
    public int Clicks;
    [DataMember]
    public double ThirdPrice;
    [DataMember]
    public DateTime ThirdTime;

    bool reverse;

    #endregion Fields

    public FiboExtensions(ChartViewModel chart) : base(chart) => folderPath = Strings.FiboExpansions;

    #region Properties

    [Display(ResourceType = typeof(Strings), GroupName = "Main", Name = nameof(Strings.FiboReverse))]
    [Browsable(false)]
    public bool Reverse
    {
        get => reverse;
        set => reverse = value;
    }
    #endregion Properties

    /// <summary>
    /// A click that FindPanel resolves to a panel is left unhandled. Each left click adds to
    /// Clicks; the first one, made while IsUnderCursor, stacks all three anchors on the candle and
    /// price under the mouse. A right click is passed to HandleDoubleClick.
    /// </summary>
    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        _lastScale = GetChartParameters().ChartScale;
        var group = GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType);
        if (group != null)
            return false;

        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            Clicks++;
            if (IsUnderCursor)
            {
                IsUnderCursor = false;
                FirstPos = SecondPos = ThirdPos = GetChartParameters().CurrentCandle;
                _firstTime = _secondTime = ThirdTime = GetBarTime(FirstPos, false);
                FirstPrice = SecondPrice = ThirdPrice = GetChartParameters().CurrentPriceBelowMouse;
                return true;
            }
        }
        else if (e.Button == System.Windows.Forms.MouseButtons.Right)
        {
            if (HandleDoubleClick(e))
                return true;
        }
        return false;
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        var previouslyOver = MouseOver;
        MouseOver = IsDoubleClickHandled(e);
        // During placement, after click 1 the second and third anchors follow the cursor together.
        // After click 2 only the third follows, and click 3 fixes it.
        if (Clicks < 3)
        {
            if (Clicks == 1)
            {
                var currentCandle = GetChartParameters().CurrentCandle;
                var secondPos = currentCandle;

                SecondPos = secondPos;
                ThirdPos = currentCandle;
                _secondTime = GetBarTime(SecondPos, false);
                SecondPrice = GetChartParameters().CurrentPriceBelowMouse;
                ThirdPrice = GetChartParameters().CurrentPriceBelowMouse;
            }
            else if (Clicks == 2)
            {
                ThirdPos = GetChartParameters().CurrentCandle;
                ThirdTime = GetBarTime(ThirdPos, false);
                ThirdPrice = GetChartParameters().CurrentPriceBelowMouse;
            }
        }
        // Dragging a handle moves one anchor to the cursor after FindNearestPoint, which may
        // adjust both the price and the position by ref. The anchor's time is then re-read from
        // its new bar.
        if (_pressedElement != Selection.NONE)
        {
            if (TryFinishCreation(e))
            {
                _pressedElement = Selection.NONE;
                return true;
            }
            if (_pressedElement == Selection.FirstRect)
            {
                var secondPos = GetChartParameters().CurrentCandle;
                double secondPrice = GetChartParameters().CurrentPriceBelowMouse;
                FindNearestPoint(ref secondPrice, ref secondPos);
                FirstPos = secondPos;
                _firstTime = GetBarTime(FirstPos, false);
                FirstPrice = secondPrice;
                return true;
            }
            else if (_pressedElement == Selection.SecondRect)
            {
                var secnondPos = GetChartParameters().CurrentCandle;
                double secondPrice = GetChartParameters().CurrentPriceBelowMouse;
                FindNearestPoint(ref secondPrice, ref secnondPos);
                SecondPos = secnondPos;
                _secondTime = GetBarTime(SecondPos, false);
                SecondPrice = secondPrice;
                return true;
            }
            else if (_pressedElement == Selection.ThirdRect)
            {
                var thirdPos = GetChartParameters().CurrentCandle;
                double thirdPrice = GetChartParameters().CurrentPriceBelowMouse;
                FindNearestPoint(ref thirdPrice, ref thirdPos);
                ThirdPos = thirdPos;
                ThirdTime = GetBarTime(ThirdPos, false);
                ThirdPrice = thirdPrice;
                return true;
            }
            else if (_pressedElement == Selection.Line)
            {
                var currentPrice = GetChartParameters().CurrentPriceBelowMouse;
                var moveToY = lastPrice - currentPrice;
                var moveDistanceX = lastx - GetChartParameters().CurrentCandle;

                FirstPos -= moveDistanceX;
                SecondPos -= moveDistanceX;
                FirstPrice -= moveToY;
                SecondPrice -= moveToY;
                ThirdPos -= moveDistanceX;
                ThirdPrice -= moveToY;
                ThirdTime = GetBarTime(ThirdPos, false);
                _secondTime = GetBarTime(SecondPos, false);
                _firstTime = GetBarTime(FirstPos, false);
                lastPrice = currentPrice;
                lastx = GetChartParameters().CurrentCandle;
                return true;
            }
        }
        // During placement every move asks for a repaint; afterwards only a change in hover state
        // does.
        if (Clicks < 3)
            return true;
        return !(previouslyOver == MouseOver);
    }

    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    => MouseOverSelection(e.Location) != Selection.NONE;

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        if (e.Button != System.Windows.Forms.MouseButtons.Left)
            return false;
        // Presses during placement are consumed without arming any drag.
        if (IsUnderCursor || Clicks < 3)
            return true;
        if (Clicks > 2)
            MouseDownEventArgs = e;
        else
            return true;
        // Drag state is armed only when the press hits a selected object. It records the element
        // under the mouse plus the starting candle and price that Line moves are measured from.
        if (IsDoubleClickHandled(e) && Selected)
        {
            if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                isCreating = true;
            _pressedElement = MouseOverSelection(e.Location);
            lastPrice = GetChartParameters().CurrentPriceBelowMouse;
            lastx = GetChartParameters().CurrentCandle;
        }
        if (IsDoubleClickHandled(e))
            return true;
        return base.ProcessMouseDown(e);
    }

    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        lastCreated?.ProcessMouseUp(e);
        lastCreated = null;

        // A middle release returns before _pressedElement is cleared, so it does not end a drag. A
        // left release on the object at exactly the press pixel toggles selection: a press at
        // (120, 40) released at (120, 41) does not.
        if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            return false;
        _pressedElement = Selection.NONE;
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            if (MouseDownEventArgs != null)
            {
                if (MouseDownEventArgs.X == e.X && MouseDownEventArgs.Y == e.Y)
                {
                    if (IsDoubleClickHandled(e))
                    {
                        Selected = !Selected;
                        return true;
                    }
                }
            }
        }
        if (Clicks < 3)
            return true;
        return base.ProcessMouseUp(e);
    }

    /// <summary>
    /// Bar positions are recomputed from the stored times through GetBarIndex. Without a panel, a
    /// change of chart scale multiplies each price by old/new: _lastScale 100 and a new scale of 10
    /// turn price 1.5 into 15.
    /// </summary>
    public override void OnChartAttached(ChartViewModel chart)
    {
        ChartCore = chart;
        FirstPos = GetBarIndex(_firstTime);
        SecondPos = GetBarIndex(_secondTime);
        ThirdPos = GetBarIndex(ThirdTime);

        if (Panel == null)
        {
            if (_lastScale != GetChartParameters().ChartScale)
            {
                var scaleRatio = (double)_lastScale / (double)GetChartParameters().ChartScale;

                FirstPrice *= scaleRatio;
                SecondPrice *= scaleRatio;
                ThirdPrice *= scaleRatio;
                _lastScale = GetChartParameters().ChartScale;
            }
        }
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        if (IsUnderCursor || Clicks < 3)
            return StdCursor.Cross;
        if (Selected)
        {
            var selection = MouseOverSelection(e.Location);
            if (selection == Selection.Line)
                return StdCursor.Hand;
            else if (selection == Selection.FirstRect || selection == Selection.SecondRect || selection == Selection.ThirdRect)
                return StdCursor.SizeAll;
        }
        else if (MouseOver)
            return StdCursor.Cross;
        return base.GetCursor(e);
    }

    /// <summary>
    /// Returns -2 during placement and -1 on an anchor handle. On the line, it returns the vertical
    /// pixel gap to y = k·x + h when that gap is within DefaultLabelHeight. MouseOverSelection
    /// yields only NONE, the three anchors and Line, so the default case is not reached from here.
    /// </summary>
    public override double GetHitDistance(Point p)
    {
        if (IsUnderCursor || Clicks < 3)
            return -2;

        Selection s = MouseOverSelection(p);

        switch (s)
        {
            case Selection.FirstRect:
            case Selection.SecondRect:
            case Selection.ThirdRect:
                return -1;
            case Selection.Line:
                var lineY = k * p.X + h;
                if (Math.Abs(lineY - p.Y) <= DefaultLabelHeight)
                    return Math.Abs(p.Y - lineY);
                return base.GetHitDistance(p);
            case Selection.NONE:
                return base.GetHitDistance(p);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    #region Rendering

    protected override void OnRender(RenderContext context)
    {
        if (IsUnderCursor)
            return;
        if (Clicks < 1)
            return;

        x1 = GetChartCoordinates().GetXByBar(FirstPos, false);
        x2 = GetChartCoordinates().GetXByBar(SecondPos, false);
        x3 = GetChartCoordinates().GetXByBar(ThirdPos, false);
        var rightBottomX = GetChartCoordinates().RightBottom.X;
        y1 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice), false, false);
        y2 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(SecondPrice), false, false);
        y3 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(ThirdPrice), false, false);

        var chartSizeY = GetChartCoordinates().ChartArea.Height;
        _firstRectSelect = GetHandleRect(x1, y1);
        _secondRectSelect = GetHandleRect(x2, y2);
        _thirdRectSelect = GetHandleRect(x3, y3);
        // The centre handle sits at the midpoint of the first leg: anchors at (100, 200) and (300,
        // 100) give (200, 150).
        _centerRectSelect = GetHandleRect((x1 + x2) / 2, (y1 + y2) / 2);

        RenderBackground(context, rightBottomX, chartSizeY);
        RenderTools(context, rightBottomX, chartSizeY);
    }

    public override string ToString()
    => Strings.FiboExpansions;

    void RenderTools(RenderContext context, int chartSizeX, int chartSizeY)
    {
        
        if (Selected || MouseOver || Clicks < 3)
        {
            if (x1 < chartSizeX && y1 >= 0 && y1 <= chartSizeY)
                RenderSelectionMarker(context, _firstRectSelect);
            if (x2 < chartSizeX && y2 >= 0 && y2 <= chartSizeY)
                RenderSelectionMarker(context, _secondRectSelect);
            if (x3 < chartSizeX && y3 >= 0 && y3 <= chartSizeY)
                RenderSelectionMarker(context, _thirdRectSelect);
            if ((x1 + x2) / 2 < chartSizeX && (y1 + y2) / 2 >= 0 && (y1 + y2) / 2 <= chartSizeY)
                RenderSelectionMarker(context, _centerRectSelect);
        }
    }

    void RenderBackground(RenderContext context, int chartSizeX, int chartSizeY)
    {
        // For anchors at (100, 200) and (300, 100), k = -100/200 = -0.5 and h = 200 + 50 = 250.
        // Equal X values give k 0 and h equal to y1, a horizontal line through the first anchor.
        k = x2 - x1 != 0 ? (double)(y2 - y1) / (x2 - x1) : 0;
        h = y1 - k * x1;// y1 = k _ x1 + h
        SizeF textSize = context.MeasureString(string.Empty, GetChartParameters().Settings.Axisfont);
        // Before the third anchor's X is compared with the right edge, it is shifted left by the
        // measured text width plus 5 px.
        if (x1 > chartSizeX && x2 > chartSizeX && x3 - textSize.Width - 5 > chartSizeX)
            return;
        if (x1 < 0 && x2 < 0 && x3 < 0)
            return;
        var pen = new RenderPen(lineColor, (float)lineWidth) { DashStyle = Style };
        context.DrawLine(pen, x1, y1, x2, y2);
        if (x3 - textSize.Width - 5 < chartSizeX)
            if (y3 < chartSizeY || y2 < chartSizeY)
                if (Clicks > 1)
                    context.DrawLine(pen, x2, y2, x3, y3);
        if (Clicks > 1)
        {
            // The first leg's bar and price spans are re-applied from the third anchor. First (10,
            // 100), Second (20, 130) and Third (25, 115) pass bars 25 to 35 and prices 145 and
            // 115.
            DrawRetracement(context, ThirdPos, ThirdPos + SecondPos - FirstPos, ThirdPrice + SecondPrice - FirstPrice, ThirdPrice, false);
        }
    }
    #endregion Rendering

    /// <summary>
    /// Checks run in order: chart bounds, the three anchor handles, the centre handle (reported as
    /// Line), then a band up to 10 px from the first leg, limited to the rows between y1 and y2.
    /// </summary>
    Selection MouseOverSelection(Point point)
    {
        var rightBottomX = GetChartCoordinates().RightBottom.X;
        var leftTopX = 0;
        var chartSizeY = GetChartCoordinates().ChartArea.Height;
        if (point.X > rightBottomX || point.Y < leftTopX || point.Y > chartSizeY)
            return Selection.NONE;

        if (point.Y >= _firstRectSelect.Y && point.Y <= _firstRectSelect.Y + _firstRectSelect.Height &&
            point.X >= _firstRectSelect.X && point.X <= _firstRectSelect.X + _firstRectSelect.Width)
            return Selection.FirstRect;
        if (point.Y >= _secondRectSelect.Y && point.Y <= _secondRectSelect.Y + _secondRectSelect.Height &&
                    point.X >= _secondRectSelect.X && point.X <= _secondRectSelect.X + _secondRectSelect.Width)
            return Selection.SecondRect;
        if (point.Y >= _thirdRectSelect.Y && point.Y <= _thirdRectSelect.Y + _thirdRectSelect.Height &&
                    point.X >= _thirdRectSelect.X && point.X <= _thirdRectSelect.X + _thirdRectSelect.Width)
            return Selection.ThirdRect;
        if (point.Y >= _centerRectSelect.Y && point.Y <= _centerRectSelect.Y + _centerRectSelect.Height &&
                    point.X >= _centerRectSelect.X && point.X <= _centerRectSelect.X + _centerRectSelect.Width)
            return Selection.Line;
        if (point.Y >= Math.Min(y1, y2) && point.Y <= Math.Max(y1, y2) && Math.Abs(k * point.X + h - point.Y) <= 10)
            return Selection.Line;
        return Selection.NONE;
    }
}
