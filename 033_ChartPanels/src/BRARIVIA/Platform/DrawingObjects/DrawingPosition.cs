/*
 * Draws and edits a long or short trade planner on a price chart: a box between two bars whose top
 * and bottom are the exit levels and whose middle line is the entry, with all three levels stored
 * in tick units (price divided by the chart step). Editor properties convert between ticks and
 * prices and write through the FirstPrice, SecondPrice and ThirdPrice setters. Those setters
 * update the cached distances and percentages, then call Refresh to rescan candles for the entry
 * fill and the first level touch; OnTickUpdate extends that scan for the newest candle. The mouse
 * handlers place the object on the first left click and then drag single handles or the whole box,
 * using the handle rectangles stored on each render. OnRender draws the fills, the labels with
 * risk figures, the touch area and the handle markers.
 */
namespace BRARIVIA.Platform.DrawingObjects;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using OBVENO.Indicators;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;

/// <summary>
/// Класс отображения позиций.
/// </summary>
[DataContract, ChartKind(1), MarketKind(0)]
public sealed class DrawingPosition:
        DrawingObject, INotifyPropertyChanged
{
    /// <summary>
    /// Список возможных значений выделенных областей.
    /// </summary>
    public enum Selection
    {
        /// <summary>
        /// Handle at the left end of the top level (FirstPrice); it is dragged vertically.
        /// </summary>
        FirstRect,
        /// <summary>
        /// Handle at the right end of the entry line (SecondPrice, SecondPos); it is dragged
        /// horizontally to move the right edge.
        /// </summary>
        SecondRect,
        /// <summary>
        /// Returned when the point hits no handle and falls outside the box.
        /// </summary>
        NONE,
        /// <summary>
        /// Body of the box between FirstPrice and ThirdPrice; dragging it shifts the whole object
        /// in time and price.
        /// </summary>
        Square,
        /// <summary>
        /// Handle at the left end of the bottom level (ThirdPrice); it is dragged vertically.
        /// </summary>
        ThirdRect,
        /// <summary>
        /// Handle at the left end of the entry line; dragging it moves both the left edge and the
        /// entry price.
        /// </summary>
        FourthRect
    }

    /// <summary>
    /// Dashed gray arrow drawn from the entry point to the price where the touch scan stopped.
    /// </summary>
    private readonly RenderPen _pen = new(Color.Gray)
    {
        CustomEndCap = new RenderAdjustableArrowCap(5, 5),
        DashStyle = DashStyle.Dash
    };
    /// <summary>
    /// Centers label text both ways inside its filled background rectangle.
    /// </summary>
    private readonly RenderStringFormat _format = new()
    {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center,
    };

    /// <summary>
    /// Translucent band fills, derived from the loss and profit colors by LossColor and ProfitColor
    /// and refreshed by AreaOpacity. _longColor starts with the same RGB as _slColor, and
    /// _shortColor starts with the same RGB as _tpSlAreaColor.
    /// </summary>
    private Color _longColor = Color.FromArgb(80, 230, 43, 36);
    private Color _shortColor = Color.FromArgb(80, 0, 96, 88);
    /// <summary>
    /// Bar index of the left edge; -1 means the object has not been placed yet, and Refresh does
    /// nothing while it is negative.
    /// </summary>
    private int _firstPos = -1;
    /// <summary>
    /// Text color shared by every label; FontColor exposes it.
    /// </summary>
    private Color _tpColor = Color.White;
    /// <summary>
    /// Opaque background of the stop label and of a losing info box.
    /// </summary>
    private Color _slColor = Color.FromArgb(255, 230, 43, 36);

    /// <summary>
    /// Serialized so that an element pressed at save time is restored with it; ProcessMouseUp
    /// resets it to NONE.
    /// </summary>
    [DataMember]
    private Selection _pressedElement = Selection.NONE;
    /// <summary>
    /// Opaque background of the target label and of a winning info box; ProfitColor exposes it.
    /// </summary>
    private Color _tpSlAreaColor = Color.FromArgb(255, 0, 96, 88);
    /// <summary>
    /// Transparency level for both band fills, kept in 0..10 by AreaOpacity.
    /// </summary>
    private int _areaTransparency = 9;
    private FontSetting _fontSetting = new() { FontFamily = EmbeddedStringLoader.Lookup(1805325100), Size = 10 };
    /// <summary>
    /// Account size and risk percent used only for the label figures; with the defaults, the money
    /// at risk is 10000 * 2 * 0.01 = 200.
    /// </summary>
    private decimal _accountSize = 10000;
    private decimal _risk = 2;

    public DrawingPosition(ChartViewModel chart, bool longPosition) : base(chart)
    {
        // LongPosition must be set before folderPath, because the folder is chosen by direction.
        LongPosition = longPosition;
        folderPath = LongPosition ? EmbeddedStringLoader.Lookup(1805320564) : EmbeddedStringLoader.Lookup(1805320342);
    }

    #region DataMember

    /// <summary>
    /// Цвет заливки выигрышной части на графике.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "ProfitColor", GroupName = "Visualization")]
    public System.Windows.Media.Color ProfitColor
    {
        // Returns the opaque label color, not the translucent band fill.
        get => _tpSlAreaColor.To();
        set
        {
            _tpSlAreaColor = value.To();
            // The band fill is rebuilt from the new color at the current transparency, so later
            // AreaOpacity changes keep this hue.
            _shortColor = value.SetTransparencyLevel(_areaTransparency);
        }
    }

    /// <summary>
    /// Цвет заливки проигрышной части на графике.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "LossColor", GroupName = "Visualization")]
    public System.Windows.Media.Color LossColor
    {
        // Returns the opaque stop label color.
        get => _slColor.To();
        set
        {
            _slColor = value.To();
            // Same pattern as ProfitColor, but this rebuilds _longColor, which fills the loss side
            // of the box.
            _longColor = value.SetTransparencyLevel(_areaTransparency);
        }
    }

    /// <summary>
    /// Прозрачность области на графике от 0 до 10.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "AreaTransparency", GroupName = "Visualization")]
    public int AreaOpacity
    {
        get => _areaTransparency;

        set
        {
            // Out-of-range input is clamped, not rejected: 15 becomes 10 and -3 becomes 0.
            _areaTransparency = Math.Min(Math.Max(value, 0), 10);
            // Both fills are re-derived from their current values, so their hues stay and only the
            // transparency changes.
            _shortColor = _shortColor.SetTransparencyLevel(_areaTransparency);
            _longColor = _longColor.SetTransparencyLevel(_areaTransparency);
        }
    }

    /// <summary>
    /// Шрифт текста на графике.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "Font", GroupName = "Visualization")]
    public FontSetting Font { get => _fontSetting; set => _fontSetting = value; }

    /// <summary>
    /// Цвет текста на графике.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "Visualization")]
    public System.Windows.Media.Color FontColor
    {
        get => _tpColor.Convert();
        set => _tpColor = value.Convert();
    }


    /// <summary>
    /// Размер счета.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "AccountSize", GroupName = "Settings")]
    [Range(0.0000001, 10000000)]
    public decimal AccountSize { get => _accountSize; set => _accountSize = value; }


    /// <summary>
    /// Процент риска от 0 до 100.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "RiskPercent", GroupName = "Settings")]
    [Range(0.0000001, 100)]
    public decimal Risk { get => _risk; set => _risk = value; }

    #endregion DataMember

    #region Properties

    /// <summary>
    /// Цена открытия позиции (второй элемент).
    /// </summary>
    [PostValueMode(Attributes.Editors.PostValueModes.OnLostFocus)]
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "OpenPrice", GroupName = "Settings")]
    [ChartProperty]
    public decimal OpenPrice
    {
        // Converts the entry level from ticks to price: 1000 ticks with a step of 0.25 gives 250.
        get => (decimal)(SecondPrice * GetChartParameters().Step);
        set
        {
            // The entry is capped one tick below the top level and then raised to at least one
            // tick above the bottom level, so the Max wins if the two levels are closer than two
            // ticks. Example: First 1020, Third 980, step 0.25, value 260 gives 1040, which is
            // capped to 1019 and stays 1019. Unlike the price setters below, the tick value is not
            // rounded.
            SecondPrice = Math.Min(FirstPrice - 1, (double)value / GetChartParameters().Step);
            SecondPrice = Math.Max(SecondPrice, ThirdPrice + 1);
        }
    }

    /// <summary>
    /// Тейк профит в тиках.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "TicksOption", GroupName = "ProfitTarget")]
    [Range(1, 10000000)]
    [ChartProperty]
    public int ProfitTicks
    {
        // Takes the gap between the entry and the target level, truncated to whole ticks; the
        // target is above the entry for long and below it for short.
        get => LongPosition
            ? (int)(FirstPrice - SecondPrice)
            : (int)(SecondPrice - ThirdPrice);
        // Moves only the target level relative to the current entry; the entry and the stop stay
        // where they are.
        set
        {
            if (LongPosition)
                FirstPrice = SecondPrice + value;
            else
                ThirdPrice = SecondPrice - value;

            // The notification name comes from a lookup; listeners see only that name.
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805320529));
        }
    }

    /// <summary>
    /// Тейк профит в цене.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "Price", GroupName = "ProfitTarget")]
    [ChartProperty]
    public decimal ProfitPrice
    {
        // The target price is the top level times the step for long and the bottom level times the
        // step for short.
        get => LongPosition
            ? (decimal)(FirstPrice * GetChartParameters().Step)
            : (decimal)(ThirdPrice * GetChartParameters().Step);

        set
        {
            // The input is rounded to whole ticks and kept at least one tick past the entry.
            // Example for long, step 0.5, entry 200: a value of 99.7 gives 199.4, which rounds to
            // 199 and is raised to 201.
            if (LongPosition)
                FirstPrice = Math.Max(Math.Round((double)value / GetChartParameters().Step), SecondPrice + 1);
            else
                ThirdPrice = Math.Min(Math.Round((double)value / GetChartParameters().Step), SecondPrice - 1);

            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805320487));
        }
    }

    /// <summary>
    /// Стоп лосс в тиках.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "TicksOption", GroupName = "StopLoss")]
    [Range(1, 10000000)]
    [ChartProperty]
    public int StopTicks
    {
        // Stop distance in whole ticks: the entry minus the bottom level for long, the top level
        // minus the entry for short.
        get => LongPosition
            ? (int)(SecondPrice - ThirdPrice)
            : (int)(FirstPrice - SecondPrice);

        // Moves only the stop level relative to the current entry.
        set
        {
            if (LongPosition)
                ThirdPrice = SecondPrice - value;
            else
                FirstPrice = SecondPrice + value;

            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805320501));
        }
    }

    /// <summary>
    /// Стоп лосс в цене.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = "Price", GroupName = "StopLoss")]
    [ChartProperty]
    public decimal StopPrice
    {
        // The stop price is the bottom level for long and the top level for short, converted back
        // with the step.
        get => LongPosition
            ? (decimal)(ThirdPrice * GetChartParameters().Step)
            : (decimal)(FirstPrice * GetChartParameters().Step);

        set
        {
            // Mirrors ProfitPrice: the value is rounded to ticks and kept at least one tick on the
            // stop side of the entry.
            if (LongPosition)
                ThirdPrice = Math.Min(Math.Round((double)value / GetChartParameters().Step), SecondPrice - 1);
            else
                FirstPrice = Math.Max(Math.Round((double)value / GetChartParameters().Step), SecondPrice + 1);

            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805320453));
        }
    }

    /// <summary>
    /// Первый элемент позиции.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public double FirstPrice { get => _firstPrice;
        // The top level is the target for long and the stop for short, so only the matching
        // distance and percentage are recomputed.
        set
        {
            _firstPrice = value;
            if (LongPosition)
            {
                _profitDistance = value - SecondPrice; // Profit
                // The percentage is relative to the entry in ticks: a distance of 20 at entry 1000
                // gives 2.
                _profitPercent = 100 * _profitDistance / SecondPrice;
            }
            else
            {
                _stopDistance = value - SecondPrice; // Stop
                _stopPercent = 100 * _stopDistance / SecondPrice;
            }

            // Every level or position change rescans the candles, so the touch area always matches
            // the current geometry.
            Refresh();
        }
    }

    /// <summary>
    /// Индекс первого элемента на графике.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public int FirstPos
    {
        get => _firstPos;
        // Moving an edge changes which candles are scanned, so Refresh runs here too.
        set
        {
            _firstPos = value;
            Refresh();
        }
    }

    /// <summary>
    /// Второй элемент позиции.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public double SecondPrice { get => _secondPrice;
        set
        {
            // The entry affects both distances, so both distances and both percentages are
            // recomputed here, using the current top and bottom levels.
            _secondPrice = value;
            if (LongPosition)
            {
                _profitDistance = FirstPrice - value; // Profit
                _stopDistance = value - ThirdPrice; // Stop
            }
            else
            {
                _profitDistance = value - ThirdPrice; // Profit
                _stopDistance = FirstPrice - value; // Stop
            }

            _profitPercent = 100 * _profitDistance / SecondPrice;

            _stopPercent = 100 * _stopDistance / SecondPrice;
            Refresh();
        }
    }

    /// <summary>
    /// Индекс второго элемента на графике.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public int SecondPos { get => _secondPos;
        // The right edge bounds the candle scan in Refresh.
        set
        {
            _secondPos = value;
            Refresh();
        }
    }

    /// <summary>
    /// Третий (последний) элемент позиции.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public double ThirdPrice { get => _thirdPrice;
        set
        {
            // The bottom level is the stop for long and the target for short.
            _thirdPrice = value;
            if (!LongPosition)
            {
                _profitDistance = SecondPrice - value; // Profit
                _profitPercent = 100 * _profitDistance / SecondPrice;
            }
            else
            {
                _stopDistance = SecondPrice - value; // Stop
                _stopPercent = 100 * _stopDistance / SecondPrice;
            }
            // When all three levels are assigned in a row, the last setter leaves every distance
            // consistent, because each setter recomputes the part that depends on it.
            Refresh();
        }
    }

    /// <summary>
    /// Первый временной маркер на графике.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public DateTime FirstTime { get => _firstTime; set => _firstTime = value; }

    /// <summary>
    /// Второй временной маркер на графике.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public DateTime SecondTime { get => _lastTime; set => _lastTime = value; }

    /// <summary>
    /// Определяет что это лонг (покупка) позиция.
    /// </summary>
    [DataMember]
    [Browsable(false), ChartProperty]
    public bool LongPosition { get; private set; }

    #endregion

    #region Fields

    // Самая новая свеча, которая может коснуться TP/SL
    private int _endShiftTpSlArea;
    /// <summary>
    /// Tick price where the tracked move stops: the level that was touched, or the close of the
    /// last scanned candle; -1 after a reset with no entry fill.
    /// </summary>
    private double _areaTouchPrice;
    private double _firstPrice;
    /// <summary>
    /// Last pointer position, used to notice when the pointer crosses the box boundary and to
    /// decide whether labels are shown.
    /// </summary>
    private Point _lastMouseLocation;
    private double _stopPercent;
    /// <summary>
    /// Distances in ticks between the entry and each exit level, together with their percentages of
    /// the entry; they are kept current by the level setters and read by the label code.
    /// </summary>
    private double _stopDistance;
    /// <summary>
    /// Index of the first candle whose range contains the entry price, or -1 when no candle in the
    /// span reached it.
    /// </summary>
    private int _shiftStopLossArea;
    /// <summary>
    /// Reference point for body dragging; each move applies only the change since the previous
    /// sample and then updates this point.
    /// </summary>
    private int _lastMouseCandleIndex;
    /// <summary>
    /// Mouse-down arguments, compared with mouse-up to detect a click that did not move.
    /// </summary>
    private RenderControlMouseEventArgs? _pressedElementMouseEvenArg;
    private double _mousePriceDown;
    private double _profitPercent;
    private double _profitDistance;
    /// <summary>
    /// Handle hit areas from the last render; they stay default-empty until the first render, so
    /// handles cannot be hit before it.
    /// </summary>
    private Rectangle _firstRect;
    private Rectangle _secondRect;
    private Rectangle _thirdRect;
    private Rectangle _fourthRect;
    private int _secondPos;
    private double _secondPrice;
    private double _thirdPrice;
    private DateTime _firstTime;
    private DateTime _lastTime;
    /// <summary>
    /// Backing delegate for PropertyChanged.
    /// </summary>
    PropertyChangedEventHandler? _event;
    #endregion Fields

    #region Events

    /// <summary>
    /// Событие уведомляющее что свойство объекта изменилось.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged { add => _event += value; remove => _event -= value; }

    #endregion Events

    #region Methods

    /// <summary>
    /// Процесс обработки нового тика.
    /// </summary>
    /// <param name="ticks">Обновленный список тиков.</param>
    public override void OnTickUpdate(List<OBVENO.Types.Tick> ticks)
    {
        // Extends the Refresh scan to the newest candle without rescanning the whole span.
        var lastIndex = ChartCore.Candles.Count - 1;
        // Nothing changes when the right edge ends before the newest candle, because that candle
        // lies outside the span.
        if (SecondPos < lastIndex)
            return;

        // The result is frozen once an earlier candle touched a level: the stop index is set, it
        // is not the newest candle, and the recorded price sits at or beyond a level.
        if (_endShiftTpSlArea != -1
            && _endShiftTpSlArea != lastIndex
            && (_areaTouchPrice >= FirstPrice
                || _areaTouchPrice <= ThirdPrice))
            return;

        var lastCandle = ChartCore.Candles.LastCandle;
        // No entry fill has been recorded yet: the newest candle must lie inside the span and its
        // range must contain the entry before tracking starts there.
        if (_shiftStopLossArea == -1)
        {
            if (FirstPos > lastIndex
                || SecondPrice > lastCandle.High
                || SecondPrice < lastCandle.Low)
                return;
            _shiftStopLossArea = lastIndex;
        }

        // The same level order as in Refresh applies, so the stop wins when one candle reaches
        // both levels. Long with levels 120/100/90 and a candle from 85 to 125 records 90.
        if (lastCandle.Low <= ThirdPrice
            || lastCandle.High >= FirstPrice)
        {
            _endShiftTpSlArea = lastIndex;
            _areaTouchPrice = LongPosition
                ? (lastCandle.Low <= ThirdPrice ? ThirdPrice : FirstPrice)
                : (lastCandle.High >= FirstPrice ? FirstPrice : ThirdPrice);
            return;
        }

        // No touch yet, so the area runs to the newest candle and ends at its close.
        _endShiftTpSlArea = lastIndex;
        _areaTouchPrice = lastCandle.Close;
    }

    /// <summary>
    /// Окончательная отрисовка.
    /// </summary>
    /// <param name="context">
    /// Контекст отрисовки.
    /// </param>
    protected override void OnRender(RenderContext context)
    {
        // While the object is still waiting for its placing click, nothing is drawn.
        if (IsUnderCursor)
            return;

        var x = GetChartCoordinates().GetXByBar(FirstPos);
        var xr = GetChartCoordinates().GetXByBar(SecondPos);
        // Tick levels are rounded to whole ticks before they are mapped to pixels; y is the top
        // level, yc the entry and yl the bottom level.
        var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice));
        var yc = GetChartCoordinates().GetYByPrice(Convert.ToInt32(SecondPrice));
        var yl = GetChartCoordinates().GetYByPrice(Convert.ToInt32(ThirdPrice));
        var right = GetChartCoordinates().Region.Right;
        var bottom = GetChartCoordinates().Region.Bottom;
        // The order matters: RenderTakeProfitZone stores the handle rectangles that
        // RenderStopLossZone then outlines in the same frame.
        RenderTakeProfitZone(context, x, xr, y, yc, yl);
        RenderStopLossZone(context, right, bottom, x, xr, y, yl, yc);
    }


    /// <summary>
    /// Обработка нажатий кнопок мышки.
    /// </summary>
    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        // Records the scale the prices were set under, so OnChartAttached can rescale them later.
        _lastScale = GetChartParameters().ChartScale;
        if (e.Button == MouseButtons.Left
            && IsUnderCursor)
        {
            // The first placement uses 10% of the visible price range and 10% of the visible bar
            // count. Prices 1000..1200 give 20 ticks above and below the pointer price; bars
            // 100..200 give a width of 10 bars.
            var delta = Math.Round((GetChartParameters().HigherPrice - GetChartParameters().LowerPrice) * 0.1);
            var deltaCandles = (int)Math.Round((GetChartParameters().LastVisibleBar - GetChartParameters().FirstVisibleBar) * 0.1);
            // Cleared first so that later clicks go to the normal editing path.
            IsUnderCursor = false;
            FirstPos = GetChartParameters().CurrentCandle;
            SecondPos = GetChartParameters().CurrentCandle + deltaCandles;
            FirstTime = GetBarTime(FirstPos, false);
            SecondTime = GetBarTime(SecondPos, false);
            // The top level is set before the entry, and its setter works with the old entry; the
            // next two setters recompute every distance, so the final values are consistent.
            FirstPrice = GetChartParameters().CurrentPriceBelowMouse + delta;
            SecondPrice = GetChartParameters().CurrentPriceBelowMouse;
            ThirdPrice = GetChartParameters().CurrentPriceBelowMouse - delta;
            // Set as the absolute product of the top-to-entry tick gap and the bar span: 20 ticks
            // over 10 bars gives 200.
            hitTolerance = Math.Abs((FirstPrice - SecondPrice) * (FirstPos - SecondPos));
            return true;
        }

        // A right click is passed to HandleDoubleClick, and only its result is returned.
        return e.Button == MouseButtons.Right
               && HandleDoubleClick(e);
    }

    public override void OnChartAttached(ChartViewModel chartCore)
    {
        ChartCore = chartCore;

        // Without a panel, a change of chart scale is applied by multiplying the stored levels by
        // old scale / new scale: from 2 to 4 the ratio is 0.5, so level 200 becomes 100.
        if (Panel == null)
        {
            if (_lastScale != GetChartParameters().ChartScale)
            {
                var scaleRatio = (double)_lastScale / GetChartParameters().ChartScale;
                FirstPrice *= scaleRatio;
                SecondPrice *= scaleRatio;
                ThirdPrice *= scaleRatio;
                _lastScale = GetChartParameters().ChartScale;
            }
        }

        // Bar indices are recomputed from the saved times, because indices from another chart may
        // point at different bars; the position setters then run Refresh.
        FirstPos = GetBarIndex(FirstTime);
        SecondPos = GetBarIndex(SecondTime);
        hitTolerance = Math.Abs((FirstPrice - SecondPrice) * (FirstPos - SecondPos));
    }

    /// <summary>
    /// Обработка перемещения мышки на графике.
    /// </summary>
    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        // The previous hover state is kept so that the method can report whether hovering changed.
        var mouseOver = MouseOver;
        MouseOver = IsDoubleClickHandled(e);

        // Crossing the box edge in either direction shows or hides the labels, so it is reported
        // at once; no drag step is applied on that event.
        if (IsInsideArea(e.Location)
            && !IsInsideArea(_lastMouseLocation)
            || !IsInsideArea(e.Location)
            && IsInsideArea(_lastMouseLocation))
        {
            _lastMouseLocation = e.Location;
            return true;
        }

        _lastMouseLocation = e.Location;
        if (_pressedElement != Selection.NONE)
        {
            // A drag that completes object creation ends the drag here.
            if (TryFinishCreation(e))
            {
                _pressedElement = Selection.NONE;
                return true;
            }

            if (_pressedElement == Selection.FirstRect)
            {
                // The top level follows the pointer but stays at least one tick above the entry.
                FirstPrice = Math.Max(GetChartParameters().CurrentPriceBelowMouse, SecondPrice + 1);
                return true;
            }

            if (_pressedElement == Selection.SecondRect)
            {
                // The right edge stays at least one bar right of the left edge, and its time is
                // stored for reattachment.
                SecondPos = Math.Max(GetChartParameters().CurrentCandle, FirstPos + 1);
                SecondTime = GetBarTime(SecondPos, false);
                return true;
            }

            if (_pressedElement == Selection.ThirdRect)
            {
                // The bottom level follows the pointer but stays at least one tick below the
                // entry.
                ThirdPrice = Math.Min(GetChartParameters().CurrentPriceBelowMouse, SecondPrice - 1);
                return true;
            }

            if (_pressedElement == Selection.FourthRect)
            {
                // The left edge stays at least one bar before the right edge. The entry is capped
                // below the top level first and then raised above the bottom level, as in
                // OpenPrice.
                FirstPos = Math.Min(GetChartParameters().CurrentCandle, SecondPos - 1);
                FirstTime = GetBarTime(FirstPos, false);
                SecondPrice = Math.Min(GetChartParameters().CurrentPriceBelowMouse, FirstPrice - 1);
                SecondPrice = Math.Max(SecondPrice, ThirdPrice + 1);
                return true;
            }

            if (_pressedElement == Selection.Square)
            {
                var price = GetChartParameters().CurrentPriceBelowMouse;
                // The change is measured from the previous sample. From price 100 at candle 50 to
                // price 103 at candle 52, delta is -3 and deltaCandles is -2, so both edges move
                // two bars right and all levels rise by 3 ticks.
                var delta = _mousePriceDown - price;
                var deltaCandles = _lastMouseCandleIndex - GetChartParameters().CurrentCandle;
                FirstPos -= deltaCandles;
                SecondPos -= deltaCandles;
                FirstPrice -= delta;
                SecondPrice -= delta;
                ThirdPrice -= delta;
                SecondTime = GetBarTime(SecondPos, false);
                FirstTime = GetBarTime(FirstPos, false);
                // Storing the new reference keeps the next move incremental instead of cumulative.
                _mousePriceDown = price;
                _lastMouseCandleIndex = GetChartParameters().CurrentCandle;
                return true;
            }
        }

        // Outside a drag, the result is true only when the hover state flipped.
        return mouseOver != MouseOver;
    }

    /// <summary>
    /// Определяет находится ли курсор мышки над объектом.
    /// </summary>
    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e) => GetSelectionAt(e.Location) != Selection.NONE;

    /// <summary>
    /// Обработка нажатия кнопки мышки.
    /// </summary>
    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        // Only the left button starts selection or a drag.
        if (e.Button != MouseButtons.Left)
            return false;

        // During placement the press is consumed, and ProcessMouseClick does the placing.
        if (IsUnderCursor)
            return true;

        // Stored even on a miss, so ProcessMouseUp can compare positions for click toggling.
        _pressedElementMouseEvenArg = e;

        if (IsDoubleClickHandled(e))
        {
            // A drag can start only on an object that is already selected; the first click on an
            // unselected object only selects it in ProcessMouseUp.
            if (Selected)
            {
                if (GetChartContext().GetPressedKey() != null
                    && GetChartContext().GetIsKeyProcessing())
                    isCreating = true;

                _pressedElement = GetSelectionAt(e.Location);
                _mousePriceDown = GetChartParameters().CurrentPriceBelowMouse;
                _lastMouseCandleIndex = GetChartParameters().CurrentCandle;
            }
        }

        return IsDoubleClickHandled(e)
               || _pressedElement != Selection.NONE;
    }

    /// <summary>
    /// Обработка отпускания кнопки мышки.
    /// </summary>
    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        // The forwarded mouse-up reaches lastCreated before the reference is cleared, for any
        // button.
        if (lastCreated != null)
            lastCreated.ProcessMouseUp(e);
        lastCreated = null;

        if (e.Button != MouseButtons.Left)
            return false;

        // The result reports whether a drag was in progress, and the drag always ends here.
        var result = _pressedElement != Selection.NONE;
        _pressedElement = Selection.NONE;

        if (_pressedElementMouseEvenArg == null)
            return result;

        // A release at exactly the mouse-down pixel over the object counts as a click and flips
        // selection; any movement in between prevents the toggle.
        if ( _pressedElementMouseEvenArg.X == e.X
             && _pressedElementMouseEvenArg.Y == e.Y
             && IsDoubleClickHandled(e))
        {
            Selected = !Selected;
            return true;
        }

        return result;
    }

    /// <summary>
    /// Определение типа курсора.
    /// </summary>
    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        // The cross cursor shows while the object waits for its placing click.
        if (IsUnderCursor)
            return StdCursor.Cross;

        if (Selected)
        {
            var element = GetSelectionAt(e.Location);
            // The cursor matches what a drag would do: the level handles move vertically, the
            // right edge moves horizontally, and the body and left entry handle move both ways.
            if (element is Selection.FirstRect or Selection.ThirdRect)
                return StdCursor.SizeNS;

            if (element == Selection.SecondRect)
                return StdCursor.SizeWE;

            if (element == Selection.Square
                || element == Selection.FourthRect)
                return StdCursor.SizeAll;
        }
        else if (MouseOver)
            return StdCursor.Cross;

        return base.GetCursor(e);
    }

    /// <summary>
    /// Определение дальности курсора до объекта на графике в пикселях.
    /// </summary>
    public override double GetHitDistance(Point point)
    {
        // A negative result marks a direct hit: -2 during placement and -1 on a handle.
        if (IsUnderCursor)
            return -2;

        var hitTest = GetSelectionAt(point);

        switch (hitTest)
        {
            case Selection.FirstRect:
            case Selection.SecondRect:
            case Selection.ThirdRect:
            case Selection.FourthRect:
                return -1;
            case Selection.Square:
                // For the body, the result is the pixel distance to the nearest of the four box
                // edges, with the top level as the upper edge and the bottom level as the lower
                // edge.
                var x = GetChartCoordinates().GetXByBar(FirstPos);
                var xr = GetChartCoordinates().GetXByBar(SecondPos);
                var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice));
                var yc = GetChartCoordinates().GetYByPrice(Convert.ToInt32(ThirdPrice));
                return Math.Min(Math.Min(Math.Abs(point.X - x), Math.Abs(point.X - xr)),
                    Math.Min(Math.Abs(point.Y - y), Math.Abs(point.Y - yc)));
            case Selection.NONE:
                return base.GetHitDistance(point);
            default:
                // Reached only for a value outside the enum.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override string ToString()
    {
        // Built from three looked-up pieces, with the middle one chosen by direction.
        return EmbeddedStringLoader.Lookup(1805320469) + (LongPosition ? EmbeddedStringLoader.Lookup(1805320688) : EmbeddedStringLoader.Lookup(1805320676)) + EmbeddedStringLoader.Lookup(1805320703);
    }

    #endregion

    #region Protected methods

    protected Selection GetSelectionAt(Point point)
    {
        var rb = GetChartCoordinates().RightBottom;
        var right = rb.X;
        var bottom = GetChartCoordinates().ChartArea.Height;
        // Points to the right of the plot or outside its height never hit, even if a stored
        // rectangle would contain them.
        if (point.X > right
            || point.Y < 0
            || point.Y > bottom)
            return Selection.NONE;

        // The handles are tested in a fixed order, so where rectangles overlap, the earlier handle
        // wins.
        if (_firstRect.Contains(point.X, point.Y))
            return Selection.FirstRect;

        if (_secondRect.Contains(point.X, point.Y))
            return Selection.SecondRect;

        if (_thirdRect.Contains(point.X, point.Y))
            return Selection.ThirdRect;

        if (_fourthRect.Contains(point.X, point.Y))
            return Selection.FourthRect;

        var x = GetChartCoordinates().GetXByBar(FirstPos);
        var xr = GetChartCoordinates().GetXByBar(SecondPos);
        var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice));
        var yc = GetChartCoordinates().GetYByPrice(Convert.ToInt32(ThirdPrice));
        // Min and Max make the body test work whatever the vertical direction of the price axis or
        // the order of the edges.
        if (point.Y >= Math.Min(y, yc) &&
            point.Y <= Math.Max(y, yc) &&
            point.X >= Math.Min(x, xr) &&
            point.X <= Math.Max(x, xr))
            return Selection.Square;

        return Selection.NONE;
    }

    /// <summary>
    /// Уведомление клиента о изменении свойства класса.
    /// </summary>
    protected void RaisePropertyChanged(string name)
    {
        // The delegate is copied before the null check, so an unsubscribe in between cannot leave
        // a null to invoke.
        var handler = _event;
        if (handler == null)
            return;
        var args = new PropertyChangedEventArgs(name);
        handler(this, args);
    }

    protected override DrawingObject CreateNewInstance()
    {
        // The arguments match the (ChartViewModel, bool) constructor, so the copy keeps this chart
        // and direction but none of the levels or positions.
        return (Activator.CreateInstance(GetType(), ChartCore, LongPosition) as DrawingObject)!;
    }

    #endregion Protected methods

    #region Private methods

    private void RenderStopLossZone(RenderContext context,
        int right,
        int bottom,
        int x,
        int xr,
        int y,
        int yl,
        int yc)
    {
        // Markers appear only when selected or hovered, and each one only when its anchor point
        // lies inside the visible region.
        if (Selected || MouseOver)
        {
            if (x < right
                && x >= 0
                && y >= 0
                && y <= bottom)
                RenderSelectionMarker(context, _firstRect);

            if (xr < right
                && xr >= 0
                && yc >= 0
                && yc <= bottom)
                RenderSelectionMarker(context, _secondRect);

            if (x < right
                && x >= 0
                && yc >= 0
                && yc <= bottom)
                RenderSelectionMarker(context, _fourthRect);

            if (x < right
                && x >= 0
                && yl >= 0
                && yl <= bottom)
                RenderSelectionMarker(context, _thirdRect);
        }
    }

    private void RenderTakeProfitZone(RenderContext context,
        int x,
        int xr,
        int y,
        int yc,
        int yl)
    {
        // zoneTp spans from the top level to the entry and zoneSl from the entry to the bottom
        // level; the fills swap by direction, so the profit-colored band is always on the target
        // side.
        var zoneTp = new Rectangle(x, y, xr - x, yc - y);
        var zoneSl = new Rectangle(x, yc, xr - x, yl - yc);
        context.FillRectangle(LongPosition
            ? _shortColor
            : _longColor, zoneTp);

        context.FillRectangle(LongPosition
            ? _longColor
            : _shortColor, zoneSl);

        // The labels show only while the last pointer position is inside the box or the object is
        // selected.
        if (IsInsideArea(_lastMouseLocation) || Selected)
        {
            var valueFormat = EmbeddedStringLoader.Lookup(1805320660);
            var separator = EmbeddedStringLoader.Lookup(1805320655);
            var xTpMid = x + (xr - x) / 2;
            // Tick distances are turned back into price distances with the step.
            var profitCurrentRectPrice = _profitDistance * GetChartParameters().Step;
            // Reward-to-risk ratio: 20 ticks of profit over 10 ticks of stop gives 2.
            var profitCurrentRectPers = _profitDistance / _stopDistance;
            // Money at risk is account times risk percent: 10000 at 2% gives 200.
            var risk = (double)(_accountSize * _risk) * 0.01;
            var profitText = Strings.Target + separator + profitCurrentRectPrice.ToString(valueFormat)
                             + EmbeddedStringLoader.Lookup(1805320608) + _profitPercent.ToString(valueFormat)
                             + EmbeddedStringLoader.Lookup(1805320617) + (_profitDistance * ChartCore.Parameters.ChartScale).ToString(valueFormat)
                             + EmbeddedStringLoader.Lookup(1805331792) + Strings.Amount + separator
                             + ((double)_accountSize + risk * profitCurrentRectPers).ToString(valueFormat);
            var formatTextProfit = context.MeasureString(profitText, Font.RenderObject);

            // For long, the target label sits above the top edge; for short, it sits below the
            // bottom edge, on the target side.
            var profitRect = LongPosition
                ? new Rectangle(xTpMid - formatTextProfit.Width / 2 - 5,
                    y - formatTextProfit.Height - 4,
                    formatTextProfit.Width + 10,
                    formatTextProfit.Height + 4)
                : new Rectangle(xTpMid - formatTextProfit.Width / 2 - 5, yl, formatTextProfit.Width + 10,
                    formatTextProfit.Height + 4);

            context.FillRectangle(_tpSlAreaColor, profitRect);
            context.DrawString(profitText, Font.RenderObject, _tpColor, profitRect, _format);

            var stopCurrentRectPrice = _stopDistance * GetChartParameters().Step;
            var lossText = Strings.Stop + separator + stopCurrentRectPrice.ToString(valueFormat)
                           + EmbeddedStringLoader.Lookup(1805320608) + _stopPercent.ToString(valueFormat)
                           + EmbeddedStringLoader.Lookup(1805320617) + (_stopDistance * ChartCore.Parameters.ChartScale).ToString(valueFormat)
                           + EmbeddedStringLoader.Lookup(1805331792) + Strings.Amount + separator
                           + ((double)_accountSize * (100 - (double)_risk) / 100).ToString(valueFormat);
            var formatTextLoss = context.MeasureString(lossText, Font.RenderObject);

            var lossRect = LongPosition
                ? new Rectangle(xTpMid - formatTextLoss.Width / 2 - 5,
                    yl,
                    formatTextLoss.Width + 10,
                    formatTextLoss.Height + 4)
                : new Rectangle(xTpMid - formatTextLoss.Width / 2 - 5,
                    y - formatTextLoss.Height - 4,
                    formatTextLoss.Width + 10,
                    formatTextLoss.Height + 4);

            context.FillRectangle(_slColor, lossRect);
            context.DrawString(lossText, Font.RenderObject, _tpColor, lossRect, _format);

            // With no entry fill the move is zero; otherwise it is signed so that a move toward
            // the target is positive.
            var delta = _shiftStopLossArea == -1
                ? 0
                : LongPosition
                    ? _areaTouchPrice - SecondPrice
                    : SecondPrice - _areaTouchPrice;
            var pl = delta * GetChartParameters().Step;
            // Quantity is money at risk over the stop cost. With risk 200, a stop of 10 ticks and
            // a tick cost of 5, it is 4, shown after division by the chart scale.
            var qty = risk / (_stopDistance * (double)GetChartParameters().Instrument.TickCost);
            // The trade counts as closed when the tracked price equals one of the levels within
            // 1e-5 ticks.
            var isClosed = Math.Abs(_areaTouchPrice - FirstPrice) < 1e-05
                           || Math.Abs(_areaTouchPrice - ThirdPrice) < 1e-05;
            var infoText = (isClosed ? Strings.ClosedPL : Strings.OpenPL)
                           + separator + pl.ToString(valueFormat) + EmbeddedStringLoader.Lookup(1805331792)
                           + Strings.Qty + separator + (qty / ChartCore.Parameters.ChartScale).ToString(valueFormat)
                           + Environment.NewLine + Strings.RiskProfitRatio + separator + profitCurrentRectPers.ToString(valueFormat);
            var infoSize = context.MeasureString(infoText, Font.RenderObject);
            // The info box sits just above the entry line and is centered on the box.
            var infoRect = new Rectangle(xTpMid - infoSize.Width / 2 - 5, yc - infoSize.Height - 2, infoSize.Width + 10,
                infoSize.Height + 4);

            // The box color follows the move: the profit color when ahead, the stop color when
            // behind, and gray when flat or not yet filled.
            var infoColor = delta > 0
                ? _tpSlAreaColor
                : delta < 0
                    ? _slColor
                    : Color.Gray;

            context.FillRectangle(infoColor, infoRect);
            context.DrawString(infoText, Font.RenderObject, _tpColor, infoRect, _format);
        }

        if (_shiftStopLossArea != -1)
        {
            var areaStart = GetChartCoordinates().GetXByBar(_shiftStopLossArea);
            // Without a touch, the area runs to the right edge or to the newest candle, whichever
            // comes first.
            var areaEnd = _endShiftTpSlArea == -1
                ? Math.Min(SecondPos, ChartCore.Candles.Count - 1)
                : _endShiftTpSlArea;
            var areaEndIndex = GetChartCoordinates().GetXByBar(areaEnd);
            var priceEndPoint = GetChartCoordinates().GetYByPrice(Convert.ToInt32(_areaTouchPrice));
            // The rectangle spans vertically between the entry line and the tracked price,
            // whichever is higher on screen.
            var areaSize = new Rectangle(areaStart, Math.Min(yc, priceEndPoint), areaEndIndex - areaStart,
                Math.Abs(yc - priceEndPoint));
            // The area uses the profit-side fill when the tracked price has moved in the trade's
            // favor.
            var areaColorMarker = LongPosition && SecondPrice < _areaTouchPrice
                   || !LongPosition && SecondPrice > _areaTouchPrice
                ? _shortColor
                : _longColor;
            context.FillRectangle(areaColorMarker, areaSize);
            context.DrawLine(_pen, areaStart, yc, areaEndIndex, priceEndPoint);
        }

        // The rectangles are stored for hit testing and marker drawing; they sit at the top-left
        // corner, the right end of the entry, the bottom-left corner and the left end of the
        // entry.
        _firstRect = GetHandleRect(x, y);
        _secondRect = GetHandleRect(xr, yc);
        _thirdRect = GetHandleRect(x, yl);
        _fourthRect = GetHandleRect(x, yc);
    }

    private bool IsInsideArea(Point position)
    {
        var x = GetChartCoordinates().GetXByBar(FirstPos);
        var xr = GetChartCoordinates().GetXByBar(SecondPos);
        var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice));
        var yc = GetChartCoordinates().GetYByPrice(Convert.ToInt32(ThirdPrice));
        // Unlike GetSelectionAt, this test has no Min or Max, so it expects the left edge before
        // the right edge and the top level above the bottom level on screen, the order that the
        // drag clamps maintain.
        return position.X >= x
               && position.X <= xr
               && position.Y >= y
               && position.Y <= yc;
    }

    private void Refresh()
    {
        // Runs only after placement and only with candles available; otherwise the previous
        // tracking state is kept.
        if (FirstPos < 0
            || SecondPos < 0
            || ChartCore == null)
            return;

        if (ChartCore?.Candles == null
            || !ChartCore.Candles.HasCandles)
            return;

        // Both markers are reset before the scan, so a failed search leaves them at -1.
        _endShiftTpSlArea = -1;
        _areaTouchPrice = -1;

        var fromIndex = Math.Max(0, FirstPos);
        // The scan is limited to existing candles; when the left edge lies past the last candle,
        // the range is empty and no fill is found.
        var toIndex = Math.Min(ChartCore.Candles.Count - 1, SecondPos);
        _shiftStopLossArea = -1;
        int i;
        for (i = fromIndex; i <= toIndex; i++)
        {
            var candle = ChartCore.Candles[i];
            // The entry counts as filled on the first candle whose range includes it.
            if (SecondPrice <= candle.High && SecondPrice >= candle.Low)
            {
                _shiftStopLossArea = i;
                break;
            }
        }

        //Если добрались до конца в поисках цены открытия, то и искать не нужно
        if (_shiftStopLossArea < 0)
            return;

        //Ищем есть ли текущем периоде касание
        var isTouched = false;
        // Start from the entry candle itself, so a bar that both fills the entry and reaches a
        // level counts as a touch. When one bar reaches both levels, the stop wins.
        for (var j = _shiftStopLossArea; j <= toIndex; j++)
        {
            var candle = ChartCore.Candles[j];
            // For long, the bottom level is the stop; for short, the top level is the stop.
            // Checking the stop condition first makes it win on a bar that reaches both levels.
            if (candle.Low <= ThirdPrice
                || candle.High >= FirstPrice)
            {
                _endShiftTpSlArea = j;
                _areaTouchPrice = LongPosition
                    ? (candle.Low <= ThirdPrice ? ThirdPrice : FirstPrice)
                    : (candle.High >= FirstPrice ? FirstPrice : ThirdPrice);
                isTouched = true;
                break;
            }
        }

        if (isTouched)
            return;

        // No touch: the area ends at the close of the last scanned candle, while the stop index
        // stays -1 so that rendering stretches to the current edge.
        _areaTouchPrice = ChartCore.Candles[toIndex].Close;
    }

    #endregion Private methods
}
