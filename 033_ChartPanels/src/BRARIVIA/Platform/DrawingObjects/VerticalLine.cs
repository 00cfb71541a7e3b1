/*
 * A chart drawing that marks one bar with a vertical line. The bar index Pos and the saved _time
 * are kept in step: clicks and drags set Pos from the chart's current candle and derive _time from
 * it, and OnChartAttached rebuilds Pos from _time. OnRender stores the line's pixel X in
 * _cursorOveredXPos, and IsDoubleClickHandled and GetHitDistance hit-test against that stored
 * value, so hit tests follow the last render. Mouse down records the press, mouse move drags while
 * Pressed, and mouse up toggles selection when the pointer has not moved.
 */
namespace BRARIVIA.Platform.DrawingObjects;

using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using SyveFen;
using Rendering;
using Rendering.Control;
using Rendering.Context;
using Rendering.Tools;
using global::Utils.Common.Logging;

[DataContract]
[ChartKind(1)]
[MarketKind(0)]
public class VerticalLine : DrawingObject
{
    #region Properties

    /// <summary>
    /// Saved bar time; OnChartAttached converts it back into Pos through GetBarIndex.
    /// </summary>
    [DataMember]
    public DateTime _time;

    private Color _color = System.Drawing.Color.DodgerBlue;
    private int _width = 1;
    private DashStyle _style;
    /// <summary>
    /// Pixel X of the line from the last OnRender, or -1 when the bar was not in the visible
    /// region.
    /// </summary>
    private int _cursorOveredXPos;
    
    /// <summary>
    /// Bar index of the line; -1 until ProcessMouseClick, ProcessMouseMove or OnChartAttached sets
    /// it.
    /// </summary>
    [DataMember]
    public int Pos = -1;

    /// <summary>
    /// Arguments of the last left press, compared in ProcessMouseUp to tell a click at one point
    /// from a drag.
    /// </summary>
    private RenderControlMouseEventArgs _selectMouseEventArgs;
    private bool _expandOverSubCharts;

    #endregion

    #region Constructor

    public VerticalLine(ChartViewModel chart) 
        : base(chart)
    {
        this.folderPath = "Vertical Line";
    }

    #endregion

    #region Public properties

    [DataMember]
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Color", GroupName = "Visualization")]
    public System.Windows.Media.Color Color
    {
        get => _color.To();
        set => _color = value.To();
    }

    [DataMember]
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Width", GroupName = "Visualization")]
    public int Width
    {
        get => _width;
        // Values below 1 are raised to 1, so 0 or -3 both give a width of 1.
        set => _width = Math.Max(value, 1);
    }

