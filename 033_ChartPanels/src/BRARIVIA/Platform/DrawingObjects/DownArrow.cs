/*
 * A chart drawing object that marks one bar and price with a filled downward arrow whose tip sits
 * just below the anchor point. While IsUnderCursor is set it is not drawn, and the first left
 * click fixes its anchor at the candle and price under the mouse. Each render recomputes
 * _rectangle, and hit tests, cursor choice, selection toggling and dragging all read that
 * rectangle. FirstPos, _firstTime, Price, size and color are serialized, and on reattachment the
 * bar index is rebuilt from the stored time.
 */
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

[DataContract]
[ChartKind(1)]
[MarketKind(0)]
public sealed class DownArrow : DrawingObject
{
    private Rectangle _rectangle;
    private int _size = 15;
    private RenderControlMouseEventArgs _mouseDown;
    private System.Drawing.Color _color = System.Drawing.Color.Gray;

    [DataMember]
    public int FirstPos = -1;
    [DataMember]
    public DateTime _firstTime;
    [DataMember]
    public double Price;

    public DownArrow(ChartViewModel drawingStorage) : base(drawingStorage) => folderPath = EmbeddedStringLoader.Lookup(1805321907);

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
        
        _rectangle = Rectangle.Empty;
        var x = GetChartCoordinates().GetXByBar(FirstPos, false);
        var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false);
        
        // Nothing is drawn when the anchor falls outside the chart area, and _rectangle stays
        // empty.
        if (y < 0 || y > GetChartCoordinates().ChartArea.Height || x > GetChartCoordinates().RightBottom.X)
            return;
        if (x < 0)
            return;
        
        // For Sizee 15: third is 5, center is 5*3/5 = 3 and SK is 10-6 = 4. The rectangle then
        // spans x-5..x+5 and y-10..y+5. Sizes 1 and 2 make third 0, so the polygon collapses to a
        // point.
        var sizePartThird = Sizee/3;
        var sizePartCenter = sizePartThird*3/5;
        var sizePartSK = 2 * sizePartThird - 2 * sizePartCenter;
        _rectangle = new Rectangle(x-sizePartThird,y-2*sizePartThird, sizePartThird*2,sizePartThird*3);
        
        // The polygon runs from the tip at y+third to the right wing at y, up the right side of
        // the shaft to y-2*third, across the shaft (SK wide), down its left side and out to the
        // left wing. In the size-15 example the wings span x±5 and the shaft spans x±2.
        var points = new Point[7];
        points[0] = new Point(x,y+sizePartThird);
        points[1] = new Point(x+sizePartThird,y);
        points[2] = new Point(points[1].X-sizePartCenter,y);
        points[3] = new Point(points[2].X,y-2*sizePartThird);
        points[4] = new Point(points[3].X-sizePartSK,points[3].Y);
        points[5] = new Point(points[4].X,points[2].Y);
        points[6] = new Point(points[5].X-sizePartCenter,points[2].Y);
        
        context.FillPolygon(_color, points);
        if (Selected)
        {
            context.DrawRectangle(new RenderPen(_color, 2), _rectangle);
        }
        
        if (MouseOver && !Selected)
        {
            context.DrawRectangle(new RenderPen(System.Drawing.Color.FromArgb(100, _color.R, _color.G, _color.B)), _rectangle);
        }
    }

    public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
    {
        return HandleDoubleClick(e);
    }

    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    {
        if (_rectangle.IsEmpty)
            return false;
        // A hit is anywhere inside the last drawn rectangle grown by 3 pixels on every side.
        if (e.Y >= _rectangle.Y - 3 && e.Y <= _rectangle.Y + _rectangle.Height + 3 && e.X >= _rectangle.X - 3 && e.X <= _rectangle.X + _rectangle.Width + 3)
            return true;

        return false;
    }

    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        // The scale at this click is kept so that OnChartAttached can rescale Price if the chart
        // scale differs later.
        _lastScale = GetChartParameters().ChartScale;
        if (e.Button == MouseButtons.Left)
        {
            if (IsUnderCursor)
            {
                // Placement is refused, and the arrow stays under the cursor, when the click lands
                // on a panel found at that point.
                if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null) 
                    return false;
                IsUnderCursor = false;
                Price = GetChartParameters().CurrentPriceBelowMouse;
                FirstPos = GetChartParameters().CurrentCandle;
                _firstTime = GetBarTime(FirstPos, false);
                return true;
            }
        }
        else if (e.Button == MouseButtons.Right)
        {
            if (HandleDoubleClick(e))
                return true;
        }
        return false;
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        if (IsUnderCursor)
            return StdCursor.SizeAll;
        if (Selected && IsDoubleClickHandled(e))
            return StdCursor.Hand;
        
        return base.GetCursor(e);
    }

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
            return false;

        if (IsUnderCursor)
            return true;
        
        _mouseDown = e;
        
        if (IsDoubleClickHandled(e) && Selected)
        {
            // A key that is pressed and being processed turns this drag into a creation, which
            // TryFinishCreation handles during the move.
            if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                isCreating = true;
            
            Pressed = true;
            return true;
        }
        
        // Pressing an unselected arrow claims the event but does not start a drag.
        if (IsDoubleClickHandled(e))
            return true;

        return base.ProcessMouseDown(e);
    }


    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        // Any object created during the press gets the same mouse-up before the arrow handles it.
        lastCreated?.ProcessMouseUp(e);
        lastCreated = null;
        
        if (e.Button == MouseButtons.Middle)
            return false;

        var pressed = Pressed;
        Pressed = false;
        if (IsUnderCursor)
            return true;
        // Selection toggles only on a left release at exactly the pixel where the button went
        // down, inside the arrow. Any movement counts as a drag.
        if (e.Button == MouseButtons.Left && _mouseDown != null && _mouseDown.X == e.X && _mouseDown.Y == e.Y && IsDoubleClickHandled(e))
        {
            Selected = !Selected;
            return true;
        }
        
        // A finished drag still reports the event as handled.
        return pressed;
    }

    public override double GetHitDistance(Point p)
    {
        // The value -2 is returned while the arrow is still waiting to be placed.
        if (IsUnderCursor)
            return -2;
        
        double x = p.X;
        double y = p.Y;
        return GetDistance(x, y, _rectangle.X + _rectangle.Width / 2, _rectangle.Y + _rectangle.Height / 2);
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        var wasMouseOver = MouseOver;
        // The return value at the end tells the caller whether the hover state changed.
        MouseOver = IsDoubleClickHandled(e);

        if (Pressed)
        {
            if (TryFinishCreation(e)) return true;
            var bar = GetChartParameters().CurrentCandle;
            
            var price = GetValueAtMouse(e);
            // The bar and price under the mouse are passed by ref to FindNearestPoint, which may
            // adjust them before they become the new anchor.
            FindNearestPoint(ref price, ref bar);
            Price = price;
            FirstPos = bar;
            _firstTime = GetBarTime(FirstPos, false);
            return true;
        }
        
        return wasMouseOver != MouseOver;
    }

    public override void OnChartAttached(ChartViewModel storage)
    {
        base.OnChartAttached(storage);

        if (Panel == null)
        {
            // The bar index is recovered from the saved time, since indexes can differ between
            // chart loads.
            FirstPos = GetBarIndex(_firstTime);
            if (_lastScale != GetChartParameters().ChartScale)
            {
                // Price is multiplied by the old scale over the new one. For example, a _lastScale
                // of 100 and a current scale of 10 multiply Price by 10.
                var value = (double)_lastScale/(double)GetChartParameters().ChartScale;
                Price *= value;
                _lastScale = GetChartParameters().ChartScale;
            }
                
        }
    }

    public override string ToString() => EmbeddedStringLoader.Lookup(1805321866);
}
