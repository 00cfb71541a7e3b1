#nullable disable
#pragma warning disable IDE1006

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using OBVENO.Indicators;
using OBVENO.Types;
using SyveFen;
using static SyveFen.ChartColorSettings;
using SyveFen.Chartingg;
using static SyveFen.Chartingg.ChartControl;
using SyveFen.Indicators.other;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Control;
using Utils.Common.Logging;

public sealed partial class ChartInputHandler
{
    /// <summary>
    /// Source of the trading context, coordinates, engine and parameters; the Get accessors below
    /// read through it on every call rather than keeping their own references.
    /// </summary>
    private readonly ChartViewModel viewModel;

    /// <summary>
    /// Key currently held down, or null after any key up or a fast-order reset; the wheel handler
    /// checks it for Shift and Key.System modifiers.
    /// </summary>
    private KeyEventArgs pressedKey;

    /// <summary>
    /// Arguments of the most recent press; the double-click handler measures the distance from this
    /// point to reject double clicks where the pointer moved.
    /// </summary>
    private RenderControlMouseEventArgs lastMouseDownArgs;

    /// <summary>
    /// Previous pointer location for horizontal drag deltas; reset on each press and moved to the
    /// current location after each drag step, so each step only applies the new movement.
    /// </summary>
    private Point lastMousePoint;

    /// <summary>
    /// Anchor for the bottom-axis zoom drag; it is moved to the current location after each applied
    /// zoom step, so the zoom is applied in increments.
    /// </summary>
    private Point zoomStartPoint;

    /// <summary>
    /// Anchor for splitter resizing and price-axis row-height drags; also advanced after each
    /// applied step, so each move only adds the newest pixel difference.
    /// </summary>
    private Point resizeStartPoint;

    /// <summary>
    /// Set to the model's defaultTemplate on a middle-button press; when its runtime type is
    /// BarStatistics the move handler updates the measured range, and any non-null value blocks the
    /// resize and axis-drag branches.
    /// </summary>
    private object dragObject;

    /// <summary>
    /// Drawing object that accepted the current press; it receives the move and release events and
    /// is cleared on release.
    /// </summary>
    private DrawingObject activeDrawingObject;

    /// <summary>
    /// Panel that accepted the press when no drawing object did; it gets the release and is then
    /// cleared.
    /// </summary>
    private IPanel activePanel;

    /// <summary>
    /// Region the left press landed in; Unknown means none. Reset on release and on double click,
    /// and it decides which drag branch the move handler runs.
    /// </summary>
    private SelectedObject selectedObject = SelectedObject.Unknown;

    /// <summary>
    /// Panel whose splitter was pressed; together with SelectedObject.Panel, pointer moves change
    /// its Height.
    /// </summary>
    private IPanel resizedPanel;

    /// <summary>
    /// Whether the last key down was consumed; ProcessKeyUp only passes the key up to the panels
    /// when this is true.
    /// </summary>
    private bool keyHandled;

    /// <summary>
    /// Written only by UpdateMouseCursor; ComputeMouseMoveAction takes no arguments and works on
    /// this location, so it sees the position last given to UpdateMouseCursor.
    /// </summary>
    private Point lastMouseLocation;

    /// <summary>
    /// Press location of a chart-area drag, or null when no such drag is running; the move handler
    /// derives price and offset shifts from it.
    /// </summary>
    private Point? verticalDragStart;

    /// <summary>
    /// LowerPrice at the start of the drag; the drag sets the price from this absolute start
    /// instead of adding per-move steps, so rounding does not accumulate.
    /// </summary>
    private int dragStartLowerPrice;

    /// <summary>
    /// AdditionalY (sub-row pixel shift) at the start of the drag, used with dragStartLowerPrice in
    /// the same absolute way.
    /// </summary>
    private int dragStartAdditionalY;

    /// <summary>
    /// Last arguments given to UpdateMousePosition; key and wheel handlers reuse them to refresh
    /// the cursor and to anchor Ctrl-wheel zooming at the pointer.
    /// </summary>
    private RenderControlMouseEventArgs currentMouseArgs;

    /// <summary>
    /// Bar index under the crosshair after clamping into the candle range.
    /// </summary>
    private int crosshairBarIndex;

    /// <summary>
    /// Number of bars between the last visible bar and the bar under the pointer; negative values
    /// mean the pointer is right of the last visible bar.
    /// </summary>
    private int rightBarOffset;

    /// <summary>
    /// True while the pointer is over a bar: rightBarOffset is non-negative and the bar index did
    /// not have to be clamped up from below zero.
    /// </summary>
    private bool mouseOverChartBar;

    /// <summary>
    /// True from a Ctrl key down until the next key up of any key; makes the wheel resize bars
    /// around the pointer and stops UpdateSelection from deselecting other objects.
    /// </summary>
    private bool isKeyProcessing;

    /// <summary>
    /// Panel under the pointer, set from outside; a double click raises panelIndicatorClicked for
    /// it.
    /// </summary>
    private IPanel hoveredPanel;

    private Indicator hoveredIndicator;

    /// <summary>
    /// Shared by all instances: carries instrument, feed, price multiplied by ChartScale, bar start
    /// time and the sending view model, so receivers can skip their own broadcasts.
    /// </summary>
    private static event Action<InstrumentFeed, SpreadSeries, int, DateTime, ChartViewModel> crosshairMoved;
    /// <summary>
    /// Private multicast events that callers reach through the Add and Remove methods; every raise
    /// uses ?.Invoke, so having no subscriber is allowed.
    /// </summary>
    private event Action<bool> fastOrderEntryToggled;
    private event Action<StdCursor> cursorChanged;
    private event Action<int> lastVisibleBarChanged;
    /// <summary>
    /// Raised with the kind of change so listeners can redraw only what changed; the constructor
    /// also subscribes to it.
    /// </summary>
    private event Action<ChartChangedArgs> chartChanged;
    /// <summary>
    /// Raised by ProcessMouseClick for a right-button click, with the pointer's pixel coordinates.
    /// </summary>
    private event Action<int, int> middleButtonClicked;
    /// <summary>
    /// Raised with a panel and an indicator: the panel's first indicator (or null) when its
    /// settings rectangle is clicked, or the hovered panel and indicator on double click.
    /// </summary>
    private event Action<IPanel, Indicator> panelIndicatorClicked;

    public ChartInputHandler(ChartViewModel viewModel)
    {
        this.viewModel = viewModel;
        // The static event now holds a reference to this instance; it keeps receiving other
        // charts' crosshair moves until DetachCrosshairHandler removes it.
        AddCrosshairMovedHandler(OnCrosshairMoved);
        // Stores every raised kind in lastChange; multicast delegates run in subscription order,
        // so this runs before handlers added later through AddChartChangedHandler.
        chartChanged += change => lastChange = change;
    }

    /// <summary>
    /// The accessors below read through viewModel on each call and add no caching of their own.
    /// </summary>
    private ChartTrader2 GetTrader()
    {
        return viewModel.tradingContext;
    }

    private ChartCoordinates GetCoordinates()
    {
        return viewModel.Coordinates;
    }

    private ChartModel GetModel()
    {
        return viewModel.Engine;
    }

    private ChartParameters GetParameters()
    {
        return viewModel.Parameters;
    }

    private CandlesStore GetCandles()
    {
        // Candle store of the engine; callers lock its SyncRoot when they index it.
        return GetModel().Candles;
    }

    public SelectedObject SelectedObject
    {
        get => selectedObject;
    }

    /// <summary>
    /// Static, so a handler added here receives crosshair moves from every chart instance, not just
    /// one.
    /// </summary>
    public static void AddCrosshairMovedHandler(Action<InstrumentFeed, SpreadSeries, int, DateTime, ChartViewModel> handler)
    {
        crosshairMoved += handler;
    }

    public static void RemoveCrosshairMovedHandler(Action<InstrumentFeed, SpreadSeries, int, DateTime, ChartViewModel> handler)
    {
        crosshairMoved -= handler;
    }

    public void AddFastOrderEntryToggledHandler(Action<bool> handler)
    {
        fastOrderEntryToggled += handler;
    }

    public void RemoveFastOrderEntryToggledHandler(Action<bool> handler)
    {
        fastOrderEntryToggled -= handler;
    }

    public void AddCursorChangedHandler(Action<StdCursor> handler)
    {
        cursorChanged += handler;
    }

    public void RemoveCursorChangedHandler(Action<StdCursor> handler)
    {
        cursorChanged -= handler;
    }

    public void AddLastVisibleBarChangedHandler(Action<int> handler)
    {
        lastVisibleBarChanged += handler;
    }

    public void RemoveLastVisibleBarChangedHandler(Action<int> handler)
    {
        lastVisibleBarChanged -= handler;
    }

