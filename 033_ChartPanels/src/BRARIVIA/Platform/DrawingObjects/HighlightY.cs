/*
 * Draws a horizontal band between two prices across the full chart width, with a translucent fill,
 * edge lines and three drag handles at the chart's horizontal middle: one on each edge and one
 * halfway between them. A first left click while the object is being placed fixes FirstPrice and
 * starts follow mode, where each mouse move copies the cursor price into SecondPrice until the
 * next left click. On a selected object, mouse-down records the part found by HitDetection and an
 * anchor price, and mouse moves then move one edge or shift both prices. OnRender caches the pixel
 * rows and handle rectangles that HitDetection reads, so hit tests reflect the last render.
 * Mouse-up outside follow mode reorders the prices so FirstPrice holds the smaller.
 */
using SyveFen;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Tools;
using Color = System.Drawing.Color;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using MediaColor = System.Windows.Media.Color;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using Utils.Common.Logging;

namespace BRARIVIA.Platform.DrawingObjects;

[DataContract]
[ChartKind(1)]
[MarketKind(0)]
public sealed class HighlightY : DrawingObject
{
    #region Fields

    /// <summary>
    /// True between the placing click and the next left click; while it is set, the cursor, hit
    /// distance and mouse-down handlers treat the object as still being placed.
    /// </summary>
    [DataMember] private bool _autoSetSecondPos;
    /// <summary>
    /// Price under the cursor at mouse-down or at the last middle-handle step; its difference to
    /// the current price is the shift applied to both prices.
    /// </summary>
    protected double DragAnchorPrice = 0.0;
    [DataMember] public double FirstPrice;
    /// <summary>
    /// Handle rectangles on the two edge rows, recomputed on every render pass that is not skipped.
    /// </summary>
    internal Rectangle FirstRectBounds;
    internal Rectangle SecondRectBounds;

    [DataMember] public double SecondPrice;
    /// <summary>
    /// Pixel rows of the two edges set by OnRender; DrawRectangle later clamps them to the chart
    /// height.
    /// </summary>
    internal int FirstPriceY, SecondPriceY;

    /// <summary>
    /// Default fill is RGB 59,59,254 with alpha 80; AreaColor and AreaOpacility pass it through
    /// SetTransparencyLevel.
    /// </summary>
    internal Color AreaFillColor = System.Drawing.Color.FromArgb(80, 59, 59, 254);

    internal Color LineColorValue = System.Drawing.Color.FromArgb(255, 59, 59, 254);

    /// <summary>
    /// Part grabbed at mouse-down; NONE means no drag is in progress, and every mouse-up except a
    /// middle-button one resets it.
    /// </summary>
    [DataMember]
    public Selection _pressedElement = Selection.NONE;

    /// <summary>
    /// Transparency level for the fill, kept in the range 0 to 10 by the property setter.
    /// </summary>
    private int _areaOpacility = 9;

    private DashStyle _dashStyle = DashStyle.Solid;

    private int _lineWidth = 1;

    private RenderControlMouseEventArgs _mouseListener;
    /// <summary>
    /// Middle handle at the average of the two edge rows; dragging it moves the whole band.
    /// </summary>
    internal Rectangle ThirdRectBounds;

    public bool ShowArea = true;

    #endregion

