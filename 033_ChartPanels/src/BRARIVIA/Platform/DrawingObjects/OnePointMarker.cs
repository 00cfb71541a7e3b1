using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Runtime.Serialization;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using MouseButtons = System.Windows.Forms.MouseButtons;
using WM = System.Windows.Media;

namespace BRARIVIA.Platform.DrawingObjects;

/// <summary>
/// A marker at one bar and price (the up arrow, the triangle): placed with a click, selected with a click on it,
/// dragged while selected, and kept on its bar and price when the chart reloads or rescales.
/// </summary>
[DataContract]
public abstract class OnePointMarker : DrawingObject
{
    private Rectangle _bounds;
    private int _size;
    private RenderControlMouseEventArgs _pressedAt;
    private System.Drawing.Color _color = System.Drawing.Color.Gray;

    [DataMember]
    public int FirstPos = -1;
    [DataMember]
    public DateTime _firstTime;
    [DataMember]
    public double Price;

    protected OnePointMarker(ChartViewModel chart, int size) : base(chart) => _size = size;

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Size), GroupName = nameof(Strings.Visualization))]
    [Range(1, 200)]
    public int Sizee
    {
        get => _size;
        set => _size = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Visualization))]
    public WM.Color Color
    {
        get => _color.To();
        set => _color = value.To();
    }

    protected override void OnRender(RenderContext context)
    {
        if (IsUnderCursor)
            return;

        _bounds = Rectangle.Empty;
        var coordinates = GetChartCoordinates();
        var x = coordinates.GetXByBar(FirstPos, false);
        var y = coordinates.GetYByPrice(Convert.ToInt32(Price), false);
        if (x < 0 || x > coordinates.RightBottom.X || y < 0 || y > coordinates.ChartArea.Height)
            return;

        _bounds = DrawShape(context, _color, x, y);

        if (Selected)
            context.DrawRectangle(new RenderPen(_color, 2), _bounds);
        else if (MouseOver)
            context.DrawRectangle(new RenderPen(System.Drawing.Color.FromArgb(100, _color.R, _color.G, _color.B)), _bounds);
    }

    public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e) => HandleDoubleClick(e);

    /// <summary>
    /// A hit is anywhere in the drawn box grown by 3 pixels on each side; a marker not drawn on
    /// screen has no box.
    /// </summary>
    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    {
        if (_bounds.IsEmpty)
            return false;
        var hit = _bounds;
        hit.Inflate(3, 3);
        return hit.Contains(e.X, e.Y);
    }

    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        _lastScale = GetChartParameters().ChartScale;
        if (e.Button == MouseButtons.Left && IsUnderCursor)
        {
            if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null)
                return false;

            IsUnderCursor = false;
            Price = GetChartParameters().CurrentPriceBelowMouse;
            FirstPos = GetChartParameters().CurrentCandle;
            _firstTime = GetBarTime(FirstPos, false);
            return true;
        }

        return e.Button == MouseButtons.Right && HandleDoubleClick(e);
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        if (IsUnderCursor)
            return StdCursor.Cross;
        if (Selected && IsDoubleClickHandled(e))
            return StdCursor.SizeAll;
        return base.GetCursor(e);
    }

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
            return false;
        if (IsUnderCursor)
            return true;

        _pressedAt = e;
        if (!IsDoubleClickHandled(e))
            return base.ProcessMouseDown(e);

        if (Selected)
        {
            if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                isCreating = true;
            Pressed = true;
        }
        return true;
    }

    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        lastCreated?.ProcessMouseUp(e);
        lastCreated = null;
        if (e.Button == MouseButtons.Middle)
            return false;

        var wasPressed = Pressed;
        Pressed = false;
        if (IsUnderCursor)
            return true;

        // Only a release on the pixel of the press toggles the selection; a drag leaves it.
        if (e.Button == MouseButtons.Left && _pressedAt != null && _pressedAt.X == e.X && _pressedAt.Y == e.Y && IsDoubleClickHandled(e))
        {
            Selected = !Selected;
            return true;
        }
        return wasPressed;
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        var wasOver = MouseOver;
        MouseOver = IsDoubleClickHandled(e);
        if (!Pressed)
            return wasOver != MouseOver;

        if (TryFinishCreation(e))
            return true;

        var bar = GetChartParameters().CurrentCandle;
        var price = GetValueAtMouse(e);
        FindNearestPoint(ref price, ref bar);
        Price = price;
        FirstPos = bar;
        _firstTime = GetBarTime(FirstPos, false);
        return true;
    }

    public override double GetHitDistance(Point p)
    {
        if (IsUnderCursor)
            return -2;
        return GetDistance(p.X, p.Y, _bounds.X + _bounds.Width / 2, _bounds.Y + _bounds.Height / 2);
    }

    /// <summary>
    /// Draws the marker at the point of its bar and price and gives back the box it takes.
    /// </summary>
    protected abstract Rectangle DrawShape(RenderContext context, System.Drawing.Color color, int x, int y);

    public override void OnChartAttached(ChartViewModel chart)
    {
        base.OnChartAttached(chart);
        if (Panel != null)
            return;

        // The bar comes back from its time, and the price follows a change of the chart's scale.
        FirstPos = GetBarIndex(_firstTime);
        if (_lastScale != GetChartParameters().ChartScale)
        {
            Price *= (double)_lastScale / GetChartParameters().ChartScale;
            _lastScale = GetChartParameters().ChartScale;
        }
    }

}