    public void AddChartChangedHandler(Action<ChartChangedArgs> handler)
    {
        chartChanged += handler;
    }

    public void RemoveChartChangedHandler(Action<ChartChangedArgs> handler)
    {
        chartChanged -= handler;
    }

    public void AddMiddleButtonClickedHandler(Action<int, int> handler)
    {
        middleButtonClicked += handler;
    }

    public void RemoveMiddleButtonClickedHandler(Action<int, int> handler)
    {
        middleButtonClicked -= handler;
    }

    public void AddPanelIndicatorClickedHandler(Action<IPanel, Indicator> handler)
    {
        panelIndicatorClicked += handler;
    }

    public void RemovePanelIndicatorClickedHandler(Action<IPanel, Indicator> handler)
    {
        panelIndicatorClicked -= handler;
    }

    #region main
        /// <summary>
        /// Plain state accessors; the other handlers read and write the mouse-derived bar state and
        /// key state through them.
        /// </summary>
        public int GetCrosshairBarIndex()
        {
            return crosshairBarIndex;
        }
        
        public void SetCrosshairBarIndex(int value)
        {
            crosshairBarIndex = value;
        }
    
        public int GetRightBarOffset()
        {
            return rightBarOffset;
        }
        
        public void SetRightBarOffset(int value)
        {
            rightBarOffset = value;
        }
        
        public bool GetMouseOverChartBar()
        {
            return mouseOverChartBar;
        }
        
        public void SetMouseOverChartBar(bool value)
        {
            mouseOverChartBar = value;
        }
        
        public KeyEventArgs GetPressedKey()
        {
            return pressedKey;
        }
        
        /// <summary>
        /// Besides storing the key, pushes it into the coordinates object, so both see the same
        /// modifier state.
        /// </summary>
        public void UpdatePressedKey(KeyEventArgs value)
        {
            pressedKey = value;
            viewModel.Coordinates.SetPressedKey(pressedKey);
        }
        
        public bool GetIsKeyProcessing()
        {
            return isKeyProcessing;
        }
        
        public void SetIsKeyProcessing(bool value)
        {
            isKeyProcessing = value;
        }
        
        public IPanel GetHoveredPanel()
        {
            return hoveredPanel;
        }
        
        public void SetHoveredPanel(IPanel value)
        {
            hoveredPanel = value;
        }
        
        public Indicator GetHoveredIndicator()
        {
            return hoveredIndicator;
        }
        
        public void SetHoveredIndicator(Indicator value)
        {
            hoveredIndicator = value;
        }
    #endregion

    /// <summary>
    /// Clears the pressed key and the Ctrl flag on every key up, even for keys other than Ctrl.
    /// Returns false when the preceding key down was not handled; otherwise offers the key up to
    /// the panels and returns true in both cases.
    /// </summary>
    public bool ProcessKeyUp(
        KeyEventArgs e)
    {
        UpdatePressedKey(null);
        SetIsKeyProcessing(false);
        if (!keyHandled)
            return false;

        // Locks the panels list itself, the same object the other handlers lock before iterating
        // it.
        lock (GetModel().panels)
        {
            // When a panel consumes the key up, keyHandled stays true, so the next key up is
            // passed to the panels again.
            if (GetModel().panels.Any(z => z.ProcessKeyUp(e)))
                return true;
        }

        keyHandled = false;
        return true;
    }