    #region Properties

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AreaColor), GroupName = "Visualization")]
    public MediaColor AreaColor
    {
        get => AreaFillColor.To();
        // The incoming color is passed through SetTransparencyLevel with the current level, so the
        // fill always uses the stored transparency level.
        set => AreaFillColor = value.SetTransparencyLevel(_areaOpacility);
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AreaTransparency), GroupName = "Visualization")]
    public int AreaOpacility
    {
        get => _areaOpacility;
        set
        {
            // Clamped to 0..10, so 15 becomes 10 and -3 becomes 0; the level is then reapplied to
            // the existing fill so the change shows without setting AreaColor again.
            _areaOpacility = Math.Min(Math.Max(value, 0), 10);
            AreaFillColor = AreaFillColor.SetTransparencyLevel(_areaOpacility);
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = "Visualization")]
    public MediaColor Color
    {
        get => LineColorValue.To();
        set => LineColorValue = value.To();
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Width), GroupName = "Visualization")]
    public int Width
    {
        get => _lineWidth;
        // Widths below 1 become 1, so the pen width is always at least 1.
        set => _lineWidth = Math.Max(value, 1);
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DashStyle), GroupName = "Visualization")]
    public DashStyle Style
    {
        get => _dashStyle;
        set
        {
            // Custom is mapped to Solid, so the stored style is never Custom.
            if (value == DashStyle.Custom)
                value = DashStyle.Solid;
            _dashStyle = value;
        }
    }

    #endregion

    #region Construcotrs

    public HighlightY(ChartViewModel chart) : base(chart)
    {
        folderPath = "[Highlight_Price]";
    }

    #endregion Construcotrs

    #region Methods

    protected override void OnRender(RenderContext context)
    {
        try
        {
            // Если нужно, рисуем панель инструментов над нашим объектом
            base.OnRender(context);
            // While the object is still being placed, only the base rendering runs.
            if (IsUnderCursor)
                return;

            // Расчитываем координаты
            var lowest = Convert.ToInt32(Math.Max(FirstPrice, SecondPrice));
            var highest = Convert.ToInt32(Math.Min(FirstPrice, SecondPrice));
            // Tick and range bars call GetYByPrice with true as the second argument and the
            // smaller price reduced by 1; other bar types pass false and the prices unchanged.
            if (GetChartParameters().BarsType == BarsType.Ticks || GetChartParameters().BarsType == BarsType.Range)
            {
                FirstPriceY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(highest - 1), true, false);
                SecondPriceY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(lowest), true, false);
            }
            else
            {
                FirstPriceY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(highest), false, false);
                SecondPriceY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(lowest), false, false);
            }

            var maxY = GetChartCoordinates().ChartArea.Height;
            // Nothing is drawn when both edges lie below the chart height or both above row 0; a
            // band crossing the area is still drawn.
            if (FirstPriceY > maxY && SecondPriceY > maxY)
                return;
            if (FirstPriceY < 0 && SecondPriceY < 0)
                return;

            // Handles are centred at half of the right-bottom X coordinate.
            var dx = GetChartCoordinates().RightBottom.X / 2;
            FirstRectBounds = GetHandleRect(dx, FirstPriceY);
            SecondRectBounds = GetHandleRect(dx, SecondPriceY);
            // Integer average of the edge rows, e.g. rows 40 and 120 put the middle handle at 80.
            ThirdRectBounds = GetHandleRect(dx, (SecondPriceY + FirstPriceY) / 2);

            // Заполняем прямоугольником
            DrawRectangle(context, maxY);

            // Рисуем прямоугольники
            DrawRectangles(context);
        }
        catch (Exception exception)
        {
            // Exceptions are logged instead of propagating out of OnRender.
            LoggerHelper.LogError(this, "#ERROR.13", exception, true);
        }
    }

    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        // Remembers the scale at click time so OnChartAttached can rescale prices if the chart
        // scale differs later.
        _lastScale = GetChartParameters().ChartScale;
        if (e.Button == MouseButtons.Left)
        {
            // The first left click while placing fixes FirstPrice at the cursor and starts follow
            // mode for SecondPrice.
            if (IsUnderCursor)
            {
                IsUnderCursor = false;

                FirstPrice = GetChartParameters().CurrentPriceBelowMouse;
                _autoSetSecondPos = true;

                hitTolerance = Math.Abs(FirstPrice - SecondPrice);
                return true;
            }
            
            // Any later left click ends follow mode, leaving SecondPrice at its last followed
            // value.
            hitTolerance = Math.Abs(FirstPrice - SecondPrice);
            _autoSetSecondPos = false;
        }
        else if (e.Button == MouseButtons.Right && HandleDoubleClick(e))
        {
            return true;
        }

        return false;
    }

    public override void OnChartAttached(ChartViewModel chart)
    {
        ChartCore = chart;

        if (Panel == null)
        {
            // Without a panel, prices are rescaled by old scale over new scale, e.g. old 100 and
            // new 4 give ratio 25, turning a price of 2 into 50.
            if (_lastScale != GetChartParameters().ChartScale)
            {
                var scaleRatio = (double) _lastScale / GetChartParameters().ChartScale;
                FirstPrice *= scaleRatio;
                SecondPrice *= scaleRatio;
                _lastScale = GetChartParameters().ChartScale;
            }
        }

        hitTolerance = Math.Abs(FirstPrice - SecondPrice);
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        var wasMouseOver = MouseOver;
        // MouseOver is recomputed from the hit test on every move; the final return reports only
        // whether it changed.
        MouseOver = IsDoubleClickHandled(e);

        //Пока объект создаётся - вторая цена следует за ценой под мышью
        if (_autoSetSecondPos)
        {
            SecondPrice = GetChartParameters().CurrentPriceBelowMouse;
            return true;
        }

        //Если нажати на что то, пытаемся что то с этим сделать
        if (_pressedElement != Selection.NONE)
        {
            // TryFinishCreation is tried first; when it succeeds, the drag ends.
            if (TryFinishCreation(e))
            {
                _pressedElement = Selection.NONE;
                return true;
            }
            else
            {
                double mouseBelowMouse;
                double dy;
                // The first handle and the strip near FirstPriceY both move FirstPrice to the
                // cursor price after FindNearestPoint adjusts it together with the bar index.
                if (_pressedElement == Selection.FirstRect || _pressedElement == Selection.Line)
                {
                    var currentBarIndex = GetChartParameters().CurrentBarBelowMouse;
                    mouseBelowMouse = GetChartParameters().CurrentPriceBelowMouse;
                    FindNearestPoint(ref mouseBelowMouse, ref currentBarIndex);

                    FirstPrice = mouseBelowMouse;
                    return true;
                }

                // The second handle and the strip near SecondPriceY move SecondPrice the same way.
                if (_pressedElement == Selection.SecondRect || _pressedElement == Selection.FourthRect)
                {
                    var currentBarIndex = GetChartParameters().CurrentBarBelowMouse;
                    dy = GetChartParameters().CurrentPriceBelowMouse;
                    FindNearestPoint(ref dy, ref currentBarIndex);

                    SecondPrice = dy;
                    return true;
                }

                if (_pressedElement == Selection.ThirdRect)
                {
                    var price = GetChartParameters().CurrentPriceBelowMouse;
                    // The middle handle shifts both prices without snapping: with anchor 100 and
                    // cursor at 97 the step is 3, both prices drop by 3, and the anchor becomes 97
                    // for the next move.
                    var step = DragAnchorPrice - price;

                    FirstPrice -= step;
                    SecondPrice -= step;

                    DragAnchorPrice = price;
                    return true;
                }
            }
        }

        return wasMouseOver != MouseOver;
    }

    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    {
        // True when the point hits any handle or either edge strip.
        return HitDetection(e.Location) != Selection.NONE;
    }

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
            return false;

        // While the object is being placed or in follow mode, a left press is consumed without
        // starting a drag.
        if (IsUnderCursor || _autoSetSecondPos)
        {
            return true;
        }


        // The press event is kept so mouse-up can recognise a press and release at the same pixel.
        if (!_autoSetSecondPos)
            _mouseListener = e;

        if (_autoSetSecondPos)
            return true;

        // A drag starts only on an already selected object; the grabbed part and the anchor price
        // are stored for ProcessMouseMove.
        if (IsDoubleClickHandled(e) && Selected)
        {
            // isCreating is set only when a pressed key is reported and key processing is active.
            if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                isCreating = true;

            _pressedElement = HitDetection(e.Location);
            DragAnchorPrice = GetChartParameters().CurrentPriceBelowMouse;
        }

        // Hits are consumed here and misses are passed to the base class.
        return IsDoubleClickHandled(e) ? true : base.ProcessMouseDown(e);
    }

    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        // A pending lastCreated object also receives this mouse-up, and the reference is then
        // cleared.
        if (lastCreated != null)
        {
            lastCreated.ProcessMouseUp(e);
        }

        lastCreated = null;

        // A middle-button release returns before the prices are reordered or the drag state is
        // cleared.
        if (e.Button == MouseButtons.Middle)
            return false;

        if (!_autoSetSecondPos)
        {
            // Reorders the prices so FirstPrice is the smaller, e.g. 105 and 98 become 98 and 105;
            // follow mode skips this, so the following edge stays SecondPrice.
            var dy = Math.Max(FirstPrice, SecondPrice);
            var dx = Math.Min(FirstPrice, SecondPrice);
            FirstPrice = dx;
            SecondPrice = dy;
        }

        var wasMouseCaptured = _pressedElement != Selection.NONE;
        _pressedElement = Selection.NONE;

        // A press and release at the same pixel on a handle or edge toggles selection.
        if (e.Button == MouseButtons.Left && _mouseListener != null && _mouseListener.X == e.X && _mouseListener.Y == e.Y && IsDoubleClickHandled(e))
        {
            Selected = !Selected;
            return true;
        }

        // Reports the event as handled while placing, in follow mode, or when a drag just ended.
        return IsUnderCursor || _autoSetSecondPos || wasMouseCaptured;
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        if (IsUnderCursor || _autoSetSecondPos)
            return StdCursor.SizeAll;

        if (Selected)
        {
            var selection = HitDetection(e.Location);
            // The middle handle gets SizeWE; the edge handles and edge strips get SizeNS.
            if (selection == Selection.ThirdRect)
                return StdCursor.SizeWE;

            if (selection is Selection.FirstRect or Selection.SecondRect or Selection.Line or Selection.FourthRect)
                return StdCursor.SizeNS;
        }
        else if (MouseOver)
        {
            return StdCursor.SizeAll;
        }


        return base.GetCursor(e);
    }

    public override double GetHitDistance(Point p)
    {
        // Returns -2 while placing or in follow mode, -1 on any handle, and otherwise the base
        // distance.
        if (IsUnderCursor || _autoSetSecondPos)
            return -2;

        switch (HitDetection(p))
        {
            case Selection.FirstRect:
                return -1;
            case Selection.SecondRect:
                return -1;
            case Selection.ThirdRect:
                return -1;
            case Selection.FourthRect:
                return -1;
            case Selection.NONE:
            case Selection.Line:
                return base.GetHitDistance(p);
            default:
                // All six Selection values have a case, so only a value outside the enum reaches
                // this throw.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The display text is looked up by numeric key.
    /// </summary>
    public override string ToString() => EmbeddedStringLoader.Lookup(1805321092);

    /// <summary>
    /// Fills the full chart width between the edge rows and draws each edge line only if that edge
    /// was within the chart height before clamping. With height 400, FirstPriceY 600 and
    /// SecondPriceY 350, FirstPriceY becomes 400, the fill spans rows 350 to 400, and only the line
    /// at 350 is drawn. Rows above 0 are not clamped.
    /// </summary>
    private void DrawRectangle(RenderContext context, int maxY)
    {
        // Определяем, видна ли нижняя граница
        var firtsAboveMaxY = FirstPriceY <= maxY;
        // Определяем, видна ли верхняя граница
        var secondAboveMaxY = SecondPriceY <= maxY;

        // Ограничиваем координаты высотой графика
        FirstPriceY = Math.Min(FirstPriceY, maxY);
        SecondPriceY = Math.Min(SecondPriceY, maxY);

        // Если они равны, то не рисуем ничего, т.к. объекту не видно
        if (FirstPriceY == SecondPriceY)
            return;

        // Инициализируем параметры прямоу
        var areaRectangle = new Rectangle(0, Math.Min(FirstPriceY, SecondPriceY), GetChartCoordinates().ChartArea.Width, Math.Abs(SecondPriceY - FirstPriceY));

        // Заполняем прямоугольник
        context.FillRectangle(AreaFillColor, areaRectangle);

        // Создаем перо для рисования линий между точками
        var p = new RenderPen(LineColorValue, _lineWidth) {DashStyle = Style};

        // Отрисовка линий прямоугольника
        if (secondAboveMaxY)
            context.DrawLine(p, areaRectangle.X, areaRectangle.Y, areaRectangle.X + areaRectangle.Width, areaRectangle.Y);
        // The line at the larger Y, which is bottom of the filled rectangle, is drawn only if
        // FirstPriceY was within the chart height.
        if (firtsAboveMaxY)
            context.DrawLine(p, areaRectangle.X, areaRectangle.Y + areaRectangle.Height, areaRectangle.X + areaRectangle.Width,
                areaRectangle.Y + areaRectangle.Height);
    }

    /// <summary>
    ///     Метод отвечает за отрисовку прямоугольников на границах объекта
    /// </summary>
    /// <param name="context"></param>
    private void DrawRectangles(RenderContext context)
    {
        // Если зажали объект или он находится в курсоре, то рисуем прямоугольники
        if (Selected || MouseOver || _autoSetSecondPos)
        {
            // Handles are drawn only while the band is selected, hovered or in follow mode.
            RenderSelectionMarker(context, FirstRectBounds);
            RenderSelectionMarker(context, SecondRectBounds);
            RenderSelectionMarker(context, ThirdRectBounds);
        }
    }

    /// <summary>
    /// Hit testing uses the cached rows and rectangles from the last render. Handles are checked
    /// first, in the order first, second, middle, so the first matching handle wins where they
    /// overlap; then rows within DefaultLabelHeight of FirstPriceY give Line, and rows within
    /// DefaultLabelHeight of SecondPriceY give FourthRect.
    /// </summary>
    private Selection HitDetection(Point p)
    {
        //Border
        var width = GetChartCoordinates().RightBottom.X;

        var min = 0;
        var max = GetChartCoordinates().ChartArea.Height;
        // Points right of the right-bottom X or outside rows 0 to the chart height never hit.
        if (p.X > width || p.Y < min || p.Y > max)
            return Selection.NONE;


        if (p.Y >= FirstRectBounds.Y && p.Y <= FirstRectBounds.Y + FirstRectBounds.Height && p.X >= FirstRectBounds.X && p.X <= FirstRectBounds.X + FirstRectBounds.Width)
        {
            return Selection.FirstRect;
        }

        if (p.Y >= SecondRectBounds.Y && p.Y <= SecondRectBounds.Y + SecondRectBounds.Height && p.X >= SecondRectBounds.X &&
            p.X <= SecondRectBounds.X + SecondRectBounds.Width)
        {
            return Selection.SecondRect;
        }

        if (p.Y >= ThirdRectBounds.Y && p.Y <= ThirdRectBounds.Y + ThirdRectBounds.Height && p.X >= ThirdRectBounds.X && p.X <= ThirdRectBounds.X + ThirdRectBounds.Width)
        {
            return Selection.ThirdRect;
        }

        if (Math.Abs(p.Y - FirstPriceY) < DefaultLabelHeight)
            return Selection.Line;

        if (Math.Abs(p.Y - SecondPriceY) < DefaultLabelHeight)
            return Selection.FourthRect;

        return Selection.NONE;
    }

    /// <summary>
    ///     Элементы для перемещения
    /// </summary>
    public enum Selection
    {
        FirstRect,
        SecondRect,
        NONE,
        /// <summary>
        /// Line is the strip around FirstPriceY and FourthRect the strip around SecondPriceY, both
        /// outside the handles.
        /// </summary>
        Line,
        ThirdRect,
        FourthRect
    }

    #endregion
}
