/*
 * Draws a horizontal price line that starts at a stored bar and runs to the right across the
 * chart, building on HLine. The start bar is kept both as an index (FirstPos) and as a bar time
 * (_firstTime), and OnChartAttached rebuilds the index from the time. Placing sets default
 * styling, the panel under the mouse, the price and the start bar; dragging updates the price and
 * moves the start by the change in the current candle.
 */
using SyveFen;
using System;
using System.Runtime.Serialization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace BRARIVIA.Platform.DrawingObjects;

[DataContract]
[ChartKind(1)]
[MarketKind(0)]
public sealed class HorizontalRay : HLine
{
    /// <summary>
    /// Time of the start bar; it is persisted and used to rebuild FirstPos when the ray is attached
    /// to a chart.
    /// </summary>
    [DataMember] public DateTime _firstTime;

    /// <summary>
    /// Start bar index, -1 until the ray is placed.
    /// </summary>
    [DataMember]
    public int FirstPos = -1;

    public HorizontalRay()
    {
    }

    public HorizontalRay(ChartViewModel chart) : base(chart)
    {
        folderPath = "[Ray,_Price]";
    }

    protected override void OnRender(RenderContext context)
    {
        var firstXPos = GetChartCoordinates().GetXByBar(FirstPos, false);

        var xPos = firstXPos;
        var chartArea = GetChartCoordinates().ChartArea;
        // A ray starting right of the chart area is not drawn; a start left of the area is clamped
        // to X 0.
        if (xPos > chartArea.Width)
            return;

        if (firstXPos < 0)
            firstXPos = 0;
        DrawLine(context, firstXPos);
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        if (Pressed)
        {
            if (TryFinishCreation(e))
            {
                return true;
            }

            // The change in CurrentCandle since the last move is subtracted from FirstPos, e.g.
            // PressCandle 50 and current 48 give 2, moving FirstPos from 120 to 118.
            var dCandle = PressCandle - GetChartParameters().CurrentCandle;
            PressCandle = GetChartParameters().CurrentCandle;

            var index = GetChartParameters().CurrentBarBelowMouse;
            var currentCandle = GetValueAtMouse(e);
            FindNearestPoint(ref currentCandle, ref index);

            Price = currentCandle;
            FirstPos -= dCandle;
            _firstTime = GetBarTime(FirstPos, false);

            return true;
        }

        return base.ProcessMouseMove(e);
    }

    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        _lastScale = GetChartParameters().ChartScale;
        if (e.Button == MouseButtons.Left)
        {
            if (IsUnderCursor)
            {
                // The panel is looked up at the click point before placement ends.
                var panel = GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType);
                IsUnderCursor = false;

                Color = DefaultLineColor;
                Width = DefaultWidth;
                TextSize = DefaultTextSize;
                Style = DefaultStyle;
                Panel = panel;
                HidePrice = HidePrice;
                TextPos = TextPos;
                Price = GetValueAtMouse(e);
                FirstPos = GetChartParameters().CurrentCandle;
                _firstTime = GetBarTime(FirstPos, false);
                return true;
            }
        }
        else if (e.Button == MouseButtons.Right && HandleDoubleClick(e))
        {
            return true;
        }

        return false;
    }

    public override void OnChartAttached(ChartViewModel chart)
    {
        base.OnChartAttached(chart);

        // The index is rebuilt from the stored time, because bar indexes can differ between
        // charts.
        FirstPos = GetBarIndex(_firstTime);

        if (Panel == null)
        {
            if (_lastScale != GetChartParameters().ChartScale)
            {
                // Without a panel, the price is rescaled by old scale over new scale, e.g. 100
                // over 4 multiplies the price by 25.
                var dc = (double)_lastScale / GetChartParameters().ChartScale;
                Price *= dc;
                _lastScale = GetChartParameters().ChartScale;
            }
        }
    }

    public override string ToString() => EmbeddedStringLoader.Lookup(1805352040);
}