    /// <summary>
    /// Escape first clears the history range, then panels get the key, and only when no panel
    /// consumes it do arrows, Up/Down, End and Home change the view. Returns whether the key was
    /// handled; after a logged exception it returns the value set before the throw.
    /// </summary>
    public bool ProcessKeyDown(KeyEventArgs e)
    {
        try
        {
            keyHandled = false;
            UpdatePressedKey(e);

            // Ctrl starts the modifier mode used by Ctrl-wheel zooming and UpdateSelection; it
            // ends at the next key up.
            if (e.Key is Key.LeftCtrl or Key.RightCtrl)
                SetIsKeyProcessing(true);

            if (e.Key == Key.Escape)
            {
                // -1 marks an unset endpoint; Escape only acts when at least one endpoint is set,
                // and it does not return, so panels still receive the key.
                if (GetModel().historyRange.Firspos > -1 || GetModel().historyRange.Secondpos > -1)
                {
                    GetModel().historyRange.Firspos = -1;
                    GetModel().historyRange.Secondpos = -1;
                    chartChanged?.Invoke(ChartChangedArgs.Statistics);
                    keyHandled = true;
                }
            }

            lock (GetModel().panels)
            {
                // Any stops at the first panel that returns true, so later panels never see the
                // key.
                if (GetModel().panels.Any(z => z.ProcessKeyDown(e)))
                {
                    keyHandled = true;
                    return true;
                }
            }

            if (e.Key is Key.Right or Key.Left)
            {
                // In linked mode the arrows shift both history-range endpoints by one bar and
                // clamp them to 0..Count-1. Example: Count 100, Firspos 99, Right gives 100,
                // clamped back to 99; with Count 0 the endpoints go to -1 and are then raised to
                // 0.
                if (GetParameters().LinkedWindowsMode == LinkedWindowsMode.Linked)
                {
                    if (e.Key == Key.Right)
                    {
                        GetModel().historyRange.Firspos++;
                        GetModel().historyRange.Secondpos++;
                    }
                    else
                    {
                        GetModel().historyRange.Firspos--;
                        GetModel().historyRange.Secondpos--;
                    }

                    if (GetModel().historyRange.Firspos >= GetCandles().Count)
                        GetModel().historyRange.Firspos = GetCandles().Count - 1;
                    if (GetModel().historyRange.Secondpos >= GetCandles().Count)
                        GetModel().historyRange.Secondpos = GetCandles().Count - 1;
                    if (GetModel().historyRange.Firspos < 0)
                        GetModel().historyRange.Firspos = 0;
                    if (GetModel().historyRange.Secondpos < 0)
                        GetModel().historyRange.Secondpos = 0;
                    GetModel().UpdateHistoryRange();
                    chartChanged?.Invoke(ChartChangedArgs.Scale);
                }
                else
                {
                    // Outside linked mode the view moves by one bar pitch; example BarsWidth 7 and
                    // spacing 2 move OffsetX by 9 px, and NormalizeOffset then turns whole bars
                    // into a LastVisibleBarNumber change.
                    GetParameters().OffsetX += (e.Key == Key.Right ? 1 : -1) * (int)(GetParameters().BarsWidth + GetParameters().SpacingBetweenBars);
                    NormalizeOffset();
                }

                // The bar under the pointer moved with the view, so the cursor is refreshed from
                // the last known mouse arguments.
                UpdateMouseCursor(currentMouseArgs);
                chartChanged?.Invoke(ChartChangedArgs.Scale);
                keyHandled = true;
            }
            else if (e.Key is Key.Up or Key.Down)
            {
                // Up/Down zoom vertically; any vertical zoom turns autoscale off so it does not
                // undo the new scale.
                GetParameters().IsAutoScaleDisabled = true;

                // Integer division of the level count: 200 levels give a 10 px step, and fewer
                // than 20 levels give 0, so the key then has no effect.
                int offset = (int)GetParameters().PriceLevelsCount / 20 * (e.Key == Key.Up ? 1 : -1);

                double newVisibleRowsCount = GetCoordinates().ChartArea.Height / GetParameters().RowsHeight;
                // Spreads the pixel step over all levels, and calcOffset is half the change in
                // visible rows, so the view stays centred. Example: RowsHeight 2, 200 levels, step
                // 10, height 500: rows 2.05, visible rows 250 then about 243.9, calcOffset
                // (int)-3.05 = -3, so LowerPrice rises by 3.
                double newRowsHeight =
                    ((GetParameters().RowsHeight * GetParameters().PriceLevelsCount) + offset) / GetParameters().PriceLevelsCount;
                int calcOffset = (int)((GetCoordinates().ChartArea.Height / newRowsHeight - newVisibleRowsCount) / 2);

                // Share of visible rows that the model's max-to-min index span covers, as a
                // percentage; shrinking (Down) is only applied while it exceeds 3, while Up is
                // always applied.
                double versa = ((GetModel().GetMaxIndex() - GetModel().GetMinIndex()) * 100d) / newVisibleRowsCount;

                if (versa > 3 || e.Key == Key.Up)
                {
                    // With a custom row height the height stays fixed, but LowerPrice is still
                    // shifted.
                    if (!GetParameters().ClusterSettings.CustomRowHeight.Enabled) GetParameters().RowsHeight = newRowsHeight;
                    GetParameters().IsAutoScaleDisabled = true;
                    GetParameters().LowerPrice -= calcOffset;
                }

                chartChanged?.Invoke(ChartChangedArgs.Scale);
                keyHandled = true;
            }
            else if (e.Key == Key.End)
            {
                // End jumps to the newest candle without forcing a re-centre of the price.
                ResetChartView(false);
                keyHandled = true;
            }else if(e.Key == Key.Home)
            {
                // Home sets the last visible bar to index 0 with zero offset, showing the start of
                // the history.
                GetParameters().LastVisibleBarNumber = 0;
                lastVisibleBarChanged?.Invoke(0);
                GetParameters().OffsetX = 0;
                chartChanged?.Invoke(ChartChangedArgs.Scale);
                keyHandled = true;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so a failing panel or parameter cannot break
            // the caller's key loop.
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }

        return keyHandled;
    }


    /// <summary>
    /// Clears key state as if all keys were released, then switches fast order entry off and
    /// notifies listeners only when it was on.
    /// </summary>
    public void ResetFastOrderEntry(EventArgs e)
    {
        SetIsKeyProcessing(false);
        UpdatePressedKey(null);

        if (GetTrader().FastOrderEntryEnabled)
        {
            GetTrader().FastOrderEntryEnabled = false;
            fastOrderEntryToggled?.Invoke(false);
        }
    }

    /// <summary>
    /// Only the sign of m matters to this code (positive is one direction, negative or zero the
    /// other); panels get the raw value first. After that, Shift, Key.System and Ctrl are checked
    /// in that order before the configured wheel behaviour, and the cursor and a Scale change are
    /// always raised at the end.
    /// </summary>
    public void ProcessMouseWheel(int m)
    {
        try
        {
            // A panel that consumes the wheel stops all other wheel handling.
            if (GetModel().panels.Any(p => p.ProcessMouseWheel(m)))
            {
                UpdateMouseCursor(currentMouseArgs);
                chartChanged?.Invoke(ChartChangedArgs.Scale);
                return;
            }

            // While a middle-button range measurement is running, the wheel is ignored.
            if (GetModel().defaultTemplate.IsComplete)
                return;

            if (GetPressedKey()?.Key == Key.LeftShift || GetPressedKey()?.Key == Key.RightShift)
            {
                // With autoscale on, Shift moves the chart offset setting by 10 per notch; with
                // autoscale off it changes the row height instead.
                if (!GetParameters().IsAutoScaleDisabled)
                {
                    GetParameters().Settings.ChartOffset -= 10 * (m > 0 ? 1 : -1);
                }
                else
                {
                    // Row height changes by a tenth of its current value. Example: RowsHeight 10,
                    // height 500: growing gives 500/11 = 45.45 rows against 50,
                    // Convert.ToInt32(2.27) = 2, so LowerPrice rises by 2 and rows become 11.
                    double offset = GetParameters().RowsHeight / 10;

                    int coef = m > 0 ? 1 : -1;

                    double newVisibleRowsCount = GetCoordinates().ChartArea.Height / GetParameters().RowsHeight;
                    int calcOffset = Convert.ToInt32((newVisibleRowsCount - (GetCoordinates().ChartArea.Height / (GetParameters().RowsHeight + offset))) / 2);

                    // Shrinking measures from the smaller height: 500/9 = 55.56 against 50 rows,
                    // Convert.ToInt32(2.78) = 3, so LowerPrice drops by 3. Convert.ToInt32 rounds
                    // to nearest, unlike the (int) truncation used in the other zoom paths.
                    if (coef == -1)
                    {
                        double shrunkVisibleRowsCount = GetCoordinates().ChartArea.Height / (GetParameters().RowsHeight - offset);
                        calcOffset = Convert.ToInt32((shrunkVisibleRowsCount - GetCoordinates().ChartArea.Height / GetParameters().RowsHeight) / 2);
                    }

                    if (!GetParameters().ClusterSettings.CustomRowHeight.Enabled)
                        GetParameters().RowsHeight = GetParameters().RowsHeight + offset * coef;
                    GetParameters().IsAutoScaleDisabled = true;

                    GetParameters().LowerPrice += calcOffset * coef;
                }
            }

            else if (GetPressedKey()?.Key == Key.System)
            {
                // Key.System zooms vertically by 10% per notch, with the same 3% guard as the
                // Up/Down keys for shrinking.
                GetParameters().IsAutoScaleDisabled = true;

                double coeff = 1d + (m > 0 ? 0.1 : -0.1);

                var newVisibleRowsCount = GetCoordinates().ChartArea.Height / GetParameters().RowsHeight;
                var newRowsHeight = GetParameters().RowsHeight * coeff;
                var calcOffset = (int)((GetCoordinates().ChartArea.Height / newRowsHeight - newVisibleRowsCount) / 2);

                double versa = ((GetModel().GetMaxIndex() - GetModel().GetMinIndex()) * 100d) / newVisibleRowsCount;

                if (versa > 3 || m > 0)
                {
                    if (!GetParameters().ClusterSettings.CustomRowHeight.Enabled) GetParameters().RowsHeight = newRowsHeight;
                    GetParameters().IsAutoScaleDisabled = true;
                    GetParameters().LowerPrice -= calcOffset;
                }
            }
            else if (GetIsKeyProcessing())
            {
                // Ctrl zooms the bar width around the bar under the pointer: records that bar's x,
                // changes the width, shifts OffsetX by how far the bar moved, re-caches, then
                // aligns the bar's body middle with the pointer.
                int bar = GetCoordinates().BarBelowMouse;
                int preX = GetCoordinates().GetXByBar(bar, true);
                // Step is a tenth of the width but at least 1: width 25 gives 2.5, width 8 gives
                // 1.
                decimal step = Math.Max(1, GetParameters().BarsWidth / 10);

                if (m > 0)
                {
                    GetParameters().BarsWidth += step;
                }
                else
                {
                    GetParameters().BarsWidth -= step;
                }

                GetParameters().CheckTransFormCandles();

                int diff = preX - GetCoordinates().GetXByBar(bar, true);
                GetParameters().OffsetX -= diff;

                // The cached coordinates must reflect the new OffsetX before GetXByBar is asked
                // again; otherwise the second alignment would be measured from stale positions.
                CacheCoordinates();

                int xByBar = GetCoordinates().GetXByBar(bar, true);

                int xcByBar = GetCoordinates().GetMiddleOfBody(xByBar);
                // Moves the bar's body middle onto the pointer's x, which takes out the remaining
                // drift from the first correction.
                GetParameters().OffsetX += xcByBar - currentMouseArgs.X;

                NormalizeOffset();
                CacheCoordinates();
            }
            // Zooming
            else if (GetParameters().Settings.MouseWheelBehavior == MouseWheelBehaviors.Zoom)
            {
                // Width changes by a sixth: 12 gives 2. Decimal division only gives zero when
                // BarsWidth is zero, and then a step of 1 is used.
                decimal barsWidthChange = GetParameters().BarsWidth / 6;
                if (barsWidthChange == decimal.Zero)
                {
                    barsWidthChange = 1m;
                }

                if (m > 0)
                {
                    GetParameters().BarsWidth += barsWidthChange;
                }
                else
                {
                    GetParameters().BarsWidth -= barsWidthChange;
                }

                GetParameters().CheckTransFormCandles();
            }
            // Scroll
            else if (GetParameters().Settings.MouseWheelBehavior == MouseWheelBehaviors.Scroll)
            {
                // Scrolls a tenth of the visible bars, at least one: 45 visible bars move 4 bar
                // pitches per notch.
                int step = Math.Max(GetParameters().VisibleBarsCount / 10, 1);

                GetParameters().OffsetX += (m > 0 ? 1 : -1) * step * (int)(GetParameters().BarsWidth + GetParameters().SpacingBetweenBars);
                NormalizeOffset();

                // NormalizeOffset may already have raised this event; it is raised once more here
                // so listeners always get the final value.
                lastVisibleBarChanged?.Invoke(GetParameters().LastVisibleBarNumber);
            }

            UpdateMouseCursor(currentMouseArgs);
            chartChanged?.Invoke(ChartChangedArgs.Scale);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }
    }

    public void ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        try
        {
            lastMouseDownArgs = e;
            UpdateMousePosition(e);

            // Trading objects are tried first, highest hitTolerance first; the move handler lowers
            // the others' tolerance to 1, so the object last hovered usually gets first chance.
            lock (GetTrader().TradingObjects)
            {
                if (GetTrader().TradingObjects
                    .Where(z => z.AllowedInteraction)
                    .OrderByDescending(z => z.hitTolerance)
                    .Any(z => z.ProcessMouseDown(e)))
                {
                    chartChanged?.Invoke(ChartChangedArgs.TradingObjects);
                    return;
                }
            }

            if (e.Button == RenderControlMouseButtons.Left)
            {
                // Left-button presses on the F button or the scroll-to-start button act at once
                // and skip all press-state recording.
                if (ChartRenderExtensions.IsMouseInside(GetCoordinates().FButton, e))
                {
                    HandleFButton();
                    return;
                }

                if (ChartRenderExtensions.IsMouseInside(GetCoordinates().ScrollToTheStartButton, e))
                {
                    ResetChartView(false);
                    return;
                }

                // A press on a panel's splitter starts a resize: the anchors and resizedPanel are
                // set and the press is not offered to drawing objects or panels.
                IPanel splitterPanel = GetModel().FindPanel(e.Y, e.X, GetParameters().BarsType);
                if (splitterPanel != null && ChartRenderExtensions.IsMouseInside(splitterPanel.Splitter, e))
                {
                    lastMousePoint = e.Location;
                    zoomStartPoint = e.Location;
                    resizeStartPoint = e.Location;
                    resizedPanel = splitterPanel;
                    selectedObject = SelectedObject.Panel;
                    return;
                }
            }
            
            bool batched = false;
            // Nearest objects first, and among equal distances objects not under the pointer
            // before hovered ones; the first that accepts the press becomes the active object, and
            // the batched flag keeps panels from also receiving it.
            foreach (DrawingObject drawingObject in GetModel().DrawingObjects.GetAllObjects(GetModel().Instrument)
                .Where(z => z.AllowedInteraction)
                .OrderBy(z => z.GetHitDistance(e.Location))
                .ThenBy(z => z.MouseOver))
            {
                if (!drawingObject.ProcessMouseDown(e))
                    continue;
                
                activeDrawingObject = drawingObject;
                batched = true;
                chartChanged?.Invoke(ChartChangedArgs.DrawingObjects);
                break;
            }
            
            if (!batched)
            {
                lock (GetModel().panels)
                {
                    // Panels only get the press when no drawing object took it; the first
                    // accepting panel becomes activePanel for the release.
                    foreach (IPanel panel in GetModel().panels)
                    {
                        if (!panel.ProcessMouseDown(e))
                            continue;
                        
                        activePanel = panel;
                        chartChanged?.Invoke(ChartChangedArgs.Panels);
                        break;
                    }
                }
            }

            // Every press that gets here clears the drag and moves all anchors to the press point,
            // so later deltas start from zero.
            dragObject = null;
            lastMousePoint = e.Location;
            zoomStartPoint = e.Location;
            resizeStartPoint = e.Location;

            if (e.Button == RenderControlMouseButtons.Middle)
            {
                // Middle button starts a range measurement on defaultTemplate, with start and end
                // at the bar and price computed by UpdateMousePosition above; IsComplete also
                // blocks wheel handling until release.
                dragObject = GetModel().defaultTemplate;
                GetModel().defaultTemplate.IsComplete = true;
                GetModel().defaultTemplate.EndTicks = GetModel().defaultTemplate.StartTicks = GetParameters().CurrentPriceBelowMouse;
                GetModel().defaultTemplate.EndBar = GetModel().defaultTemplate.StartBar = GetParameters().CurrentBarBelowMouse;
            }
            else if (e.Button == RenderControlMouseButtons.Left)
            {
                // Regions are tested in this order: chart area (left of the chart width and above
                // the bottom axis), price-axis rectangle, then bottom axis. A press matching none
                // leaves selectedObject unchanged; only release and double click reset it.
                if (e.X < GetCoordinates().ChartArea.Width && e.Y < GetCoordinates().Height - GetParameters().BottomAxisHeight)
                {
                    selectedObject = SelectedObject.ChartArea;
                }
                else if (ChartRenderExtensions.IsMouseInside(GetCoordinates().PriceAxis, e))
                {
                    selectedObject = SelectedObject.PriceAxis;
                }
                else if (e.Y > GetCoordinates().Height - GetParameters().BottomAxisHeight)
                {
                    selectedObject = SelectedObject.BottomAxis;
                }
            }

            // A chart-area drag only starts when no middle-button measurement and no active
            // drawing object own the press; it stores absolute start values for the move handler.
            if (selectedObject == SelectedObject.ChartArea && dragObject == null && activeDrawingObject == null && e.Button == RenderControlMouseButtons.Left)
            {
                verticalDragStart = e.Location;
                dragStartLowerPrice = GetParameters().LowerPrice;
                dragStartAdditionalY = GetCoordinates().AdditionalY;
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }
    }

    public void ProcessMouseUp2(RenderControlMouseEventArgs e)
    {
        try
        {
            // Press state is cleared before any release handling, so it is reset even when an
            // object below consumes the release and returns early.
            GetCoordinates().IsMovingChartUsingMouse = false;
            UpdateMousePosition(e);

            GetModel().defaultTemplate.IsComplete = false;
            dragObject = null;
            selectedObject = SelectedObject.Unknown;
            resizedPanel = null;
            verticalDragStart = null;


            // The order placer gets the release before any other trading object and ends handling
            // when it takes it.
            if (GetTrader().OrderPlacer.ProcessMouseUp(e))
            {
                chartChanged?.Invoke(ChartChangedArgs.TradingObjects);
                return;
            }

            lock (GetTrader().TradingObjects)
            {
                // ToArray iterates a snapshot, so a release handler may change TradingObjects
                // without breaking this loop; after a hit the loop breaks but the release still
                // reaches the active drawing object below.
                foreach (DrawingObject tradingObject in GetTrader().TradingObjects
                             .ToArray()
                             .Where(z => z.AllowedInteraction))
                {
                    if (!tradingObject.ProcessMouseUp(e))
                        continue;

                    var cursor = viewModel.GetCursorAt(e);

                    cursorChanged?.Invoke(cursor);
                    chartChanged?.Invoke(ChartChangedArgs.TradingObjects);
                    break;
                }
            }

            var result = false;
            // Only when the active object handles its release is it kept selected (others
            // deselected per UpdateSelection); it is cleared either way.
            if (activeDrawingObject is not null)
            {
                if (activeDrawingObject.ProcessMouseUp(e))
                {
                    result = true;

                    UpdateSelection(e, activeDrawingObject);

                    var cursor = viewModel.GetCursorAt(e);
                    cursorChanged?.Invoke(cursor);
                }
                activeDrawingObject = null;
            }

            // When no active object took the release, selection is cleared for a left click and
            // the pressed panel gets its release.
            if (!result)
            {
                UpdateSelection(e, null);
                activePanel?.ProcessMouseUp(e);
                activePanel = null;
            }
            
            // Raised on every release that reaches here, so the view and crosshair redraw after
            // any drag.
            chartChanged?.Invoke(ChartChangedArgs.Scale);
            chartChanged?.Invoke(ChartChangedArgs.Crosshair);

        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }
    }

    /// <summary>
    /// Records the location ComputeMouseMoveAction works on, asks the view model for the cursor
    /// shape at that point, and raises Cursor then Crosshair.
    /// </summary>
    public void UpdateMouseCursor(RenderControlMouseEventArgs e)
    {
        GetCoordinates().IsMouseLeave = false;

        lastMouseLocation = e.Location;
        var cursor = viewModel.GetCursorAt(e);
        cursorChanged?.Invoke(cursor);

        chartChanged?.Invoke(ChartChangedArgs.Cursor);
        chartChanged?.Invoke(ChartChangedArgs.Crosshair);
    }

    /// <summary>
    /// Returns one change kind for the current pointer position; checks run in a fixed order and
    /// the first that applies returns. Falls back to Crosshair, also after a logged exception.
    /// </summary>
    public ChartChangedArgs ComputeMouseMoveAction()
    {
        try
        {
            // Builds arguments from the stored location with the left button and no modifiers, so
            // the objects below always see those values regardless of the real buttons.
            var mouseArgs = new RenderControlMouseEventArgs(RenderControlMouseButtons.Left, 0, lastMouseLocation.X, lastMouseLocation.Y, 0, RenderControlKeyModifiers.None);

            UpdateMousePosition(mouseArgs);

            // The bar index is clamped into 0..Count-1; only the low-side clamp marks the pointer
            // as off the bars. With zero candles the result is -1.
            int currentBar = GetParameters().CurrentCandle;
            GetParameters().CurrentBarBelowMouse = currentBar;
            if (GetParameters().CurrentBarBelowMouse < 0)
            {
                GetParameters().CurrentBarBelowMouse = 0;
                SetMouseOverChartBar(false);
            }

            if (GetParameters().CurrentBarBelowMouse >= GetCandles().Count)
                GetParameters().CurrentBarBelowMouse = GetCandles().Count - 1;
            SetCrosshairBarIndex(GetParameters().CurrentBarBelowMouse);

            GetParameters().LastMousePosition = mouseArgs.Location;

            bool repaint = false;

            if (verticalDragStart.HasValue)
            {
                // Vertical part of the chart drag: the pixel offset plus the start's sub-row shift
                // splits into whole rows and a remainder. Example: RowsHeight 10, pointer 23 px
                // above the start, start AdditionalY 4: 27 px gives 2 rows and 7 px, so LowerPrice
                // becomes start minus 2 and AdditionalY -7.
                if (GetParameters().CanMoveChartOnXAxis)
                {
                    Point dragStart = verticalDragStart.Value;
                    int offset = dragStart.Y - mouseArgs.Location.Y;
                    int bumpy = (int)((offset + dragStartAdditionalY) / GetParameters().RowsHeight);
                    int additional_y = (int)((offset + dragStartAdditionalY) % GetParameters().RowsHeight);
                    GetParameters().LowerPrice = dragStartLowerPrice - bumpy;
                    GetCoordinates().AdditionalY = -additional_y;
                    repaint = true;
                }

                // The horizontal part runs whether or not vertical movement is allowed.
                if (TryMoveChart(mouseArgs))
                {
                    repaint = true;
                }

                lastMousePoint = mouseArgs.Location;

                // While the chart is being dragged, hover handling is skipped and the moving flag
                // is raised for the renderer.
                if (repaint)
                {
                    GetCoordinates().IsMovingChartUsingMouse = true;
                    return ChartChangedArgs.Scale;
                }
            }

            // Broadcasts the crosshair only in CrossDataTrade mode and when nothing is pressed;
            // the price is multiplied by ChartScale so each receiver divides by its own scale.
            if (GetParameters().CrosshairMode == PaintingMode.CrossDataTrade && GetParameters().CurrentBarBelowMouse >= 0 && selectedObject == SelectedObject.Unknown)
            {
                DateTime time;
                lock (GetCandles().SyncRoot)
                    time = GetCandles()[GetParameters().CurrentBarBelowMouse].BeginTime;
                crosshairMoved?.Invoke(GetModel().Instrument, GetModel().marketFeed, GetParameters().CurrentPriceBelowMouse * GetParameters().ChartScale, time, viewModel);
            }

            bool draw = false;
            // Trading-object hover is skipped during a chart-area drag unless a drawing object is
            // active; the order placer is excluded here and handled separately below.
            if (selectedObject != SelectedObject.ChartArea || activeDrawingObject != null)
            {
                lock (GetTrader().TradingObjects)
                {
                    foreach (DrawingObject d in GetTrader().TradingObjects
                                 .OrderByDescending(d => d.hitTolerance)
                                 .Where(z => z.AllowedInteraction && z.GetType() != typeof(OrderPlacer)))
                    {
                        if (d.ProcessMouseMove(mouseArgs))
                        {
                            draw = true;
                            // A hovered trading object stops order placement and drops every other
                            // trading object's hitTolerance to 1, which ranks the hit object first
                            // for the next press.
                            GetTrader().OrderPlacer.IsPlacementAllowed = false;
                            // The same thread already holds this lock, and Monitor locks are
                            // re-entrant, so this inner lock does not block.
                            lock (GetTrader().TradingObjects)
                            {
                                GetTrader().TradingObjects.Where(z => z != d).ToList().ForEach(z => z.hitTolerance = 1);
                            }
                            break;
                        }
                    }
                }
            }
            if (draw)
                return ChartChangedArgs.MouseOverObjects;


            // Placement is allowed again whenever no trading object reported a hover.
            GetTrader().OrderPlacer.IsPlacementAllowed = true;

            if (GetTrader().OrderPlacer.ProcessMouseMove(mouseArgs))
                return ChartChangedArgs.MouseOverObjects;

            if (activeDrawingObject is not null && activeDrawingObject.ProcessMouseMove(mouseArgs))
            {
                ResetMouseOverExcept(activeDrawingObject);
                return ChartChangedArgs.MouseOverObjects;
            }


            // Middle-button measurement: sums volume and delta over the inclusive bar range in
            // either drag direction, skipping indices outside the candles. Example: start 10, end
            // 7 covers bars 7 through 10.
            if (dragObject != null && dragObject.GetType() == typeof(BarStatistics))
            {
                GetModel().defaultTemplate.EndBar = GetParameters().CurrentBarBelowMouse;
                GetModel().defaultTemplate.EndTicks = GetParameters().CurrentPriceBelowMouse;
                decimal sum = 0;
                decimal delta = 0;
                lock (GetCandles().SyncRoot)
                {
                    for (int j = Math.Min(GetModel().defaultTemplate.StartBar, GetModel().defaultTemplate.EndBar); j <= Math.Max(GetModel().defaultTemplate.StartBar, GetModel().defaultTemplate.EndBar); j++)
                    {
                        if (j < 0 || j >= GetCandles().Count)
                            continue;
                        var cndl = GetCandles()[j];
                        sum += cndl.Volume;
                        delta += cndl.Delta;
                    }
                }

                // Duration uses indices clamped into the candle range, from the first bar's begin
                // time to the last bar's last time. Notional receives the volume sum and Volume
                // the delta sum.
                var from = Math.Min(GetCandles().Count - 1, Math.Max(0, Math.Min(GetModel().defaultTemplate.StartBar, GetModel().defaultTemplate.EndBar)));
                var till = Math.Min(GetCandles().Count - 1, Math.Max(0, Math.Max(GetModel().defaultTemplate.StartBar, GetModel().defaultTemplate.EndBar)));
                lock (GetCandles().SyncRoot)
                    GetModel().defaultTemplate.Duration = GetCandles()[till].LastTime - GetCandles()[from].BeginTime;
                GetModel().defaultTemplate.Notional = sum;
                GetModel().defaultTemplate.Volume = delta;

                return ChartChangedArgs.Statistics;
            }
            var drawObjectMouseOver = false;

            // Drawing objects are ranked by distance, then unselected before selected, then
            // not-hovered before hovered. A hit returns at once; an object still hovered without a
            // hit clears hover on the others, and the loop continues.
            if (selectedObject != SelectedObject.ChartArea || activeDrawingObject != null)
            {
                foreach (DrawingObject v in GetModel().DrawingObjects.GetAllObjects(GetModel().Instrument)
                             .Where(z => z.AllowedInteraction)
                             .OrderBy(z => z.GetHitDistance(mouseArgs.Location))
                             .ThenBy(z => z.Selected)
                             .ThenBy(z => z.MouseOver))
                {
                    // Objects implementing IChartObject are tested through ProcessChartMouseDown
                    // with the view model; the rest through ProcessMouseMove.
                    if (v is IChartObject)
                    {

                        var hitted = v.ProcessChartMouseDown(mouseArgs, viewModel);

                        if (hitted || v.MouseOver)
                        {
                            ResetMouseOverExcept(v);

                            if (hitted)
                                return ChartChangedArgs.MouseOverObjects;

                            drawObjectMouseOver = true;
                        }

                    }
                    else
                    {
                        var hitted = v.ProcessMouseMove(mouseArgs);

                        if (hitted || v.MouseOver)
                        {
                            ResetMouseOverExcept(v);

                            if (hitted)
                                return ChartChangedArgs.MouseOverObjects;

                            drawObjectMouseOver = true;
                        }
                    }
                }
            }

            lock (GetModel().panels)
            {
                // Panels are only asked when no trading or drawing object reacted.
                if (GetModel().panels.Any(z => z.ProcessMouseMove(mouseArgs)))
                    return ChartChangedArgs.MouseOverObjects;
            }

            if (dragObject is null)
            {
                if (resizedPanel is not null && selectedObject == SelectedObject.Panel)
                {
                    // Vertical panels are resized along x, but the size is stored in Height; it is
                    // clamped to 30 px up to 80% of the chart width. Example: anchor x 500,
                    // pointer 490 gives Height +10.
                    if (resizedPanel.IsVerticalPanel)
                    {
                        // Once the chart area is 40 px or narrower, only moves to the right (which
                        // shrink the panel) are applied.
                        if (GetCoordinates().ChartArea.Width > 40 || resizeStartPoint.X < mouseArgs.X)
                        {
                            resizedPanel.Height += resizeStartPoint.X - mouseArgs.X;
                            if (resizedPanel.Height < 30)
                                resizedPanel.Height = 30;
                            if (resizedPanel.Height > GetCoordinates().Width * 0.8)
                                resizedPanel.Height = (int)(GetCoordinates().Width * 0.8);
                            resizeStartPoint = new Point(mouseArgs.X, mouseArgs.Y);
                            return ChartChangedArgs.PanelsLayout;
                        }
                    }
                    else if (GetCoordinates().ChartArea.Height > 40 || resizeStartPoint.Y < mouseArgs.Y)
                    {
                        resizedPanel.Height += resizeStartPoint.Y - mouseArgs.Y;

                        if (resizedPanel.Height < 30)
                            resizedPanel.Height = 30;
                        if (resizedPanel.Height > GetCoordinates().Height * 0.8)
                            resizedPanel.Height = (int)(GetCoordinates().Height * 0.8);
                        resizeStartPoint = new Point(mouseArgs.X, mouseArgs.Y);
                        return ChartChangedArgs.PanelsLayout;
                    }
                }

                if (dragObject is null)
                {
                    int v = mouseArgs.X - lastMousePoint.X;

                    // Bottom-axis drag zooms bars: above 70 px the width changes by the raw pixel
                    // delta, at least 1, with a drag to the right narrowing bars.
                    if (selectedObject == SelectedObject.BottomAxis)
                    {
                        if (GetParameters().BarsWidth > 70)
                        {
                            GetParameters().BarsWidth -= (decimal)v;
                            if (GetParameters().BarsWidth < 1)
                                GetParameters().BarsWidth = 1;
                            zoomStartPoint = mouseArgs.Location;
                            repaint = true;
                        }
                        else if (Math.Abs(zoomStartPoint.X - mouseArgs.X) > 0)
                        {
                            // Below that the change scales with visible bars. Example: width 10,
                            // 100 visible bars, drag 20 px left: versa 20*0.3 = 6, new width
                            // 10*106/100 = 10.6.
                            decimal coeff = 3m / GetParameters().BarsWidth;
                            int diff = zoomStartPoint.X - mouseArgs.X;
                            decimal versa = (decimal)diff * coeff;

                            int visBarsCount = GetParameters().VisibleBarsCount;
                            // With zero visible bars the ratio is undefined, so no zoom is
                            // applied.
                            if (visBarsCount > 0)
                            {
                                GetParameters().BarsWidth = ((decimal)visBarsCount + versa) *
                                                  GetParameters().BarsWidth / (decimal)visBarsCount;
                                zoomStartPoint = mouseArgs.Location;
                                repaint = true;
                            }
                        }
                    }

                    lastMousePoint = mouseArgs.Location;
                    // Price-axis drag spreads the pixel delta over all price levels like the
                    // Up/Down keys, but without the 3% guard; it is disabled while a custom row
                    // height is on.
                    if (mouseArgs.Y < GetCoordinates().ChartArea.Height
                        && selectedObject == SelectedObject.PriceAxis
                        && !GetParameters().ClusterSettings.CustomRowHeight.Enabled)
                    {

                        // если потянуть за меньше, чем начали то уменьшаем
                        double versa = resizeStartPoint.Y - mouseArgs.Y;
                        double newVisibleRowsCount = GetCoordinates().ChartArea.Height / GetParameters().RowsHeight;
                        double newRowsHeight =
                            ((GetParameters().RowsHeight * GetParameters().PriceLevelsCount) + versa) / GetParameters().PriceLevelsCount;
                        int calcOffset = (int)((GetCoordinates().ChartArea.Height / newRowsHeight - newVisibleRowsCount) / 2);

                        GetParameters().RowsHeight = newRowsHeight;
                        resizeStartPoint = mouseArgs.Location;
                        GetParameters().IsAutoScaleDisabled = true;

                        GetParameters().LowerPrice -= calcOffset;
                        repaint = true;
                    }
                }

                // A true result from CheckTransFormCandles also forces a Scale change, even when
                // nothing else moved.
                if (GetParameters().CheckTransFormCandles())
                    repaint = true;

                if (repaint)
                {
                    GetCoordinates().IsMovingChartUsingMouse = true;
                    return ChartChangedArgs.Scale;
                }

                // Hover of a drawing object without a hit still needs a repaint of hover state.
                if (drawObjectMouseOver)
                    return ChartChangedArgs.MouseOverObjects;
            }

        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }

        return ChartChangedArgs.Crosshair;
    }

    /// <summary>
    /// Left clicks first handle header controls: the collapse-indicators button, then each panel's
    /// close, visibility, settings and collapse rectangles. After that the order placer, trading
    /// objects, stored drawing objects, cached drawing objects and panels get the click in turn,
    /// and a click nobody took updates the history range or raises the right-button event.
    /// </summary>
    public void ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        try
        {
            UpdateMousePosition(e);

            if (e.Button == RenderControlMouseButtons.Left)
            {
                IPanel ip = null;
                Indicator ind = null;

                if (GetCoordinates() is not null)
                {
                    if (ChartRenderExtensions.IsMouseInside(GetCoordinates().CollapseIndicatorsButton, e))
                    {
                        GetParameters().Settings.IndicatorsListIsCollapsed = !GetParameters().Settings.IndicatorsListIsCollapsed;

                        chartChanged?.Invoke(ChartChangedArgs.PanelsLayout);
                        return;
                    }
                }

                lock (GetModel().panels)
                {
                    foreach (IPanel panel in GetModel().panels)
                    {
                        if (ChartRenderExtensions.IsMouseInside(panel.CloseRectangle, e))
                        {
                            // Returns right after removing the panel, so the loop does not go on
                            // over the changed list.
                            GetModel().RemovePanel(panel);
                            chartChanged?.Invoke(ChartChangedArgs.PanelsLayout);
                            return;
                        }
                        if (ChartRenderExtensions.IsMouseInside(panel.VisibilityRectangle, e))
                        {
                            panel.ChangeVisibility();
                            chartChanged?.Invoke(ChartChangedArgs.PanelsLayout);
                            return;
                        }
                        // Settings and collapse hits do not return, so the loop continues; when
                        // several panels match, the last one's panel and first indicator (null if
                        // it has none) are reported.
                        if (ChartRenderExtensions.IsMouseInside(panel.SettingsRectangle, e))
                        {
                            ip = panel;
                            ind = panel.Indicators.FirstOrDefault();
                        }
                        if (ChartRenderExtensions.IsMouseInside(panel.CollapseRectangle, e))
                        {
                            panel.Collapsed = !panel.Collapsed;
                            chartChanged?.Invoke(ChartChangedArgs.Scale);
                        }
                    }
                }

                if (ip != null)
                    panelIndicatorClicked?.Invoke(ip, ind);
            }

            if (GetTrader().OrderPlacer.ProcessMouseClick(e))
            {
                chartChanged?.Invoke(ChartChangedArgs.TradingObjects);
                return;
            }

            lock (GetTrader().TradingObjects)
            {
                // A filtered and sorted copy is iterated. Objects without AllowedInteraction are
                // skipped, and TradingObjects itself is left as it is.
                var interactiveObjects = GetTrader().TradingObjects
                    .Where(z => z.AllowedInteraction)
                    .OrderBy(z => z.hitTolerance)
                    .ToList();

                // Highest tolerance first; the order placer is left out because it was already
                // offered the click above.
                foreach (DrawingObject drawingObject in interactiveObjects
                             .OrderByDescending(z => z.hitTolerance)
                             .Where(z => z.GetType() != typeof(OrderPlacer)))
                {
                    if (!drawingObject.ProcessMouseClick(e))
                        continue;
                    
                    chartChanged?.Invoke(ChartChangedArgs.DrawingObjects);
                    return;
                }
            }

            {
                // Stored objects for the instrument, nearest first; the query is evaluated lazily
                // as the loop runs.
                var drwobjs = (from drawObject in GetModel().DrawingObjects.GetStoredObjects(GetModel().Instrument)
                    where drawObject.AllowedInteraction
                    orderby drawObject.GetHitDistance(e.Location)
                    select drawObject);

                foreach (DrawingObject drawingObject in drwobjs)
                {
                    if (!drawingObject.ProcessMouseClick(e))
                        continue;

                    chartChanged?.Invoke(ChartChangedArgs.DrawingObjects);
                    return;
                }
            }
            {
                // Cached objects are copied with ToList before sorting, and the first that accepts
                // the click ends handling.
                var drwassets = (from drawObject in GetModel().DrawingObjects.GetCachedObjects().ToList()
                    where drawObject.AllowedInteraction
                    orderby drawObject.GetHitDistance(e.Location)
                    select drawObject);

                foreach (DrawingObject drawingObject in drwassets)
                {
                    if (!drawingObject.ProcessMouseClick(e))
                        continue;

                    chartChanged?.Invoke(ChartChangedArgs.DrawingObjects);
                    return;
                }
            }
            

            lock (GetModel().panels)
            {
                if (GetModel().panels.Any(z => z.ProcessMouseClick(e)))
                {
                    chartChanged?.Invoke(ChartChangedArgs.Panels);
                    return;
                }
            }

            if (e.Button == RenderControlMouseButtons.Left)
            {
                // In linked mode, the first unhandled left click sets Firspos, the second sets
                // Secondpos and applies the range; further clicks change nothing until Escape
                // clears both endpoints.
                if (GetParameters().LinkedWindowsMode == LinkedWindowsMode.Linked)
                {
                    if (GetParameters().CurrentBarBelowMouse < 0)
                    {
                        GetParameters().CurrentBarBelowMouse = 0;
                    }
                    if (GetParameters().CurrentBarBelowMouse >= GetCandles().Count)
                        GetParameters().CurrentBarBelowMouse = GetCandles().Count - 1;
                    if (GetModel().historyRange.Firspos == -1)
                        GetModel().historyRange.Firspos = GetParameters().CurrentBarBelowMouse;
                    else if (GetModel().historyRange.Secondpos == -1)
                    {
                        GetModel().historyRange.Secondpos = GetParameters().CurrentBarBelowMouse;
                        if (GetModel().historyRange.Firspos != -1 && GetModel().historyRange.Secondpos != -1)
                            GetModel().UpdateHistoryRange();
                    }
                }
            }
            else if (e.Button == RenderControlMouseButtons.Right)
            {
                // A right click nobody handled raises the event with pixel coordinates.
                var handler = middleButtonClicked;
                handler?.Invoke(e.X, e.Y);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }
    }

    public void ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
    {
        try
        {
            // Rejects the double click when the pointer moved more than 3 px from the last press;
            // example: dx 2, dy 3 gives about 3.6, so it is marked handled and ignored.
            if (Math.Sqrt(Math.Pow(e.X - lastMouseDownArgs.X, 2) + Math.Pow(e.Y - lastMouseDownArgs.Y, 2)) > 3)
            {
                e.Handled = true;
                return;
            }

            var chosenPanel = GetHoveredPanel();
            // The hovered panel's event does not end handling; trading objects, drawing objects
            // and panels are still asked.
            if (chosenPanel != null)
            {
                panelIndicatorClicked?.Invoke(GetHoveredPanel(), GetHoveredIndicator());
                e.Handled = true;
            }

            selectedObject = SelectedObject.Unknown;

            lock (GetTrader().TradingObjects)
            {
                foreach (DrawingObject drawingObject in GetTrader().TradingObjects.Where(z => z.AllowedInteraction)
                             .OrderByDescending(z => z.hitTolerance))
                {
                    if (!drawingObject.ProcessMouseDoubleClick(e))
                        continue;
                    
                    e.Handled = true;
                    return;
                }
            }

            IEnumerable<DrawingObject> drwobjs = from drawObject in GetModel().DrawingObjects.GetStoredObjects(GetModel().Instrument)
                orderby drawObject.GetHitDistance(e.Location)
                select drawObject;

            // Any stops at the first stored object that handles the double click.
            if (drwobjs.Any(z => z.ProcessMouseDoubleClick(e)))
            {
                e.Handled = true;
                return;
            }

            var drwassets = (from drawObject in GetModel().DrawingObjects.GetCachedObjects().ToArray()
                where drawObject.AllowedInteraction
                orderby drawObject.GetHitDistance(e.Location)
                select drawObject).ToArray();

            if (drwassets.Any(z => z.ProcessMouseDoubleClick(e)))
            {
                e.Handled = true;
                return;
            }
            // IsDoubleClickHandled marks the event handled but does not return, so panels still
            // get the double click.
            if (drwassets.Any(z => z.IsDoubleClickHandled(e)))
            {
                e.Handled = true;
            }

            lock (GetModel().panels)
            {
                if (GetModel().panels.Any(z => z.ProcessMouseDoubleClick(e)))
                {
                    e.Handled = true;
                    return;
                }
            }
            
            IPanel p = GetModel().FindPanel(e.Y, e.X, GetParameters().BarsType);

            // Double-clicking a collapsed panel expands it and ends handling.
            if (p is not null)
            {
                if (p.Collapsed)
                {
                    p.Collapsed = false;
                    e.Handled = true;
                    return;
                }
            }

            // A double click on the price axis runs the same action as the F button.
            if (ChartRenderExtensions.IsMouseInside(GetCoordinates().PriceAxis, e))
            {
                e.Handled = true;
                HandleFButton();
            }

            // Bottom-axis double clicks are only marked handled.
            if (e.Y > GetCoordinates().Height - GetParameters().BottomAxisHeight)
            {
                e.Handled = true;
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }
    }

    /// <summary>
    /// Move Coordinates to the last candle
    /// </summary>
	public void ResetChartView(bool lowerPrice)
    {
        // Shows the last candle at the default offset. The price is re-centred when requested or
        // when scaledPrice is outside the visible levels; example: LowerPrice 1000, 200 levels,
        // scaledPrice 1250 gives LowerPrice 1150.
        GetParameters().LastVisibleBarNumber = GetCandles().Count - 1;
        lastVisibleBarChanged?.Invoke(GetParameters().LastVisibleBarNumber);
        GetParameters().OffsetX = GetCoordinates().DeafaultOffset;

        // если цена свечи выше или ниже видимых уровней, то центрируем по ней
        if (lowerPrice || (GetModel().scaledPrice < GetParameters().LowerPrice) || (GetModel().scaledPrice > GetParameters().LowerPrice + GetParameters().PriceLevelsCount))
            GetParameters().LowerPrice = GetModel().scaledPrice - (int)GetParameters().PriceLevelsCount / 2;

        chartChanged?.Invoke(ChartChangedArgs.Scale);
    }

    /// <summary>
    /// Undoes the constructor's subscription to the static event; until called, the instance stays
    /// reachable through it and keeps reacting to other charts.
    /// </summary>
    public void DetachCrosshairHandler()
    {
        RemoveCrosshairMovedHandler(OnCrosshairMoved);
    }
    
    /// <summary>
    /// Refreshes cached drawing coordinates from the current OffsetX and clears the bar cache, so
    /// later GetXByBar calls use the new layout.
    /// </summary>
    private void CacheCoordinates()
    {
        GetParameters().CachedOffsetX = GetParameters().OffsetX;
        GetParameters().CacheCoordinatesBeforeDrawing(GetModel().Candles.Count - 1, GetCoordinates().GetVisibleBarsCount);
        GetCoordinates().ClearBarsCache();
    }

    /// <summary>
    /// Clears hover on every drawing object of the instrument except the given one, so only one
    /// object shows as hovered.
    /// </summary>
    private void ResetMouseOverExcept(DrawingObject drawObj)
    {
        foreach (var item in GetModel().DrawingObjects.GetAllObjects(GetModel().Instrument)
                     .Where(q => q != drawObj))
            item.MouseOver = false;
    }

    /// <summary>
    /// Deselects all other drawing objects only for a left click when KeepSelectedObjects is off
    /// and Ctrl is not held; hitted is the object to keep.
    /// </summary>
    private void UpdateSelection(RenderControlMouseEventArgs e, DrawingObject hitted)
    {
        if (!GetParameters().Settings.KeepSelectedObjects && !GetIsKeyProcessing() && e.Button == RenderControlMouseButtons.Left)
            GetModel().DrawingObjects.DeselectOthers(hitted, GetModel().Instrument);
    }
    
    private void UpdateMousePosition(RenderControlMouseEventArgs e)
    {
        // The arguments are stored before the null guard, so key and wheel handlers get them even
        // when the position cannot be computed yet.
        currentMouseArgs = e;
        if (viewModel is null || GetCoordinates() is null || GetParameters() is null || currentMouseArgs is null)
            return;

        // рассчитать номер бара текущей свечи под курсором 
        // положение X курсора относительно текущей нулевой свечи с учетом смещения и расстояния между свечами            
        decimal versa = ((decimal)(GetCoordinates().RightTop.X - currentMouseArgs.X - GetParameters().OffsetX) /
                         (new decimal(10, 0, 0, false, 1) * GetParameters().BarsWidth + GetParameters().SpacingBetweenBars));
        
        // Example: RightTop.X 800, offset 0, width 7, spacing 3 (pitch 10; the decimal constructor
        // gives 1.0): pointer at 780 gives 2.0, so offset 1; at 795 gives 0.5, so offset 0 (last
        // visible bar); at 815 gives -1.5, so offset -2.
        SetRightBarOffset((int)Math.Ceiling(versa) - 1);
        SetMouseOverChartBar(true);

        if (versa < 0) 
        {
            if(versa > -1)
            {
                SetRightBarOffset(-1);
            }
        }

        SetMouseOverChartBar(GetRightBarOffset() >= 0);

        // рассчитать номер бара текущей свечи под курсором             
        // номер последней свечи минус положение X курсора относительно текущей нулевой свечи            
        int currentBar = GetParameters().LastVisibleBarNumber - GetRightBarOffset();
        GetParameters().CurrentCandle = currentBar;
        
        // рассчитываем номер ломаной линии, находящейся на уровне положения Y курсора + дополнительное смещение по Y            
        int dy = (GetCoordinates().ChartArea.Height + GetCoordinates().AdditionalY - e.Y);
        // Level counts rows up from the chart area's bottom edge, shifted by AdditionalY. Example:
        // height 500, RowsHeight 10, y 477 gives dy 23 and level 2.
        int newLevel = (int)Math.Abs(dy / GetParameters().RowsHeight);

        // Below the bottom edge, truncation toward zero is turned into a floor: y 505 gives dy -5,
        // level 0, then -1, so the price is LowerPrice - 1.
        if(dy < 0)
        {
            newLevel *= -1;
            newLevel--;
        }

        GetParameters().CurrentPriceBelowMouse = GetParameters().LowerPrice + newLevel;

    }

    private bool TryMoveChart(RenderControlMouseEventArgs e)
    {
        // Horizontal delta since the last move; zero leaves the chart unchanged and reports no
        // movement.
        int delta = e.X - lastMousePoint.X;
        if (delta == 0)
            return false;
        MoveChart(delta);
        return true;
    }

    /// <summary>
    /// Смещение графика по X
    /// </summary>
    /// <param name="v">Сдвиг</param>
    private void MoveChart(int v)
    {
        // Dragging to the right is ignored once the last visible bar is below 1, so the view
        // cannot move past the start of the history.
        if (v > 0 && GetParameters().LastVisibleBarNumber < 1)
            return;

        GetParameters().OffsetX -= v;
        NormalizeOffset();
    }

    /// <summary>
    /// Caps OffsetX at the chart width minus 10 px, then converts whole bar pitches of the offset
    /// into LastVisibleBarNumber changes, so the pixel offset stays within about one bar.
    /// </summary>
    private void NormalizeOffset()
    {
        if (GetParameters().OffsetX > GetCoordinates().ChartArea.Width - 10)
            GetParameters().OffsetX = GetCoordinates().ChartArea.Width - 10;

        decimal step = GetParameters().BarsWidth + GetParameters().SpacingBetweenBars;

        if (GetParameters().OffsetX < -step)
        {
            // Кол-во свечей, котоые нужно отобразить
            int amount = (int)((decimal)GetParameters().OffsetX / step);

            if (GetParameters().LastVisibleBarNumber >= -amount)
                GetParameters().LastVisibleBarNumber += amount;

            // Уменьшить OffsetX на полную свечу
            GetParameters().OffsetX -= (int)((decimal)amount * step);

            lastVisibleBarChanged?.Invoke(GetParameters().LastVisibleBarNumber);
        }

        if (GetParameters().OffsetX > 0 && GetParameters().LastVisibleBarNumber < GetParameters().TotalCandles)
        {
            // Кол-во свечей, которые нужно спрятать
            int amount = Math.Max(1, (int)((decimal)GetParameters().OffsetX / step));

            if (amount > (GetParameters().TotalCandles - GetParameters().LastVisibleBarNumber))
            {
                amount = GetParameters().TotalCandles - GetParameters().LastVisibleBarNumber;
            }

            GetParameters().LastVisibleBarNumber += amount;

            // Уменьшить offset на полную свечу
            GetParameters().OffsetX -= (int)((decimal)amount * step);

            lastVisibleBarChanged?.Invoke(GetParameters().LastVisibleBarNumber);
        }
    }

    
    private void HandleFButton()
    {
        // Action depends on the mode the coordinates chose for the F button; an unknown mode
        // throws, which the calling handlers catch and log.
        switch (GetCoordinates().FButtonMode)
        {
            case ChartCoordinates.FButtonModes.EnableAutoScale:
                GetParameters().IsAutoScaleDisabled = false;
                chartChanged?.Invoke(ChartChangedArgs.Scale);

                break;
            case ChartCoordinates.FButtonModes.ResetChartOffset:
                GetParameters().Settings.ChartOffset = 30;
                chartChanged?.Invoke(ChartChangedArgs.Scale);

                break;
            case ChartCoordinates.FButtonModes.ResetCustomRowHeight:
                viewModel.Parameters.ClusterSettings.CustomRowHeight.Enabled = false;
                GetParameters().IsAutoScaleDisabled = false;
                chartChanged?.Invoke(ChartChangedArgs.Scale);
                break;
            case ChartCoordinates.FButtonModes.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Handler for the static crosshair event: only acts in CrossDataTrade mode for other charts'
    /// broadcasts, maps the sender's price and time onto this chart's price level and bar,
    /// recomputes the bar offset with the same formula as UpdateMousePosition, and raises
    /// CrosshairSync only when the price or bar changed.
    /// </summary>
    private void OnCrosshairMoved(InstrumentFeed instr, SpreadSeries series, int price, DateTime time, ChartViewModel sender)
    {
        try
        {
            // Если отправитель равен текущему, то выходим (защита от зацикливания)
            if (sender == viewModel)
                return;

            // если включен кросс - двигаем
            if (viewModel.Parameters.CrosshairMode == PaintingMode.CrossDataTrade)
            {
                bool changed = false;
                viewModel.Parameters.VisibleCrossHair = true;
                GetCoordinates().IsMouseLeave = false;

                // если тот же инструмент или тот же Level, то перебрасываем цену
                if (GetModel().Instrument.ContractKey() == instr.ContractKey() || (series != null && GetModel().marketFeed == series))
                {
                    // The sender multiplied by its ChartScale, so integer division by this chart's
                    // scale gives this chart's level; example: 12345 with scale 5 gives 2469.
                    // Other instruments or feeds get price 0.
                    int newPrice = price / viewModel.Parameters.ChartScale;
                    if (GetParameters().CurrentPriceBelowMouse != newPrice)
                        changed = true;
                    GetParameters().CurrentPriceBelowMouse = newPrice;
                }
                else
                {
                    GetParameters().CurrentPriceBelowMouse = 0;
                }

                // корректируем на часовой пояс
                if (series == null)
                {
                    // Without a series, the time is shifted by three hours when exactly one of the
                    // two instruments is flagged IsRussianInstrument.
                    if (GetModel().Instrument.IsRussianInstrument && !instr.IsRussianInstrument)
                        time = time.AddHours(3);
                    else if (!GetModel().Instrument.IsRussianInstrument && instr.IsRussianInstrument)
                        time = time.AddHours(-3);
                }

                // переносим бар
                int bar = GetModel().GetBarIndexAt(time);

                // The bar index is compared with and stored through viewModel.subscriptions; the
                // change flag covers both the price and this index.
                if (bar != viewModel.subscriptions.GetCrosshairBarIndex())
                    changed = true;

                viewModel.subscriptions.SetCrosshairBarIndex(bar);

                // Сдвигаем центр в соответствии с номером бара
                viewModel.Parameters.LastMousePosition = new Point(GetCoordinates().GetXByBarInTheVisibleRegion(viewModel.subscriptions.GetCrosshairBarIndex(), false), GetCoordinates().GetYByPrice(viewModel.Parameters.CurrentPriceBelowMouse, false));

                GetCoordinates().IsMouseLeave = false;

                // рассчитать номер бара текущей свечи под курсором 
                // положение X курсора относительно текущей нулевой свечи с учетом смещения и расстояния между свечами            
                var areaw = GetCoordinates().RightTop.X;
                var areaDiff = areaw - viewModel.Parameters.LastMousePosition.X;
                decimal versa = ((decimal)(areaDiff - GetParameters().OffsetX) /
                                 (new decimal(10, 0, 0, false, 1) * GetParameters().BarsWidth + GetParameters().SpacingBetweenBars));
                SetRightBarOffset((int)Math.Ceiling(versa) - 1);
                SetMouseOverChartBar(true);

                if (versa < 0)
                {
                    if (versa > -1)
                    {
                        SetRightBarOffset(-1);
                    }
                }

                SetMouseOverChartBar(GetRightBarOffset() >= 0);

                // рассчитать номер бара текущей свечи под курсором             
                // номер последней свечи минус положение X курсора относительно текущей нулевой свечи            
                int currentBar = GetParameters().LastVisibleBarNumber - GetRightBarOffset();

                GetParameters().CurrentCandle = currentBar;
                GetParameters().CurrentBarBelowMouse = currentBar;
                // Same clamping as ComputeMouseMoveAction: below zero the pointer is marked off
                // the bars, and above the candle count the index is set to the last bar.
                if (GetParameters().CurrentBarBelowMouse < 0)
                {
                    GetParameters().CurrentBarBelowMouse = 0;
                    SetMouseOverChartBar(false);
                }

                if (GetParameters().CurrentBarBelowMouse >= GetCandles().Count)
                    GetParameters().CurrentBarBelowMouse = GetCandles().Count - 1;
                SetCrosshairBarIndex(GetParameters().CurrentBarBelowMouse);

                if (changed)
                    chartChanged?.Invoke(ChartChangedArgs.CrosshairSync);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Listener", ex, true);
        }
    }
}