    [DataMember]
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "DashStyle", GroupName = "Visualization")]
    public DashStyle Style
    {
        get => _style;
        set
        {
            // Custom is replaced with Solid, so Style is never Custom.
            if (value == DashStyle.Custom)
                value = DashStyle.Solid;
            _style = value;
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "ExtendOverSubCharts", GroupName = "Line")]
    public bool ExtendOverSubCharts
    {
        get => _expandOverSubCharts;
        set => _expandOverSubCharts = value;
    }

    #endregion

    #region Public methods

    public void SetColor(System.Windows.Media.Color color)
    {
        _color = color.To();
    }

    #endregion

    #region Override methods

    protected override void OnRender(RenderContext context)
    {
        // Nothing is drawn while IsUnderCursor is set; a left click in ProcessMouseClick clears
        // it.
        if (IsUnderCursor) 
            return;

        var clip = context.ClipBounds;

        // ResetClip below removes the caller's clip so the line can reach past the chart area, and
        // finally puts the saved clip back even when drawing throws.
        try
        { 
            var chartRectangle = GetChartCoordinates().ChartArea;
            var xOk = GetChartCoordinates().GetXByBarInTheVisibleRegion(Pos, false);
            _cursorOveredXPos = xOk;
            // -1 means the bar is outside the visible region; an X past the chart area's width is
            // skipped too.
            if (xOk == -1)
                return;
            if (xOk > chartRectangle.Width)
                return;
            // draw vertical line
            context.ResetClip();
            // With ExtendOverSubCharts the line runs down to RightBottom.Y; otherwise it stops at
            // the main chart area's height.
            int bottom = this.ExtendOverSubCharts ? GetChartCoordinates().RightBottom.Y : GetChartCoordinates().ChartArea.Height;

            // For volumetric bars with auto-transform on, the line becomes a filled rectangle one
            // bar wide, placed at the X that the call with true returns.
            if (GetChartParameters().BarsType == BarsType.Volumetric && GetChartParameters().Settings.AutoTransformVerticalLines)
            {
                xOk = GetChartCoordinates().GetXByBarInTheVisibleRegion(Pos, true);
                var rect = new Rectangle(xOk, 0, (int)GetChartParameters().BarsWidth, bottom);
                context.FillRectangle(_color, rect); 
            }
            else
                context.DrawLine(new RenderPen(_color, Width)
                {
                    DashStyle = Style
                }, xOk, 0, xOk, bottom);

            if (Selected || MouseOver)
            {
                // Handles sit at the top, middle and bottom of the chart area, even when the line
                // extends over sub charts.
                var topRect = GetHandleRect(xOk, 0);
                var bottomRect = GetHandleRect(xOk, chartRectangle.Height);
                var middleRect = GetHandleRect(xOk, chartRectangle.Height / 2);

                RenderSelectionMarker(context, topRect);
                RenderSelectionMarker(context, bottomRect);
                RenderSelectionMarker(context, middleRect);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Error in OnRender", ex, true);
        }
        finally
        {
            context.SetClip(clip);
        }
    }
    

    /// <summary>
    /// A left click places the line on the current candle only while IsUnderCursor is set. A right
    /// click goes to HandleDoubleClick. Exceptions are swallowed and give false.
    /// </summary>
    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        try
        {
            if (e.Button == RenderControlMouseButtons.Left)
            {
                if (IsUnderCursor == false)
                    return false;

                this.Pos = GetChartParameters().CurrentCandle;
                _time = GetBarTime(Pos, false);
                IsUnderCursor = false;

                return true;
            }

            if (e.Button == RenderControlMouseButtons.Right)
            {
                if (HandleDoubleClick(e))
                {
                    return true;
                }
            }
        }
        catch { }

        return false;
    }

    public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
    {
        return HandleDoubleClick(e);
    }

    /// <summary>
    /// A hit when the current candle is Pos or the pointer is within 10 px of the last rendered X,
    /// e.g. with the line at 200, X 205 hits (5 &lt; 10) and X 210 does not.
    /// </summary>
    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    {
        if (GetChartParameters().CurrentCandle == Pos)
            return true;

        if (Math.Abs(e.X - _cursorOveredXPos) < 10)
            return true;

        return false;
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        if (IsUnderCursor)
            return StdCursor.SizeWE;

        if (Selected && IsDoubleClickHandled(e))
            return StdCursor.NoMove2D;

        if (this.MouseOver && !this.Selected)
            return StdCursor.SizeWE;

        return base.GetCursor(e);
    }

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        if (e.Button != RenderControlMouseButtons.Left)
            return false;

        if (IsUnderCursor)
            return true;

        if (IsUnderCursor == false)
            _selectMouseEventArgs = e;
        else
            return true;

        // A hit on a selected line starts a drag by setting Pressed; isCreating is set only while
        // a key is pressed and being processed.
        if (IsDoubleClickHandled(e) && Selected)
        {
            if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                isCreating = true;

            Pressed = true;
            return true;
        }
            
        // A hit on an unselected line is consumed without starting a drag; selection toggles later
        // in ProcessMouseUp.
        if (IsDoubleClickHandled(e))
        {
            return true;
        }

        return base.ProcessMouseDown(e);
    }

    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        this.lastCreated?.ProcessMouseUp(e);
        this.lastCreated = null;

        if (e.Button == RenderControlMouseButtons.Middle)
            return false;

        // Pressed is read before it is reset, so the end of a drag still reports that a redraw is
        // needed.
        var redesignNeeded = base.Pressed;
        this.Pressed = false;

        if (e.Button == RenderControlMouseButtons.Left)
        {
            // Selection toggles only when the button comes up at exactly the pixel of the recorded
            // press and still hits the line.
            if (this._selectMouseEventArgs != null
                && _selectMouseEventArgs.X == e.X
                && _selectMouseEventArgs.Y == e.Y
                && IsDoubleClickHandled(e))
            {
                Selected = !Selected;
                return true;
            }
        }

        return redesignNeeded;
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        bool redesignNeeded = MouseOver;
        // MouseOver is recomputed on each move; outside a drag, true is returned only when it
        // changed.
        MouseOver = IsDoubleClickHandled(e);

        if (Pressed)
        {
            // While pressed, TryFinishCreation gets the move first; otherwise the line follows the
            // current candle and _time is refreshed.
            if (TryFinishCreation(e))
                return true;

            this.Pos = GetChartParameters().CurrentCandle;
            _time = GetBarTime(Pos, false);
            return true;
        }

        return redesignNeeded != MouseOver;
    }

    public override double GetHitDistance(Point cursorPosition)
    {
        // -2 while IsUnderCursor; otherwise the horizontal pixel gap, e.g. cursor at 195 and line
        // at 200 give 5.
        if (IsUnderCursor)
            return -2d;
        var range = Math.Abs(cursorPosition.X - _cursorOveredXPos);
        return range;
    }

    public override void OnChartAttached(ChartViewModel chart)
    {
        this.ChartCore = chart;
        // Pos is rebuilt from the saved _time, because a bar index only has meaning within the
        // attached chart.
        this.Pos = GetBarIndex(_time);
    }

    public override string ToString()
    {
        return "Vertical";
    }

    #endregion
}
