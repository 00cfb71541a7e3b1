/*
 * Draws a price ladder for one security and hands mouse, keyboard and market data to a list of
 * pluggable columns. Depth updates, trades, orders and best quotes arrive through public methods.
 * They update the locked bid and ask dictionaries and the order caches, then only mark the control
 * dirty. A background loop turns that mark into an invalidation at the pace FpsWatcher allows, and
 * OnRender lays out one row per price and asks each column to draw its cell, header and button. A
 * second loop scrolls the ladder back toward the best bid on a timer. Init must run after
 * construction to wire mouse handlers and start both loops, and Dispose stops them.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVENO.Types;
using BRARIVIA.Orders;
using OBVENO.DataFeedsCore;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Controls.Drawing;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Collections;

namespace BRARIVIA.Controls.SmartDom
{
    /// <summary>
    /// Book prices are integer price levels, and they become real prices only by multiplying by
    /// TickSize when drawing or answering price queries. Every public entry point ends in DrawNow,
    /// which only sets a flag.
    /// </summary>
    public class SmartDOMControl : RenderControl, Utils.Common.Logging.ILoggerSource, IDomControl
    {
        /// <summary>
        /// Paces redraws: SetInteracted marks user or auto-centre activity, and the render loop
        /// waits MaxFpsDelay between checks and invalidates only when IsReadyForDrawing.
        /// </summary>
        private readonly FpsWatcher fpsWatcher = new FpsWatcher();
        /// <summary>
        /// Set at the end of Init. InternalResize does nothing until then, so resizes that happen
        /// before Init leave width and height at 1.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Set by DrawNow from any thread and cleared by ForceDraw just before it draws, so a
        /// DrawNow that arrives during a frame causes one more frame.
        /// </summary>
        private bool needsDrawing;
        private readonly bool isTodayExpiration;
        /// <summary>
        /// Cleared by the render loop while the control is hidden. When the control is visible
        /// again, the loop sets it and calls DrawNow once so the old frame is replaced.
        /// </summary>
        private bool rendering = true;
        /// <summary>
        /// Live levels keyed by integer price level. MarketDepthChanged removes a key when its
        /// volume drops to zero. Where both locks are nested, askDepths is taken before bidDepths.
        /// </summary>
        private readonly Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs> askDepths = new Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs>();
        private readonly Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs> bidDepths = new Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs>();
        /// <summary>
        /// Remembered levels. MarketDepthChanged only adds or updates entries, and only for
        /// non-zero volumes. SetSecurity clears them, and GetUnvailableRowByPrice reads them.
        /// </summary>
        private readonly Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs> clonedAskDepths = new Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs>();
        private readonly Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs> clonedBidDepths = new Dictionary<int, OBVENO.Types.OBVENOMarketDepthEventArgs>();
        /// <summary>
        /// Columns in left-to-right drawing order. Columns reads the cached snapshot, and
        /// MoveColumn locks SyncRoot so its remove-and-insert happens as one step.
        /// </summary>
        private readonly Utils.Common.Collections.Synchronized.SyncList<SyveFen.TradingModule.Columns.IColumn> _columns = new Utils.Common.Collections.Synchronized.SyncList<SyveFen.TradingModule.Columns.IColumn>();
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private bool destroyed;
        /// <summary>
        /// Copy of scrollOffset taken at the start of each frame, so every row of one frame uses
        /// the same pixel shift even if auto-centring changes scrollOffset meanwhile.
        /// </summary>
        private int renderScrollOffset;
        private DrawingLayout? renderBuffer;
        /// <summary>
        /// Both order caches are built over the same live bid and ask dictionaries. ordersCache
        /// drives the row borders and order lookups, and ocoOrdersCache is filled by
        /// ReceiveOCOOrders.
        /// </summary>
        private readonly IndexedOrderBook ordersCache;
        private readonly IndexedOrderBook ocoOrdersCache;
        /// <summary>
        /// Maps each drawn price to its row's top y for the last finished frame. DrawRows replaces
        /// the whole map, and GetYByPrice and GetPriceByYAxis read it.
        /// </summary>
        private Dictionary<decimal, int> priceRowPositions = new Dictionary<decimal, int>();
        /// <summary>
        /// Set by the auto-centre timer when an interval elapses. Cleared when the ladder reaches
        /// its target, when the pointer is inside an order column, or when the interval setting
        /// changes.
        /// </summary>
        private bool needToAutoCenter;
        /// <summary>
        /// False until a depth batch that contains a bid centres the ladder for the first time.
        /// SetSecurity and ClearDomData reset it.
        /// </summary>
        private bool firstCentering;
        /// <summary>
        /// Once ConnectorBestBidAskUpdates has run, MarketDepthChanged stops deriving best bid and
        /// ask from the book. ClearDomData sets it back to false.
        /// </summary>
        private bool useConnectorBestBidAsk;
        private bool isBondCurrentSecurity;
        private string priceFormatCurrentSecurity = string.Empty;
        /// <summary>
        /// True from a mouse-down until its mouse-up, so only a press that began on this control
        /// becomes a click.
        /// </summary>
        private bool downed;
        /// <summary>
        /// Starts unlike the AutoCenterInterval default of 1. The first StepAutoCenter therefore
        /// sees a change, resets the container countdown and schedules the first auto-centre time.
        /// </summary>
        private int lastAutoCenterInterval = 60;
        /// <summary>
        /// Last whole-second countdown value seen, so each value is reported to the container only
        /// once.
        /// </summary>
        private int oldSeconds;
        private int width = 1;
        private int height = 1;
        /// <summary>
        /// Pixel shift inside one row. SetScrollOffset keeps it within one ActualRowHeight of zero
        /// by carrying full rows into priceLocation.
        /// </summary>
        private int scrollOffset;
        /// <summary>
        /// Counts StepAutoCenter passes that want to scroll. A scroll step is taken once it reaches
        /// 30 - AutoCenterSpeed.
        /// </summary>
        private int stepAutoCenter;
        /// <summary>
        /// Top y of the drawn row nearest to the vertical middle. UpdateStat finds it during
        /// DrawRows, and ForceDraw draws the centre line there.
        /// </summary>
        private int barStartPosition;
        private int barEndOldValue;
        private int barEndPosition;
        /// <summary>
        /// Sum of all column width weights, set by RecalculateWidth. GetColumnWidth divides by it.
        /// </summary>
        private int ColumnEmWidth;
        /// <summary>
        /// Price under the pointer at the last mouse move, so moves inside one row do not redraw.
        /// </summary>
        private decimal lastMousePrice;
        /// <summary>
        /// Reused by CenterByPrice when it is called with 0, for example by SetSecurity with no
        /// last price.
        /// </summary>
        private decimal lastCenterPrice;
        /// <summary>
        /// Real price of the top row, always priceLocation times TickSize. SetPriceLocation
        /// recomputes it.
        /// </summary>
        private decimal topPrice;
        /// <summary>
        /// Real price of the last row drawn, written at the end of each DrawRows.
        /// </summary>
        private decimal bottomPrice;
        /// <summary>
        /// Integer price level of the top row. Scrolling, the wheel and centring all move the
        /// ladder by changing this through SetPriceLocation.
        /// </summary>
        private decimal priceLocation;
        /// <summary>
        /// Whole rows that fit in the height: height / ActualRowHeight. Resize and the centring
        /// paths recompute it.
        /// </summary>
        private int heightRowsCount;
        private System.Windows.Point mousePosition;
        /// <summary>
        /// Next moment auto-centring fires. Its default (year 1) marks that nothing is scheduled
        /// yet.
        /// </summary>
        private DateTime autoCenterTime;
        /// <summary>
        /// Backing fields of BestBid and BestAsk. Null means unset, and the properties then return
        /// a new default object.
        /// </summary>
        private OBVENO.Types.OBVENOMarketDepthEventArgs? BestBidValue;
        private OBVENO.Types.OBVENOMarketDepthEventArgs? BestAskValue;
        private bool _mouseEventsIsLocked;
        private IDomContainer _domContainer;
        /// <summary>
        /// Last mouse-down arguments. They are replayed as a mouse-up when capture is lost while
        /// the button is still down.
        /// </summary>
        private RenderControlMouseEventArgs _lastMouseEventArg;
        /// <summary>
        /// Pixel ranges (start, end) of the order-entry columns from the last frame. While the
        /// pointer is strictly inside one, StepAutoCenter cancels the pending centre.
        /// </summary>
        private readonly List<Pair<int, int>> sideWaitedUpdateFlushColumns = new List<Pair<int, int>>();
        /// <summary>
        /// From here on, each field mirrors a dependency property. The property's change callback
        /// writes the field and the getter reads it, so background loops read settings without
        /// GetValue.
        /// </summary>
        private int RowHeightCache = 10;
        private bool simpleOrderEntryCache;
        private int autoCenterIntervalCache = 1;
        private int autoCenterSpeedCache = 1;
        private Color _backColor = Color.SlateGray;
        private bool showEmptyPricelevelsCache;
        private string VolumeFormatCache = "N0";
        private bool VolumeMinimizeValuesCache;
        private bool LockedCache;
        private int DigitsCache = 1;
        private decimal TickSizeCache = 1;
        private decimal TickCostCache = 1;
        private int scaleCache = 1;
        private OBVENO.DataFeedsCore.Position CurrentPositionCache;
        private bool ShowCenterLineCache;
        private int CenterLineWidthCache = 2;
        private Color CenterLineColorCache = Color.Black;
        private decimal HighOfDayCache;
        private decimal LowOfDayCache;
        private decimal CumulativeAsksCache;
        private decimal CumulativeBidsCache;
        private OBVENO.DataFeedsCore.Security SecurityCache;
        private OBVENO.DataFeedsCore.Portfolio SelectedPortfolioCache;
        private decimal MaxBidVolumeCache;
        private decimal MaxAskVolumeCache;
        private OBVENO.Types.Tick LastTradeCache;
        /// <summary>
        /// Render backend handed to the base constructor. Changing it affects only controls
        /// constructed afterwards.
        /// </summary>
        public static RenderContextType PreferRenderContextType = RenderContextType.SkiaSharpDrawingLayout;

        /// <summary>
        /// Seeds CurrentPosition, LastTrade and a Security with TickSize 1, so drawing and order
        /// filtering have objects before real data arrives. Also subscribes the default black
        /// border pen so that edits to it redraw.
        /// </summary>
        public SmartDOMControl():base(PreferRenderContextType)
        {
            CurrentPosition = new OBVENO.DataFeedsCore.Position();
            LastTrade = new OBVENO.Types.Tick();
            Security = new OBVENO.DataFeedsCore.Security() {TickSize = 1};
            isTodayExpiration = false;
            ordersCache = new IndexedOrderBook(bidDepths, askDepths);
            ocoOrdersCache = new IndexedOrderBook(bidDepths, askDepths);
            _activeOrdersBorderPen = new PenSettings { Color = System.Windows.Media.Colors.Black };
            _activeOrdersBorderPen.PropertyChanged += ActiveOrdersBorderPen_PropertyChanged;
        }

        private int GetScrollOffset() => scrollOffset;

        /// <summary>
        /// Moves the ladder by pixels and carries one full row into priceLocation. With
        /// ActualRowHeight 20 and Scale 1, an offset of 18 plus 3 gives 21, so priceLocation rises
        /// by 1 and the offset becomes 1. At most one row is carried per call.
        /// </summary>
        private void SetScrollOffset(int value)
        {
            var offset = value;
            if (offset >= ActualRowHeight)
            {
                SetPriceLocation(GetActualPriceLocation() + Scale);
                offset -= ActualRowHeight;
            }
            else if (offset <= -ActualRowHeight)
            {
                SetPriceLocation(GetActualPriceLocation() - Scale);
                offset += ActualRowHeight;
            }

            scrollOffset = offset;
        }

        private int GetRowsCount() => heightRowsCount;

        private void SetRowsCount(int value) => heightRowsCount = value;

        /// <summary>
        /// Distance in price levels from the top row to the middle row: Scale times half the row
        /// count, rounded up. With 25 rows and Scale 2 it is 2 × 13 = 26.
        /// </summary>
        private int GetMiddleOfRowCountInPricelevelValue() => Scale * (int)Math.Ceiling((decimal)GetRowsCount() / 2);

        private decimal GetActualPriceLocation() => priceLocation;

        /// <summary>
        /// Skips repeated values. Otherwise it stores the new top level, recomputes the real top
        /// price and requests a redraw. All scrolling and centring passes through here.
        /// </summary>
        private void SetPriceLocation(decimal value)
        {
            if (priceLocation == value)
                return;

            priceLocation = value;
            topPrice = GetActualPriceLocation() * TickSize;
            DrawNow();
        }

        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty UseWPFDpiProperty = System.Windows.DependencyProperty.Register(nameof(UseWPFDpi), typeof(bool), typeof(SmartDOMControl), new PropertyMetadata(false));
        public bool UseWPFDpi
        {
            get
            {
                return (bool)GetValue(UseWPFDpiProperty);
            }
            set
            {
                SetValue(UseWPFDpiProperty, value);
            }
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty RowHeightProperty = System.Windows.DependencyProperty.Register(nameof(RowHeight), typeof(int), typeof(SmartDOMControl), new UIPropertyMetadata(10, RowHeightProperty_PropertyChanged));
        /// <summary>
        /// Copies the new height into the cache and redraws. The row count is only recomputed later
        /// by resize, Init or a centring call, so until then DrawRows uses the old count.
        /// </summary>
        private static void RowHeightProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (int)e.NewValue;
            control.RowHeightCache = newValue;
            control.DrawNow();
        }
        public int RowHeight
        {
            get => RowHeightCache;
            set => SetValue(RowHeightProperty, value);
        }
        /// <summary>
        /// Row height in device pixels, truncated: RowHeight 10 at DpiY 1.25 gives 12. Every y
        /// position, row count and scroll carry uses this value.
        /// </summary>
        public int ActualRowHeight
        {
            get
            {
                return (int)(RowHeight * DpiY);
            }
        }

        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty SimpleOrderEntryProperty = System.Windows.DependencyProperty.Register(nameof(SimpleOrderEntry), typeof(bool), typeof(SmartDOMControl), new UIPropertyMetadata(false, SimpleOrderEntryProperty_PropertyChanged));
        private static void SimpleOrderEntryProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (bool)e.NewValue;
            control.simpleOrderEntryCache = newValue;
            control.DrawNow();
        }
        public bool SimpleOrderEntry
        {
            get => simpleOrderEntryCache;
            set => SetValue(SimpleOrderEntryProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty AutoCenterIntervalProperty = System.Windows.DependencyProperty.Register(nameof(AutoCenterInterval), typeof(int), typeof(SmartDOMControl), new UIPropertyMetadata(1, AutoCenterIntervalProperty_PropertyChanged));
        private static void AutoCenterIntervalProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (int)e.NewValue;
            control.autoCenterIntervalCache = newValue;
            control.DrawNow();
        }
        public int AutoCenterInterval
        {
            get => autoCenterIntervalCache;
            set => SetValue(AutoCenterIntervalProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty AutoCenterSpeedProperty = System.Windows.DependencyProperty.Register(nameof(AutoCenterSpeed), typeof(int), typeof(SmartDOMControl), new UIPropertyMetadata(1, AutoCenterSpeedProperty_PropertyChanged));
        private static void AutoCenterSpeedProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (int)e.NewValue;
            control.autoCenterSpeedCache = newValue;
            control.DrawNow();
        }
        public int AutoCenterSpeed
        {
            get => autoCenterSpeedCache;
            set => SetValue(AutoCenterSpeedProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty BackColorProperty = System.Windows.DependencyProperty.Register(nameof(BackColor), typeof(System.Drawing.Color), typeof(SmartDOMControl), new UIPropertyMetadata(Color.SlateGray, BackColorProperty_PropertyChanged));
        private static void BackColorProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (System.Drawing.Color)e.NewValue;
            control._backColor = newValue;
            control.DrawNow();
        }
        public System.Drawing.Color BackColor
        {
            get => _backColor;
            set => SetValue(BackColorProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty ShowEmptyPricelevelsProperty = System.Windows.DependencyProperty.Register(nameof(ShowEmptyPricelevels), typeof(bool), typeof(SmartDOMControl), new UIPropertyMetadata(false, ShowEmptyPricelevelsProperty_PropertyChanged));
        private static void ShowEmptyPricelevelsProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (bool)e.NewValue;
            control.showEmptyPricelevelsCache = newValue;
            control.DrawNow();
        }
        public bool ShowEmptyPricelevels
        {
            get => showEmptyPricelevelsCache;
            set => SetValue(ShowEmptyPricelevelsProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty VolumeFormatProperty = System.Windows.DependencyProperty.Register(nameof(VolumeFormat), typeof(string), typeof(SmartDOMControl), new UIPropertyMetadata("N0", VolumeFormatProperty_PropertyChanged));
        private static void VolumeFormatProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (string)e.NewValue;
            control.VolumeFormatCache = newValue;
            control.DrawNow();
        }
        public string VolumeFormat
        {
            get => VolumeFormatCache;
            set => SetValue(VolumeFormatProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty VolumeMinimizeValuesProperty = System.Windows.DependencyProperty.Register(nameof(VolumeMinimizeValues), typeof(bool), typeof(SmartDOMControl), new PropertyMetadata(false, VolumeMinimizeValuesProperty_PropertyChanged));
        private static void VolumeMinimizeValuesProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (bool)e.NewValue;
            control.VolumeMinimizeValuesCache = newValue;
            control.DrawNow();
        }
        public bool VolumeMinimizeValues
        {
            get => VolumeMinimizeValuesCache;
            set => SetValue(VolumeMinimizeValuesProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty LockedProperty = System.Windows.DependencyProperty.Register(nameof(Locked), typeof(bool), typeof(SmartDOMControl), new UIPropertyMetadata(false, LockedProperty_PropertyChanged));
        /// <summary>
        /// Updates only the cache and requests no redraw. The Digits, TickCost and CenterLineWidth
        /// callbacks below behave the same way.
        /// </summary>
        private static void LockedProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (bool)e.NewValue;
            control.LockedCache = newValue;
        }
        public bool Locked
        {
            get => LockedCache;
            set => SetValue(LockedProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty DigitsProperty = System.Windows.DependencyProperty.Register(nameof(Digits), typeof(int), typeof(SmartDOMControl), new UIPropertyMetadata(1, DigitsProperty_PropertyChanged));
        private static void DigitsProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (int)e.NewValue;
            control.DigitsCache = newValue;
        }
        public int Digits
        {
            get => DigitsCache;
            set => SetValue(DigitsProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty TickSizeProperty = System.Windows.DependencyProperty.Register(nameof(TickSize), typeof(decimal), typeof(SmartDOMControl), new UIPropertyMetadata((decimal) 1.0, TickSizeProperty_PropertyChanged));
        /// <summary>
        /// Besides the cache, passes the new step to both order caches so their price indexing
        /// follows it. No redraw is requested here.
        /// </summary>
        private static void TickSizeProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (decimal)e.NewValue;
            control.TickSizeCache = newValue;
            // invalidate markets
            control.ordersCache.SetPriceStep(newValue);
            control.ocoOrdersCache.SetPriceStep(newValue);
        }
        public decimal TickSize
        {
            get => TickSizeCache;
            set => SetValue(TickSizeProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty TickCostProperty = System.Windows.DependencyProperty.Register(nameof(TickCost), typeof(decimal), typeof(SmartDOMControl), new UIPropertyMetadata((decimal) 1.0, TickCostProperty_PropertyChanged));
        private static void TickCostProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (decimal)e.NewValue;
            control.TickCostCache = newValue;
        }
        public decimal TickCost
        {
            get => TickCostCache;
            set => SetValue(TickCostProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty ScaleProperty = System.Windows.DependencyProperty.Register(nameof(Scale), typeof(int), typeof(SmartDOMControl), new UIPropertyMetadata(1, ScaleProperty_PropertyChanged));
        /// <summary>
        /// async void callback. It updates the cache and both order caches' scale right away. The
        /// histogram refresh, order cache refresh and recentre run after a 50 ms delay, once the
        /// callback has already returned to the property system.
        /// </summary>
        private static async void ScaleProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (int)e.NewValue;
            control.scaleCache = newValue;
            control.ordersCache.SetScaleDecimals(newValue);
            control.ocoOrdersCache.SetScaleDecimals(newValue);
            await Task.Delay(50);
            control.OnReceivingAllPrice();
            control.RefreshInvalidators();
            control.CenterPrice();
        }
        public int Scale
        {
            get => scaleCache;
            set => SetValue(ScaleProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty ShowCenterLineProperty = System.Windows.DependencyProperty.Register(nameof(ShowCenterLine), typeof(bool), typeof(SmartDOMControl), new UIPropertyMetadata(false, ShowCenterLineProperty_PropertyChanged));
        private static void ShowCenterLineProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (bool)e.NewValue;
            control.ShowCenterLineCache = newValue;
            // need forse redraw
            control.DrawNow();
        }
        /// <summary>
        /// Plain property, not a dependency property; ReceivePnL replaces it. HighOfDay, the
        /// cumulative totals and the max volumes below are plain fields too.
        /// </summary>
        public OBVENO.DataFeedsCore.Position CurrentPosition
        {
            get => CurrentPositionCache;
            set => CurrentPositionCache = value;
        }
        public bool ShowCenterLine
        {
            get => ShowCenterLineCache;
            set => SetValue(ShowCenterLineProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty CenterLineWidthProperty = System.Windows.DependencyProperty.Register(nameof(CenterLineWidth), typeof(int), typeof(SmartDOMControl), new UIPropertyMetadata(2, CenterLineWidthProperty_PropertyChanged));
        private static void CenterLineWidthProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (int)e.NewValue;
            control.CenterLineWidthCache = newValue;
        }
        public int CenterLineWidth
        {
            get => CenterLineWidthCache;
            set => SetValue(CenterLineWidthProperty, value);
        }
        // ReSharper disable twice InconsistentNaming
        public static readonly System.Windows.DependencyProperty CenterLineColorProperty = System.Windows.DependencyProperty.Register(nameof(CenterLineColor), typeof(System.Drawing.Color), typeof(SmartDOMControl), new UIPropertyMetadata(Color.Black, CenterLineColorProperty_PropertyChanged));
        private static void CenterLineColorProperty_PropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (SmartDOMControl)d;
            var newValue = (System.Drawing.Color)e.NewValue;
            control.CenterLineColorCache = newValue;
            control.DrawNow();
        }
        public System.Drawing.Color CenterLineColor
        {
            get => CenterLineColorCache;
            set => SetValue(CenterLineColorProperty, value);
        }
        
        public static readonly DependencyProperty CancelAllCommandProperty =
            DependencyProperty.Register(nameof(CancelAllCommand), typeof(ICommand), typeof(SmartDOMControl),
                new PropertyMetadata(default(ICommand)));

        public ICommand CancelAllCommand
        {
            get => (ICommand) GetValue(CancelAllCommandProperty);
            set => SetValue(CancelAllCommandProperty, value);
        }

        public static readonly DependencyProperty CancelAsksCommandProperty =
            DependencyProperty.Register(nameof(CancelAsksCommand), typeof(ICommand), typeof(SmartDOMControl),
                new PropertyMetadata(default(ICommand)));

        public ICommand CancelAsksCommand
        {
            get => (ICommand) GetValue(CancelAsksCommandProperty);
            set => SetValue(CancelAsksCommandProperty, value);
        }

        public static readonly DependencyProperty CancelBidsCommandProperty =
            DependencyProperty.Register(nameof(CancelBidsCommand), typeof(ICommand), typeof(SmartDOMControl),
                new PropertyMetadata(default(ICommand)));

        public ICommand CancelBidsCommand
        {
            get => (ICommand) GetValue(CancelBidsCommandProperty);
            set => SetValue(CancelBidsCommandProperty, value);
        }

        public static readonly DependencyProperty CancelOrdersCommandProperty =
            DependencyProperty.Register(nameof(CancelOrdersCommand), typeof(ICommand), typeof(SmartDOMControl),
                new PropertyMetadata(default(ICommand)));

        public ICommand CancelOrdersCommand
        {
            get => (ICommand) GetValue(CancelOrdersCommandProperty);
            set => SetValue(CancelOrdersCommandProperty, value);
        }
        public static readonly DependencyProperty OpenOrderCommandProperty =
            DependencyProperty.Register(nameof(OpenOrderCommand), typeof(ICommand), typeof(SmartDOMControl),
                new PropertyMetadata(default(ICommand)));

        public ICommand OpenOrderCommand
        {
            get => (ICommand) GetValue(OpenOrderCommandProperty);
            set => SetValue(OpenOrderCommandProperty, value);
        }
        
        public static readonly DependencyProperty ModifyOrderCommandProperty =
            DependencyProperty.Register(nameof(ModifyOrderCommand), typeof(ICommand), typeof(SmartDOMControl),
                new PropertyMetadata(default(ICommand)));

        public ICommand ModifyOrderCommand
        {
            get => (ICommand) GetValue(ModifyOrderCommandProperty);
            set => SetValue(ModifyOrderCommandProperty, value);
        }

        public static readonly DependencyProperty ActiveOrdersBorderProperty =
            DependencyProperty.Register(nameof(ActiveOrdersBorder), typeof(PenSettings), typeof(SmartDOMControl),
                new PropertyMetadata(null, ActiveOrdersBorder_Changed));

        private PenSettings _activeOrdersBorderPen;

        private static void ActiveOrdersBorder_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as SmartDOMControl)?.ChangeActiveOrdersBorderPen(e.NewValue as PenSettings ??
                                                                (d as SmartDOMControl)
                                                                ?._activeOrdersBorderPen);

        public PenSettings ActiveOrdersBorder
        {
            get => (PenSettings) GetValue(ActiveOrdersBorderProperty);
            set => SetValue(ActiveOrdersBorderProperty, value);
        }

        /// <summary>
        /// Overwritten by DrawRows on every frame from the container's current day, converted from
        /// price levels to real prices with TickSize.
        /// </summary>
        public decimal HighOfDay
        {
            get => HighOfDayCache;
            set => HighOfDayCache = value;
        }

        public decimal LowOfDay
        {
            get => LowOfDayCache;
            set => LowOfDayCache = value;
        }

        /// <summary>
        /// Recomputed by each MarketDepthChanged call as the sum of all live volumes on that side.
        /// </summary>
        public decimal CumulativeAsks
        {
            get => CumulativeAsksCache;
            set => CumulativeAsksCache = value;
        }

        public decimal CumulativeBids
        {
            get => CumulativeBidsCache;
            set => CumulativeBidsCache = value;
        }

        private bool IsMouseEventsLocked() => _mouseEventsIsLocked;

        /// <summary>
        /// Write-only switch. While set, all mouse handlers and the wheel return at once. Init sets
        /// it for the first second.
        /// </summary>
        public bool MouseEventsIsLocked
        {
            set => _mouseEventsIsLocked = value;
        }

        private IDomContainer GetDomContainer() => _domContainer;

        /// <summary>
        /// Must be set before drawing and auto-centring. DrawRows, StepAutoCenter, GetHistogram and
        /// OpenNoteSettings use it without a null check, and DrawRows and StepAutoCenter log what
        /// they catch.
        /// </summary>
        public IDomContainer DomContainer
        {
            set => _domContainer = value;
        }
        public OBVENO.DataFeedsCore.Security Security
        {
            get => SecurityCache;
            set => SecurityCache = value;
        }
        public OBVENO.DataFeedsCore.Portfolio SelectedPortfolio
        {
            get => SelectedPortfolioCache;
            set => SelectedPortfolioCache = value;
        }

        public decimal MaxBidVolume
        {
            get => MaxBidVolumeCache;
            set => MaxBidVolumeCache = value;
        }

        public decimal MaxAskVolume
        {
            get => MaxAskVolumeCache;
            set => MaxAskVolumeCache = value;
        }

        public OBVENO.Types.Tick LastTrade
        {
            get => LastTradeCache;
            set => LastTradeCache = value;
        }

        /// <summary>
        /// Never returns null. When unset, each read returns a new default object, so anything
        /// written to it is lost.
        /// </summary>
        public OBVENO.Types.OBVENOMarketDepthEventArgs BestBid
        {
            get => BestBidValue ?? new OBVENO.Types.OBVENOMarketDepthEventArgs();
            set => BestBidValue = value;
        }

        public OBVENO.Types.OBVENOMarketDepthEventArgs BestAsk
        {
            get => BestAskValue ?? new OBVENO.Types.OBVENOMarketDepthEventArgs();
            set => BestAskValue = value;
        }

        /// <summary>
        /// Device-pixel factor given to Init. It scales RowHeight into ActualRowHeight.
        /// </summary>
        public double DpiY { get; private set; } = 1;

        private void SetDpiY(double value) => DpiY = value;

        public IEnumerable<SyveFen.TradingModule.Columns.IColumn> Columns => _columns.Cache;
        /// <summary>
        /// When false, the render loop does not invalidate and StepAutoCenter returns at once.
        /// DrawNow still sets the dirty flag, so the next allowed pass draws.
        /// </summary>
        public bool AllowDraw { get; set; } = true;

        public event Action? WFMouseEnter;
        /// <summary>
        /// Sets the FpsWatcher's maximum and non-interactive rates. InteractedResetPeriod is fixed
        /// at 300 here.
        /// </summary>
        public void SetFps(int maxFps, int minFps)
        {
            fpsWatcher.MaxFps = maxFps;
            fpsWatcher.NonInteractiveFps = minFps;
            fpsWatcher.InteractedResetPeriod = 300;
        }

        /// <summary>
        /// Wires mouse handlers to the base control's events and starts the render and auto-centre
        /// loops. Each call subscribes again and starts both loops again.
        /// </summary>
        public void Init(double dpiY)
        {
            SetDpiY(dpiY);
            // InternalResize ignores resizes before Init, so height is still 1 here. With the
            // default row height this gives 0 rows until the next resize or centring call.
            SetRowsCount(height / ActualRowHeight);

            RenderControlMouseMove += (a, e) =>
            {
                if (IsMouseEventsLocked())
                    return;

                mousePosition = new System.Windows.Point(e.X, e.Y);

                foreach (var column in Columns)
                    column.MouseMove(mousePosition);

                var price = GetPriceByYAxis(e.Y);
                // Redraws when the pointer enters another price row. It also redraws on every move
                // within two rows of the bottom edge, where column buttons are drawn.
                if (price != lastMousePrice || e.Y > height - 2 * ActualRowHeight)
                {
                    fpsWatcher.SetInteracted();
                    DrawNow();
                    lastMousePrice = price;
                }
            };
            RenderControlMouseDown += (a, e) =>
            {
                if (IsMouseEventsLocked())
                    return;

                _lastMouseEventArg = e;
                fpsWatcher.SetInteracted();
                // Captures the mouse for this element and its subtree, so the matching mouse-up
                // reaches DomBox1_MouseUp even outside the control.
                Mouse.Capture(this, CaptureMode.SubTree);
                downed = true;

                // A double-click goes only to OnMouseDoubleClick. Columns get no MouseDown for it,
                // and downed stays set until the next mouse-up.
                if (e.Clicks == 2)
                {
                    OnMouseDoubleClick(new System.Windows.Point(e.X, e.Y));
                    return;
                }

                foreach (var column in Columns)
                    column.MouseDown(new System.Windows.Point(e.X, e.Y));

                DrawNow();
            };
            RenderControlMouseCaptureChanged += DomBox1_MouseCaptureChanged;
            RenderControlMouseUp += DomBox1_MouseUp;
            RenderControlMouseEnter += OnMouseEnter;
            RenderControlResize += RenderControl_SizeChanged;
            // Mouse input is ignored for one second after Init, then a delayed continuation clears
            // the lock.
            MouseEventsIsLocked = true;
            initialized = true;
            Task.Delay(1000).ContinueWith(t =>
            {
                MouseEventsIsLocked = false;
                return false;
            });
            // Both loops run until Dispose sets destroyed.
            Task.Run(RenderBackgroundLoop);
            Task.Run(MouseCenterLoop);
        }
        /// <summary>
        /// Unsets both best quotes, so BestBid and BestAsk return new defaults. The next depth
        /// batch with a bid centres the ladder again, and best quotes are derived from the book
        /// once more. The depth dictionaries are not cleared here; SetSecurity does that.
        /// </summary>
        public void ClearDomData()
        {
            BestAsk = default;
            BestBid = default;
            firstCentering = false;
            useConnectorBestBidAsk = false;
        }
        /// <summary>
        /// Resets the stored pointer to (0,0). Order-column ranges start at x 1 or later and are
        /// tested with strict bounds, so this also lets auto-centring run again.
        /// </summary>
        public void OnMouseLeave()
        {
            mousePosition = default;

            foreach (var column in Columns)
                column.OnMouseLeave();
        }
        /// <summary>
        /// Only histogram columns are told to reload for the instrument; other columns just get the
        /// redraw.
        /// </summary>
        public void OnReceivingAllPrice()
        {
            foreach (var column in Columns.OfType<SyveFen.TradingModule.Columns.HistogramColumn>())
                column.OnChangeInstrument();

            DrawNow();
        }
        /// <summary>
        /// Must run after columns are added, removed or reweighted. GetColumnWidth divides by
        /// ColumnEmWidth, and while it is 0 that decimal division throws.
        /// </summary>
        public void RecalculateWidth(bool redraw = true)
        {
            ColumnEmWidth = Columns.Sum(static a => a.Width);
            if (redraw)
                DrawNow();
        }
        public Candle GetHistogram(SyveFen.TradingModule.HistogramInterval interval)
        {
            var candle = GetDomContainer().GetCandle(interval);

            // With Scale 1 the container's candle is returned as is; otherwise it is regrouped to
            // the current scale.
            return Scale == 1 ? candle : candle.ScaleIt(Scale, false, true);
        }
        public void OpenNoteSettings(SyveFen.TradingModule.Columns.RowNote note, SyveFen.TradingModule.Columns.NotesColumn column)
        {
            GetDomContainer().OpenNoteSettings(note, column);
        }
        /// <summary>
        /// Redraws only when at least one column reports a pending update flush. Exceptions from
        /// the columns are logged, not thrown.
        /// </summary>
        public void ShowFlush()
        {
            try
            {
                if (!Columns.Any(static a => a.IsWaitingForUpdateFlush()))
                    return;

                fpsWatcher.SetInteracted();
                DrawNow();
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Jumps straight to the computed top level, without the smooth scroll. A result of 0 (best
        /// bid price 0) leaves the position unchanged but still redraws.
        /// </summary>
        public void CenterPrice()
        {
            var price = GetNearestPriceLocationForCenter();
            if (price != 0)
                SetPriceLocation(price);

            DrawNow();
        }
        /// <summary>
        /// Puts the given price level in the middle row by making the top level price + Scale ×
        /// ceil(rows / 2). With 25 rows, Scale 1 and price 1000, the top row becomes 1013. A price
        /// of 0 reuses the last centred price, and if that is 0 too nothing moves.
        /// </summary>
        public void CenterByPrice(decimal price)
        {
            if (price == default(decimal))
                price = lastCenterPrice;

            lastCenterPrice = price;

            if (price == default(decimal))
                return;

            SetRowsCount(height / ActualRowHeight);

            SetPriceLocation(price + GetMiddleOfRowCountInPricelevelValue());
        }

        /// <summary>
        /// Regular orders at a real price. DrawActiveOrdersBorder calls this for every drawn row.
        /// </summary>
        public IEnumerable<OBVENO.DataFeedsCore.Order> GetOrdersBytPrice(decimal price)
        {
            return ordersCache.GetOrderByPriceLevel(price);
        }

        public IEnumerable<OBVENO.DataFeedsCore.Order> GetOcoOrdersByPrice(decimal price)
        {
            return ocoOrdersCache.GetOrderByPriceLevel(price);
        }

        /// <summary>
        /// Asks the order cache for the smallest order volume at that price on the given side.
        /// </summary>
        public decimal GetVolumeBefore(decimal price, OBVENO.DataFeedsCore.OrderDirections direction)
        {
            return ordersCache.GetMinOrderVolumeByPriceLevel(price, direction);
        }
        /// <summary>
        /// DeInit runs first. Setting destroyed ends both loops at their next check, so a loop
        /// already waiting in its delay can run one more pass.
        /// </summary>
        public void Dispose()
        {
            DeInit();
            cts.Cancel();
            destroyed = true;
        }
        private void RefreshInvalidators()
        {
            ordersCache.Update();
            ocoOrdersCache.Update();
        }
        private void OnMouseEnter(object sender, EventArgs e) => WFMouseEnter?.Invoke();

        private void RenderControl_SizeChanged(object sender, EventArgs e) => InternalResize();
        /// <summary>
        /// Before Init this returns without storing the size. After Init, size is clamped to at
        /// least 1 pixel each way, and the row count and a fast redraw follow.
        /// </summary>
        private void InternalResize()
        {
            if (!initialized)
                return;
            try
            {
                width = Math.Max(CanvasWidth, 1);
                height = Math.Max(CanvasHeight, 1);
                SetRowsCount(height / ActualRowHeight);
                fpsWatcher.SetInteracted();
                DrawNow();
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, "InternalResize", ex, true);
            }
        }

        /// <summary>
        /// Polls at FpsWatcher's pace instead of drawing inside DrawNow, so many DrawNow calls
        /// between two polls cost one invalidation. ConfigureAwait(false) keeps the loop off the UI
        /// thread.
        /// </summary>
        private async void RenderBackgroundLoop()
        {
            while (!destroyed)
            {
                await Task.Delay(fpsWatcher.MaxFpsDelay).ConfigureAwait(false);
                if (fpsWatcher.IsReadyForDrawing && AllowDraw)
                {
                    if (IsVisible)
                    {
                        // Re-entering visibility forces a redraw, because needsDrawing was cleared
                        // while the control was hidden.
                        if (!rendering)
                        {
                            rendering = true;
                            DrawNow();
                        }
                        if (needsDrawing)
                        {
                            try
                            {
                                InvalidateAsync();
                            }
                            catch (Exception ex)
                            {
                                Utils.Common.Logging.LoggerHelper.LogError(this, "await SendDrawin" +
                                                                 "gRequestAsync() -> InvalidateVisual()", ex, true);
                            }
                        }
                    }
                    else
                    {
                        // While hidden, dirty marks are dropped, and the next visible pass draws
                        // once through the branch above.
                        needsDrawing = false;
                        rendering = false;
                    }
                }
            }
        }
        /// <summary>
        /// Ticks roughly every 10 ms while the control is visible. StepAutoCenter's counter turns
        /// these ticks into scroll steps, and exceptions are logged so the loop keeps running.
        /// </summary>
        private async void MouseCenterLoop()
        {
            while (!destroyed)
            {
                await Task.Delay(10).ConfigureAwait(false);

                if (!IsVisible)
                    continue;

                try
                {
                    StepAutoCenter();
                }
                catch (Exception ex)
                {
                    Utils.Common.Logging.LoggerHelper.LogError(this, "MouseCenter()", ex, true);
                }
            }
        }
        /// <summary>
        /// Two parts. First, a timer that sets needToAutoCenter at each multiple of
        /// AutoCenterInterval seconds since midnight and reports the last five seconds of the
        /// countdown to the container. Second, a throttled smooth scroll that moves the top level
        /// toward GetNearestPriceLocationForCenter until they match.
        /// </summary>
        private void StepAutoCenter()
        {
            try
            {
                if (!AllowDraw) return;
                // A changed interval cancels any pending centre and resets the container countdown
                // before rescheduling below.
                if (AutoCenterInterval != lastAutoCenterInterval)
                {
                    needToAutoCenter = false;
                    GetDomContainer().SetTimeToAutoCenter(0);
                }
                if (DateTime.Now >= autoCenterTime || AutoCenterInterval != lastAutoCenterInterval)
                {
                    // Year 1 means autoCenterTime has never been set. So neither the first
                    // scheduling nor a change of interval triggers a centre; only an elapsed,
                    // unchanged interval does.
                    if (autoCenterTime.Year != 1 && AutoCenterInterval == lastAutoCenterInterval)
                        needToAutoCenter = true;

                    // Rounds the time down to the interval and adds one interval. With interval 15
                    // at 10:00:07, seconds since midnight are 36007, minus 36007 % 15 = 7 gives
                    // 36000, so the next centre is at 10:00:15.
                    var now = DateTime.Now - DateTime.Today;
                    var current = now.TotalSeconds;
                    current = current - current % AutoCenterInterval;
                    autoCenterTime = DateTime.Today.AddSeconds(current + AutoCenterInterval);
                    lastAutoCenterInterval = AutoCenterInterval;
                }
                else
                {
                    var timeToCenter = autoCenterTime - DateTime.Now;
                    // Convert.ToInt32 rounds to nearest, with ties to even, so 4.6 s left is
                    // reported as 5.
                    var tts = Convert.ToInt32(timeToCenter.TotalSeconds);
                    if (tts != oldSeconds)
                    {
                        oldSeconds = tts;
                        if (oldSeconds <= 5)
                            GetDomContainer().SetTimeToAutoCenter(tts);
                    }
                }
                if (!needToAutoCenter)
                    return;
                // A pointer inside an order column cancels this centre entirely; it is not just
                // postponed.
                lock (sideWaitedUpdateFlushColumns)
                {
                    foreach (var pair in sideWaitedUpdateFlushColumns)
                    {
                        if (mousePosition.X > pair.First && mousePosition.X < pair.Second)
                        {
                            needToAutoCenter = false;
                            return;
                        }
                    }
                }
                // With AutoCenterSpeed 1 a step is taken on every 29th pass, about every 290 ms.
                // With speed 29 or more, every pass takes a step.
                stepAutoCenter++;
                if (stepAutoCenter < 30 - AutoCenterSpeed)
                    return;

                var inv = false;
                stepAutoCenter = 0;

                // BestBid is never null, so this only requires a known bid price.
                if (!isTodayExpiration && BestBid != null && BestBid.price != 0)
                {
                    // A top level of 0 means the ladder was never placed, so it jumps first.
                    if (GetActualPriceLocation() == 0)
                        CenterPrice();

                    SetRowsCount(height / ActualRowHeight);

                    var nearestPriceLocation = GetNearestPriceLocationForCenter();
                    // Treats the level difference as rows and expresses it as a percentage of the
                    // height. A difference of 5 levels with 20-pixel rows and height 500 gives 5 ×
                    // 20 × 100 / 500 = 20.
                    var percentInRowCount = Math.Abs(nearestPriceLocation - GetActualPriceLocation()) * ActualRowHeight * 100 / (decimal)height;

                    // Beyond 40% of the height the ladder jumps instead of scrolling.
                    if (percentInRowCount > 40)
                    {
                        CenterPrice();
                        return;
                    }

                    // Pixels per step grow with distance: 1 up to 10%, 2 up to 20%, 3 up to 30%,
                    // then percent / 10 truncated, which gives 3 or 4 below the 40% cut-off.
                    var scrollSpeed = 4;
                    if (percentInRowCount <= 10)
                        scrollSpeed = 1;
                    else if (percentInRowCount <= 20)
                        scrollSpeed = 2;
                    else if (percentInRowCount <= 30)
                        scrollSpeed = 3;
                    else
                        scrollSpeed = (int)(percentInRowCount / 10);

                    // Scrolling up increases the pixel offset and scrolling down decreases it.
                    // SetScrollOffset turns each full row into a Scale step of the top level.
                    if (nearestPriceLocation == GetActualPriceLocation())
                    {
                        needToAutoCenter = false;
                    }
                    else if (nearestPriceLocation > GetActualPriceLocation())
                    {
                        SetScrollOffset(GetScrollOffset() + scrollSpeed);
                        inv = true;
                    }
                    else if (nearestPriceLocation < GetActualPriceLocation())
                    {
                        SetScrollOffset(GetScrollOffset() - scrollSpeed);
                        inv = true;
                    }
                }

                if (!inv)
                    return;

                fpsWatcher.SetInteracted();
                DrawNow();
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Computes the top-row level that puts the best bid about mid-screen. With empty levels
        /// shown, rows are consecutive prices. Otherwise only existing book levels are drawn, so
        /// the target is chosen by counting levels.
        /// </summary>
        private int GetNearestPriceLocationForCenter()
        {
            // BestBid is never null, so only a zero price gives 0, which callers read as no
            // target.
            if (BestBid?.price == 0)
                return 0;

            var actualCenterPoint = BestBid.price;
            int maxBid;
            lock (bidDepths)
            {
                if (!bidDepths.Any())
                    maxBid = 0;
                else
                    maxBid = bidDepths.Values.Max(static a => a.price);
            }

            // When the stored best bid is more than one level away from the highest bid in the
            // book, the book wins and the mismatch is logged. An empty bid book gives 0 here.
            if (Math.Abs(actualCenterPoint - maxBid) > 1)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this,
                    $"GetNearestPriceLocationForCenter bestbid:{maxBid} bestbidvalue:{actualCenterPoint}");
                actualCenterPoint = maxBid;
            }

            SetRowsCount(height / ActualRowHeight);

            // Consecutive rows: the top level is the bid plus half the rows. With 25 rows, Scale 1
            // and bid 1000 the top row is 1013.
            if (ShowEmptyPricelevels)
                return actualCenterPoint + GetMiddleOfRowCountInPricelevelValue();

            var prices = new List<OBVENO.Types.OBVENOMarketDepthEventArgs>();
            List<OBVENO.Types.OBVENOMarketDepthEventArgs> asks;
            lock (askDepths)
            {
                // Asks and then bids, each sorted high to low, matching the row order that
                // DrawRows uses.
                asks = askDepths.Values.OrderByDescending(static a => a.price).ToList();
                prices.AddRange(asks);
            }

            lock (bidDepths)
            {
                prices.AddRange(bidDepths.Values.OrderByDescending(a => a.price));
            }

            var result = actualCenterPoint;
            if (prices.Any())
            {
                // If all levels fit, the top row sits above the highest ask by half the spare
                // rows. With 30 rows, 10 levels, Scale 1 and top ask 1010, the result is 1010 + 20
                // / 2 = 1020.
                if (prices.Count < GetRowsCount())
                    result = prices[0].price + Scale * (GetRowsCount() - prices.Count) / 2;
                else
                {
                    // Otherwise the top row is the ask that many levels above the lowest ask. With
                    // 40 asks and a middle of 13, index 26 is chosen. When the index is not
                    // positive, the result moves above the highest ask by its magnitude: 5 asks
                    // give index -9 and the highest ask plus 9.
                    var newCloseIndex = asks.Count - 1 - GetMiddleOfRowCountInPricelevelValue();
                    if (newCloseIndex > 0)
                        result = asks[newCloseIndex].price;
                    else if (asks.Count > 0)
                        result = asks[0].price - newCloseIndex;
                }
            }

            return result;
        }
        /// <summary>
        /// Keeps orders for the current Security and SelectedPortfolio. The query is lazy, so it
        /// compares against the values current when it is enumerated.
        /// </summary>
        private IEnumerable<OBVENO.DataFeedsCore.Order> FilterOrders(IEnumerable<OBVENO.DataFeedsCore.Order> orders)
        {
            return
                from o in orders
                where o.Security == Security && o.Portfolio == SelectedPortfolio
                select o;
        }

        /// <summary>
        /// Folds one update into a running best side: bids take the maximum and asks the minimum.
        /// Starting from 0, positive ask prices leave it at 0, so in MarketDepthChanged only bids
        /// can make it positive. Other data types throw.
        /// </summary>
        private static int GetPriceProc(OBVENO.Types.OBVENOMarketDepthEventArgs arg, int bestSide)
        {
            switch (arg.type)
            {
                case OBVENO.Types.MarketDataType.Bid:
                    bestSide = Math.Max(bestSide, arg.price);
                    break;
                case OBVENO.Types.MarketDataType.Ask:
                    bestSide = Math.Min(bestSide, arg.price);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("arg.type", arg.type, null);
            }

            return bestSide;
        }
        /// <summary>
        /// Columns are asked in order, and the first that handles the key stops the others. Focus
        /// and a fast redraw follow either way.
        /// </summary>
        public void ProcessKeyDown(KeyEventArgs e)
        {
            foreach (var column in Columns)
                if (column.ProcessKeyDown(e))
                    break;

            Focus();
            fpsWatcher.SetInteracted();
            DrawNow();
        }

        /// <summary>
        /// Reached only from DomBox1_MouseUp for a single click that began with a press on this
        /// control.
        /// </summary>
        private void DomBoxMouseClick(RenderControlMouseEventArgs e)
        {
            if (IsMouseEventsLocked())
                return;
            foreach (var column in Columns)
                column.MouseClick(new System.Windows.Point(e.X, e.Y), e);

            Focus();
            fpsWatcher.SetInteracted();
            DrawNow();
        }
        /// <summary>
        /// Every column gets MouseUp. A single click whose press happened here also becomes a
        /// click. The finally block always releases capture and clears downed, even if a column
        /// throws.
        /// </summary>
        private void DomBox1_MouseUp(object sender, RenderControlMouseEventArgs e)
        {
            if (IsMouseEventsLocked())
                return;

            fpsWatcher.SetInteracted();
            try
            {
                foreach (var column in Columns)
                    column.MouseUp(new System.Windows.Point(e.X, e.Y));

                // Clicks comes from the up event; replayed capture-loss events carry the
                // mouse-down arguments instead.
                if (e.Clicks == 1 && downed)
                {
                    downed = false;
                    DomBoxMouseClick(e);
                    return;
                }

                downed = false;
                DrawNow();
            }
            finally
            {
                if (IsMouseCaptured)
                    Mouse.Capture(null);

                downed = false;
            }
        }
        /// <summary>
        /// When capture is lost while the button is still down, the stored mouse-down is replayed
        /// as a mouse-up. BeginInvoke defers the check, so a normal mouse-up, which clears downed
        /// before releasing capture, is not replayed.
        /// </summary>
        private void DomBox1_MouseCaptureChanged(object sender, RenderControlMouseCaptureEventArgs e)
        {
            if (e.WinForms)
                return;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (downed && !e.Captured)
                    DomBox1_MouseUp(sender, _lastMouseEventArg);
            }));
        }
        /// <summary>
        /// Every column gets the double-click; there is no early stop as in ProcessKeyDown.
        /// </summary>
        private void OnMouseDoubleClick(System.Windows.Point e)
        {
            if (IsMouseEventsLocked())
                return;
            foreach (var column in Columns)
                column.MouseDoubleClick(e);
            
            fpsWatcher.SetInteracted();
            DrawNow();
        }
        /// <summary>
        /// One notch moves one row. With empty levels shown that is one Scale step of the top
        /// level. Otherwise the top level jumps to the neighbouring existing book level, because
        /// only existing levels are drawn as rows.
        /// </summary>
        public void DomBoxMouseWheel(int delta)
        {
            if (IsMouseEventsLocked())
                return;

            if (ShowEmptyPricelevels)
            {
                if (delta > 0)
                    SetPriceLocation(GetActualPriceLocation() + Scale);

                if (delta < 0)
                    SetPriceLocation(GetActualPriceLocation() - Scale);

            }
            else
            {
                // Asks then bids, high to low, the same order as the drawn rows.
                var allPriceLevels = new List<OBVENO.Types.OBVENOMarketDepthEventArgs>();
                lock (askDepths)
                {
                    var tempAllPriceLevels = askDepths.Values.OrderByDescending(a => a.price).ToList();
                    allPriceLevels = tempAllPriceLevels;
                }

                lock (bidDepths)
                {
                    var tempAllPriceLevels = bidDepths.Values.OrderByDescending(a => a.price).ToList();
                    allPriceLevels.AddRange(tempAllPriceLevels);
                }

                // The current top row is the first level at or below the top level. If there is
                // none, every level lies above it and plain Scale steps are used.
                var close = allPriceLevels.FirstOrDefault(a => a.price <= GetActualPriceLocation());

                if (close == null)
                {
                    if (delta > 0)
                        SetPriceLocation(GetActualPriceLocation() + Scale);

                    if (delta < 0)
                        SetPriceLocation(GetActualPriceLocation() - Scale);
                }
                else
                {
                    var index = allPriceLevels.IndexOf(close);
                    if (delta > 0)
                    {
                        // Already at the highest level: stepping up is allowed only while the top
                        // stays below the highest price plus half the spare rows. With 30 rows, 10
                        // levels and a maximum of 1010, the limit is 1020, matching the padding
                        // GetNearestPriceLocationForCenter uses.
                        if (index - 1 < 0)
                        {
                            var maxPrice = allPriceLevels.First().price;
                            var canScroll = (GetRowsCount() - allPriceLevels.Count) / 2;
                            if (GetActualPriceLocation() < maxPrice + canScroll)
                            {
                                SetPriceLocation(GetActualPriceLocation() + Scale);
                            }
                        }
                        else
                        {
                            SetPriceLocation(allPriceLevels[index - 1].price);
                        }
                    }
                    if (delta < 0)
                    {
                        // At the lowest level, stepping down continues by Scale into empty space
                        // below the book.
                        if (index + 1 > allPriceLevels.Count - 1)
                        {
                            SetPriceLocation(GetActualPriceLocation() - Scale);
                        }
                        else
                        {
                            SetPriceLocation(allPriceLevels[index + 1].price);
                        }
                    }
                }
            }
            
            // Only marks interaction. SetPriceLocation already requested a redraw if the position
            // changed.
            fpsWatcher.SetInteracted();
        }
        /// <summary>
        /// Clears the current trades of every BuySellColumn, on both sides.
        /// </summary>
        public void CallClearAllCurrentTrades()
        {
            foreach (var column in Columns.OfType<SyveFen.TradingModule.Columns.BuySellColumn>())
                column.ClearTrades();
            
            DrawNow();
        }
        public void CallClearAllTrades()
        {
            foreach (var column in Columns.OfType<SyveFen.TradingModule.Columns.InformationalColumn>())
                column.Clear();
            
            DrawNow();
        }
        /// <summary>
        /// Here the ask side means BuySellColumn instances with IsBuy set; the bid variant below
        /// takes the rest.
        /// </summary>
        public void CallClearAskCurrentTrades()
        {
            foreach (var column in Columns.OfType<SyveFen.TradingModule.Columns.BuySellColumn>().Where(static a => a.IsBuy))
                column.ClearTrades();
            
            DrawNow();
        }
        public void CallClearBidCurrentTrades()
        {
            foreach (var column in Columns.OfType<SyveFen.TradingModule.Columns.BuySellColumn>().Where(static a => !a.IsBuy))
                column.ClearTrades();
            
            DrawNow();
        }
        /// <summary>
        /// Clears the values of every DomChanges column.
        /// </summary>
        public void CallAllDepthChanges()
        {
            foreach (var column in Columns.OfType<SyveFen.TradingModule.Columns.DomChanges>())
                column.ClearValues();

            DrawNow();
        }
        /// <summary>
        /// From now on, best quotes come only from the connector until ClearDomData is called. This
        /// one is applied at once.
        /// </summary>
        public void ConnectorBestBidAskUpdates(OBVENO.Types.OBVENOMarketDepthEventArgs bestQuote)
        {
            useConnectorBestBidAsk = true;
            UpdateBestSideValue(bestQuote);
        }
        /// <summary>
        /// Stores a bid or ask quote. Any quote, including other types, is then passed to every
        /// column, and column failures are logged.
        /// </summary>
        private void UpdateBestSideValue(OBVENO.Types.OBVENOMarketDepthEventArgs bestQuote)
        {
            if (bestQuote.type == OBVENO.Types.MarketDataType.Bid)
                BestBid = bestQuote;
            else if (bestQuote.type == OBVENO.Types.MarketDataType.Ask)
                BestAsk = bestQuote;
            
            try
            {
                foreach (var column in Columns)
                    column.BestBidAskUpdates(bestQuote);
            }
            catch (Exception e)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, "UpdateBestSideValue", e, true);
            }

            DrawNow();
        }

        /// <summary>
        /// Applies a batch of level updates under both book locks. It keeps the live and remembered
        /// dictionaries, per-side max and total volumes, and the first centring in step, then
        /// notifies columns and, unless the connector supplies them, re-derives best bid and ask.
        /// updates is enumerated several times, so a lazy sequence would be re-evaluated each time.
        /// </summary>
        public void MarketDepthChanged(IEnumerable<OBVENO.Types.OBVENOMarketDepthEventArgs> updates)
        {
            try
            {
                if (!updates.Any())
                    return;

                var actualBestSide = 0;
                // Ask lock first, then bid. Keep this order wherever both are held.
                lock (askDepths)
                {
                    lock (bidDepths)
                    {
                        foreach (var update in updates)
                        {
                            // Only until the first centring: tracks the highest bid in the batch,
                            // which becomes the centre below.
                            if (!firstCentering) actualBestSide = GetPriceProc(update, actualBestSide);

                            var clonedDepths = clonedAskDepths;
                            var depths = askDepths;
                            var defaultDepths = bidDepths;
                            if (update.type == OBVENO.Types.MarketDataType.Bid)
                            {
                                depths = bidDepths;
                                clonedDepths = clonedBidDepths;
                                defaultDepths = askDepths;
                            }

                            // The order cache sees each update of either side, but only once a
                            // Security is set.
                            if (Security != null)
                                ordersCache.SetMarketBid(update);

                            // Remembered side: zero volumes are neither stored nor removed. The
                            // first update at a price can be stored as the same object here and in
                            // the live dictionary, so in-place volume writes through either one
                            // show in both.
                            lock (clonedDepths)
                            {
                                if (update.Volume != 0)
                                {
                                    var isCached = clonedDepths.TryGetValue(update.price, out var cachedUpdate);
                                    if (!isCached)
                                    {
                                        clonedDepths.Add(update.price, update);
                                    }
                                    else
                                    {
                                        cachedUpdate.Volume = update.Volume;
                                        cachedUpdate.OrdersCount = update.OrdersCount;
                                    }
                                }
                            }

                            // Existing entries are updated in place, so references held elsewhere,
                            // such as BestBid, see new volumes.
                            if (!depths.TryGetValue(update.price, out var storedUpdate))
                                depths.Add(update.price, update);
                            else
                            {
                                storedUpdate.Volume = update.Volume;
                                storedUpdate.OrdersCount = update.OrdersCount;
                            }

                            // A zero volume removes the level after the in-place write above.
                            if (update.Volume == 0)
                                depths.Remove(update.price);

                            // A price now on this side is dropped from the other side, so a level
                            // that crosses from bid to ask is never in both.
                            defaultDepths.Remove(update.price);
                        }

                        // Totals are rebuilt from scratch on every batch, still under both locks.
                        MaxAskVolume = 0;
                        CumulativeAsks = 0;
                        foreach (var argAsk in askDepths.Values)
                        {
                            if (argAsk.Volume > MaxAskVolume)
                                MaxAskVolume = argAsk.Volume;

                            CumulativeAsks += argAsk.Volume;
                        }

                        MaxBidVolume = 0;
                        CumulativeBids = 0;
                        foreach (var argBid in bidDepths.Values)
                        {
                            if (argBid.Volume > MaxBidVolume)
                                MaxBidVolume = argBid.Volume;

                            CumulativeBids += argBid.Volume;
                        }
                    }
                }

                // Runs once per security or ClearDomData, and only if the batch contained a
                // positive bid.
                if (!firstCentering && actualBestSide > 0)
                {
                    firstCentering = true;
                    CenterByPrice(actualBestSide);
                }

                // Columns are notified after the locks are released.
                foreach (var column in Columns)
                    column.MarketDepthChanged(updates);

                // Best quotes come from the book here: the lowest non-empty ask and highest
                // non-empty bid. UpdateBestSideValue fires only when price or volume differs, and
                // it runs while that side's lock is held.
                if (!useConnectorBestBidAsk)
                {
                    lock (askDepths)
                    {
                        OBVENO.Types.OBVENOMarketDepthEventArgs? min = null;
                        var nonEmptyAsks = askDepths.Values.Where(static a => a.Volume != 0);
                        foreach (var item in nonEmptyAsks)
                        {
                            if (min == null ||
                                item.price < min.price)
                                min = item;
                        }

                        if (min != null)
                        {
                            if (BestAsk == null ||
                                (BestAsk.price != min.price || BestAsk.Volume != min.Volume))
                            {
                                BestAsk = min;
                                UpdateBestSideValue(BestAsk);
                            }
                        }
                    }
                    lock (bidDepths)
                    {
                        OBVENO.Types.OBVENOMarketDepthEventArgs? max = null;
                        var nonEmptyBids = bidDepths.Values.Where(static a => a.Volume != 0);
                        foreach (var item in nonEmptyBids)
                        {
                            if (max == null ||
                                item.price > max.price)
                                max = item;
                        }

                        if (max != null)
                        {
                            if (BestBid == null ||
                                (BestBid.price != max.price || BestBid.Volume != max.Volume))
                            {
                                BestBid = max;
                                UpdateBestSideValue(BestBid);
                            }
                        }
                    }
                }

                DrawNow();
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// LastTrade ends as the last tick of the batch, and an empty batch leaves it unchanged.
        /// Column failures are logged under their own message, and the redraw still happens.
        /// </summary>
        public void NewTrades(IEnumerable<OBVENO.Types.Tick> ticks)
        {
            try
            {
                foreach (var tick in ticks)
                    LastTrade = tick;

                try
                {
                    foreach (var column in Columns)
                        column.NewTrades(ticks);
                }
                catch (Exception e)
                {
                    Utils.Common.Logging.LoggerHelper.LogError(this, "LastTradeEvent or MarketDepthEvent", e, true);
                }

                DrawNow();
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, "LastTradeEvent", ex, true);
            }
        }
        /// <summary>
        /// Filtered to this security and portfolio, then handed to the OCO cache. Unlike
        /// ReceiveOrders, this runs even without a Security.
        /// </summary>
        public void ReceiveOCOOrders(IReadOnlyCollection<OBVENO.DataFeedsCore.Order> newOrders)
        {
            var orders = FilterOrders(newOrders);
            ocoOrdersCache.Update(orders);
            DrawNow();
        }
        /// <summary>
        /// Only Done and Failed orders are removed, and only from the regular cache. Other states
        /// just redraw.
        /// </summary>
        public void OrderChanged(OBVENO.DataFeedsCore.Order order)
        {
            if (order.State == OBVENO.DataFeedsCore.OrderStates.Done ||
                order.State == OBVENO.DataFeedsCore.OrderStates.Failed)
                ordersCache.RemoveOrder(order);

            DrawNow();
        }

        /// <summary>
        /// Ignored until a Security is set; otherwise the filtered orders go to the regular cache.
        /// </summary>
        public void ReceiveOrders(IEnumerable<OBVENO.DataFeedsCore.Order> orders)
        {
            if (Security == null)
                return;

            var filteredOrders = FilterOrders(orders);
            ordersCache.Update(filteredOrders);
            DrawNow();
        }
        public void ReceivePnL(OBVENO.DataFeedsCore.Position position)
        {
            CurrentPosition = position;
            DrawNow();
        }
        /// <summary>
        /// Switches instruments. It resets first centring, clears all four books under their own
        /// locks, resets LastTrade and centres on lastPrice. A lastPrice of 0 reuses the previous
        /// centre price. Best quotes and the connector flag are left as they were.
        /// </summary>
        public void SetSecurity(OBVENO.DataFeedsCore.Security security, bool isBond, string priceformat, decimal lastPrice)
        {
            isBondCurrentSecurity = isBond;
            priceFormatCurrentSecurity = priceformat;
            firstCentering = false;
            Security = security;

            lock (askDepths)
                askDepths.Clear();
            lock (bidDepths)
                bidDepths.Clear();
            lock (clonedAskDepths)
                clonedAskDepths.Clear();
            lock (clonedBidDepths)
                clonedBidDepths.Clear();

            LastTrade = new OBVENO.Types.Tick();
            CenterByPrice(lastPrice);
            DrawNow();
        }
        public void SetPortfolio(OBVENO.DataFeedsCore.Portfolio portfolio)
        {
            SelectedPortfolio = portfolio;
        }
        /// <summary>
        /// The IDomControl actions map onto the bound commands through TryExecute. An unbound
        /// command does nothing.
        /// </summary>
        void IDomControl.CancelOrders(List<OBVENO.DataFeedsCore.Order>? a) => CancelOrdersCommand?.TryExecute(a);
        void IDomControl.ModifyOrders(List<OBVENO.DataFeedsCore.Order>? a, decimal price) =>
            ModifyOrderCommand?.TryExecute(new ModifyOrderArgs
            {
                Orders = a,
                Price = price
            });
        void IDomControl.CancelAsks() => CancelAsksCommand?.TryExecute(null);
        void IDomControl.CancelBids() => CancelBidsCommand?.TryExecute(null);
        void IDomControl.CancelAll() => CancelAllCommand?.TryExecute(null);
        /// <summary>
        /// Builds the order request from the current Security and the given side, type and price.
        /// </summary>
        void IDomControl.OpenNewOrder(OBVENO.DataFeedsCore.OrderDirections a, OBVENO.DataFeedsCore.OrderTypes b,
            decimal price) => OpenOrderCommand?.TryExecute(new OpenOrderArgs
        {
            Price = price,
            Security = Security,
            Direction = a,
            OrderType = b,
        });
        
        System.Windows.Threading.Dispatcher IDomControl.Dispatcher => Dispatcher;
        /// <summary>
        /// Does not update ColumnEmWidth; call RecalculateWidth after changing columns.
        /// ClearColumns and the other column edits below behave the same way.
        /// </summary>
        public void AddColumns(IEnumerable<SyveFen.TradingModule.Columns.IColumn> columns)
        {
            if (columns == null)
                throw new ArgumentNullException("columns");
            
            _columns.AddRange(columns);
        }
        public void ClearColumns() => _columns.Clear();
        /// <summary>
        /// newIndex counts positions after removal: in [A, B, C], moving index 0 to index 2 gives
        /// [B, C, A].
        /// </summary>
        public void MoveColumn(int newIndex, int oldIndex)
        {
            lock (_columns.SyncRoot)
            {
                var c = _columns[oldIndex];
                _columns.Remove(c);
                _columns.Insert(newIndex, c);
            }
        }
        public void RemoveColumn(SyveFen.TradingModule.Columns.IColumn? column)
        {
            if (column == null)
                throw new ArgumentNullException("column");
            
            _columns.Remove(column);
        }
        public void InsertColumn(int index, SyveFen.TradingModule.Columns.IColumn? column)
        {
            if (column == null)
                throw new ArgumentNullException("column");
            
            _columns.Insert(index, column);
        }

        /// <summary>
        /// Non-bond prices go through string.Format, so priceFormatCurrentSecurity needs a {0}
        /// placeholder. Bonds join the whole part and the fraction in 1/320 units with no
        /// separator.
        /// </summary>
        public string GetPriceString(decimal price)
        {
            if (!isBondCurrentSecurity)
                return string.Format(priceFormatCurrentSecurity, price);

            // 101.5 gives whole 101 and fraction 0.5 × 320 = 160, joined as 101160. 101.25 gives
            // 10180.
            var whole = Math.Truncate(price);
            var fraction = Math.Truncate((price - whole) * 320);
            return Math.Truncate(price).ToString(CultureInfo.InvariantCulture) + string.Empty +
                   fraction.ToString(string.Empty, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With minimizing on, values above 1000 in magnitude are divided by 1000, or by 1,000,000
        /// from a million up, with no suffix added. 25,000 is formatted as 25 and 1,500,000 as 1.5.
        /// Exactly 1000 is left as is.
        /// </summary>
        public string GetVolumeString(decimal value)
        {
            var abs = Math.Abs(value);
            if (VolumeMinimizeValues && abs > 1000)
            {
                if (abs < 1000000)
                    return (value / 1000).ToString(VolumeFormat);

                return (value / 1000000).ToString(VolumeFormat);
            }

            return value.ToString(VolumeFormat);
        }

        /// <summary>
        /// Cuts the price down to a whole tick, then rounds to Digits. 101.37 with TickSize 0.25
        /// loses 0.12 and becomes 101.25. For negative prices, % truncates toward zero.
        /// </summary>
        public decimal ShrinkPrice(decimal price)
        {
            var rest = price % TickSize;
            return Math.Round(price - rest, Digits);
        }

        /// <summary>
        /// Converts a real price to a level by dividing by TickSize and truncating: 101.30 / 0.25 =
        /// 405.2 gives level 405.
        /// </summary>
        public OBVENO.Types.OBVENOMarketDepthEventArgs GetRowByPrice(decimal price, bool isAsk)
        {
            if (isAsk)
            {
                lock (askDepths)
                    return DictionaryExtensions.TryGetValue(askDepths, (int)(price / TickSize));
            }

            lock (bidDepths)
                return DictionaryExtensions.TryGetValue(bidDepths, (int)(price / TickSize));
        }

        /// <summary>
        /// Reads the remembered levels, but only on the far side of the best quote. Asks below the
        /// best ask and bids above the best bid give null. With a best ask at level 406 and
        /// TickSize 0.25, asking for 101.25 returns null.
        /// </summary>
        public OBVENO.Types.OBVENOMarketDepthEventArgs GetUnvailableRowByPrice(decimal price, bool isAsk)
        {
            if (isAsk)
            {
                if (price < BestAsk.price * TickSize)
                    return null;

                lock (clonedAskDepths)
                    return DictionaryExtensions.TryGetValue(clonedAskDepths, (int)(price / TickSize));
            }

            if (price > BestBid.price * TickSize)
                return null;

            lock (clonedBidDepths)
                return DictionaryExtensions.TryGetValue(clonedBidDepths, (int)(price / TickSize));
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old pen to the new one, so only the
        /// current pen triggers redraws.
        /// </summary>
        private void ChangeActiveOrdersBorderPen(PenSettings pen)
        {
            if (_activeOrdersBorderPen != null)
                _activeOrdersBorderPen.PropertyChanged -= ActiveOrdersBorderPen_PropertyChanged;

            _activeOrdersBorderPen = pen;

            if (_activeOrdersBorderPen != null)
                _activeOrdersBorderPen.PropertyChanged += ActiveOrdersBorderPen_PropertyChanged;
        }

        /// <summary>
        /// Only a change event with an empty property name redraws; events for named pen properties
        /// do not.
        /// </summary>
        private void ActiveOrdersBorderPen_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == string.Empty)
                DrawNow();
        }

        public System.Guid LoggerId { get; set; }
        /// <summary>
        /// Fixed name; assignments are ignored.
        /// </summary>
        public string LoggerName
        {
            get => "BRARIVIA.Controls - DOM Control";
            set { }
        }
        public Utils.Common.Logging.LoggingLevel LoggingLevel { get; set; }
        public Utils.Common.Logging.ILoggerSource ParentLoggerSource { get; set; }
        public Utils.Common.Collections.Synchronized.ICachedCollection<Utils.Common.Logging.ILoggerSource> ChildLoggerSources { get; }
        public event System.Action LoggerSettingsChanged;
        
        /// <summary>
        /// The base content renders into a lazily created DrawingLayout buffer, and EndRender runs
        /// even if BeginRender returned null or base rendering threw. The ladder itself is then
        /// drawn straight onto the outer context.
        /// </summary>
        protected override void OnRender(RenderContext renderContext)
        {
            renderBuffer ??= new DrawingLayout();
            RenderContext? cs = null;
            try
            {
                renderBuffer.SetSizeAndCheckIsNeedToRedraw(renderContext, 10, 10);
                cs = renderBuffer.BeginRender(renderContext);
                if (cs != null)
                    base.OnRender(cs);
            }
            finally
            {
                renderBuffer.EndRender(cs);
            }
            ForceDraw(renderContext);
        }
        
        private void ForceDraw(RenderContext cs)
        {
            try
            {
                fpsWatcher.ResetNonInteractiveTimer();
                // Takes the pixel shift once, so every row of this frame uses the same offset.
                renderScrollOffset = GetScrollOffset();
                // Cleared before drawing, so a DrawNow during this frame is not lost.
                needsDrawing = false;
                DrawRows(cs);

                if (ShowCenterLine)
                {
                    // Centres the line on the row top found by UpdateStat. With width 2 it starts
                    // 1 pixel above that row.
                    var centerLineY = CenterLineWidth / 2;
                    //draw bid-ask line in the middle
                    Rectangle rectangle = new Rectangle(0, barStartPosition - centerLineY, width, CenterLineWidth);
                    cs.FillRectangle(CenterLineColor, rectangle);
                }
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, "OnRender()", ex, true);
            }
        }

        /// <summary>
        /// Builds the frame's price-to-y map, draws all rows, then headers and buttons, and records
        /// the order-column pixel ranges. The map is published at the end even if drawing failed
        /// partway, so it may hold fewer rows.
        /// </summary>
        private void DrawRows(RenderContext cs)
        {
            var priceRows = new Dictionary<decimal, int>();
            // Target for UpdateStat: the row whose top is closest to half the height marks the
            // centre line.
            barEndPosition = height / 2;
            barStartPosition = 0;
            barEndOldValue = int.MaxValue;
            try
            {
                // The container's day high and low are price levels; they are stored as real
                // prices.
                var currentDay = GetDomContainer().GetCurrentDay();
                HighOfDay = currentDay.High * TickSize;
                LowOfDay = currentDay.Low * TickSize;
                cs.Clear(BackColor);

                try
                {
                    // Book-only mode: rows are existing levels at or below the top level, with no
                    // gaps between prices. Blank padding rows go above them and filler rows below.
                    if (!ShowEmptyPricelevels)
                    {
                        List<OBVENO.Types.OBVENOMarketDepthEventArgs> levels;
                        lock (askDepths)
                        {
                            levels = askDepths.Values
                                .Where(a => a.price <= GetActualPriceLocation())
                                .OrderByDescending(static a => a.price)
                                .ToList();
                        }

                        lock (bidDepths)
                        {
                            levels.AddRange(bidDepths.Values
                                .Where(a => a.price <= GetActualPriceLocation())
                                .OrderByDescending(static a => a.price));
                        }

                        var price = GetActualPriceLocation() * TickSize;
                        // Half of the unused rows can pad above the first level. With 30 rows and
                        // 10 levels, up to 10 padding rows.
                        var emptyRows = (GetRowsCount() - levels.Count) / 2;
                        var row = 0;
                        if (levels.Any())
                        {
                            // Padding steps down from the top price by TickSize × Scale and stops
                            // once it reaches the first level, so a top that is already at the
                            // first level gets no padding.
                            for (var firstPrice = levels.First().price * TickSize;
                                 price > firstPrice && row < emptyRows;
                                 price -= TickSize * Scale, row++)
                            {
                                var y = row * ActualRowHeight + 1 + renderScrollOffset;
                                if (y > height)
                                    break;

                                UpdateStat(y);
                                priceRows.Add(price, y);
                                DrawColumns(cs, price, y);
                                DrawActiveOrdersBorder(cs, price, new Rectangle(0, y, width, ActualRowHeight - 1));
                            }
                        }

                        // One row per level, whatever the price gap to the previous one. Rows past
                        // the bottom edge stop the loop.
                        foreach (var level in levels)
                        {
                            price = level.price * TickSize;
                            var y = row * ActualRowHeight + 1 + renderScrollOffset;
                            if (y > height)
                                break;

                            if (!priceRows.ContainsKey(price))
                                priceRows.Add(price, y);

                            UpdateStat(y);
                            DrawColumns(cs, price, y);
                            DrawActiveOrdersBorder(cs, price, new Rectangle(0, y, width, ActualRowHeight - 1));
                            row++;
                        }

                        // Filler rows continue one step below the last drawn price, up to one row
                        // past the count to cover a row shifted by scrolling. With no levels at
                        // all, the first filler row is one step below the top price.
                        while (row < GetRowsCount() + 1)
                        {
                            price -= TickSize * Scale;
                            var y = row * ActualRowHeight + 1 + renderScrollOffset;
                            if (y > height)
                                break;

                            if (!priceRows.ContainsKey(price))
                                priceRows.Add(price, y);

                            UpdateStat(y);
                            DrawColumns(cs, price, y);
                            DrawActiveOrdersBorder(cs, price, new Rectangle(0, y, width, ActualRowHeight - 1));
                            row++;
                        }

                        // Last price reached, including filler rows.
                        bottomPrice = price;
                    }
                    else
                    {
                        // Consecutive mode: row n shows topPrice minus n × TickSize × Scale. With
                        // topPrice 101.00, TickSize 0.25 and Scale 2, rows read 101.00, 100.50,
                        // 100.00. Unlike the branch above, rows are not stopped at the bottom
                        // edge.
                        var price = default(decimal);
                        for (var row = 0; row < GetRowsCount() + 1; row++)
                        {
                            price = topPrice - row * TickSize * Scale;
                            var y = row * ActualRowHeight + 1 + renderScrollOffset;
                            if (!priceRows.ContainsKey(price))
                                priceRows.TryAdd(price, y);

                            UpdateStat(y);
                            DrawColumns(cs, price, y);
                            DrawActiveOrdersBorder(cs, price, new Rectangle(0, y, width, ActualRowHeight - 1));
                        }

                        bottomPrice = price;
                    }

                    DrawColumnHeaders(cs);

                    // Collects the x range of each visible order-entry column, using the same
                    // left-to-right layout as DrawColumns.
                    var orderColumns = new List<Pair<int, int>>();
                    var x = 1;
                    foreach (var column in Columns)
                    {
                        var columnWidth = GetColumnWidth(column);
                        if (columnWidth >= 1)
                        {
                            if (column is SyveFen.TradingModule.Columns.Limits ||
                                column is SyveFen.TradingModule.Columns.BothLimits ||
                                column is SyveFen.TradingModule.Columns.BothOrders ||
                                column is SyveFen.TradingModule.Columns.Orders)
                                orderColumns.Add(new Pair<int, int>(x, x + columnWidth));

                            x += columnWidth;
                        }
                    }

                    // Buttons are drawn last, over the bottom row.
                    DrawColumnButtons(cs);

                    // Swapped under the same lock StepAutoCenter reads it with.
                    lock (sideWaitedUpdateFlushColumns)
                    {
                        sideWaitedUpdateFlushColumns.Clear();
                        sideWaitedUpdateFlushColumns.AddRange(orderColumns);
                    }
                }
                catch (Exception ex)
                {
                    Utils.Common.Logging.LoggerHelper.LogError(this, string.Empty, ex, true);
                }
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, string.Empty, ex, true);
            }

            priceRowPositions = priceRows;
        }

        /// <summary>
        /// Columns share one row left to right, starting at x 1. Columns narrower than one pixel
        /// are skipped and take no space.
        /// </summary>
        private void DrawColumns(RenderContext cs, decimal price, int y)
        {
            var x = 1;
            foreach (var column in Columns)
            {
                var columnWidth = GetColumnWidth(column);
                if (columnWidth >= 1)
                {
                    column.Draw(cs, price, x, y, columnWidth);
                    x += columnWidth;
                }
            }
        }

        /// <summary>
        /// Outlines a row that has regular orders at this price, inset one pixel on each side and
        /// at the bottom.
        /// </summary>
        private void DrawActiveOrdersBorder(RenderContext cs, decimal price, Rectangle rectangle)
        {
            if (!GetOrdersBytPrice(price).Any())
                return;

            var borderRectangle = new Rectangle(rectangle.X + 1, rectangle.Y, rectangle.Width - 2, rectangle.Height - 1);
            cs.DrawRectangle(_activeOrdersBorderPen.RenderObject, borderRectangle);
        }

        /// <summary>
        /// Buttons occupy the bottom row, with a BackColor line along its top edge up to the last
        /// drawn column.
        /// </summary>
        private void DrawColumnButtons(RenderContext cs)
        {
            cs.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);

            var pen = new RenderPen(BackColor);
            var x = 1;
            foreach (var column in Columns)
            {
                var columnWidth = GetColumnWidth(column);
                if (columnWidth >= 1)
                {
                    column.DrawButton(cs, x, height - ActualRowHeight, ActualRowHeight, columnWidth);
                    x += columnWidth;
                }
            }

            cs.DrawLine(pen, 1, height - ActualRowHeight, x, height - ActualRowHeight);

            cs.SetTextRenderingHint(RenderTextRenderingHint.Default);
        }

        /// <summary>
        /// Headers sit over the first row, with a BackColor line along its bottom edge. Text
        /// anti-aliasing is on only while headers draw.
        /// </summary>
        private void DrawColumnHeaders(RenderContext cs)
        {
            cs.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);

            var pen = new RenderPen(BackColor);
            var x = 1;
            foreach (var column in Columns)
            {
                var columnWidth = GetColumnWidth(column);
                if (columnWidth >= 1)
                {
                    column.DrawHeader(cs, x, 0, columnWidth);
                    x += columnWidth;
                }
            }

            cs.DrawLine(pen, 1, ActualRowHeight - 1, x, ActualRowHeight - 1);

            cs.SetTextRenderingHint(RenderTextRenderingHint.Default);
        }

        /// <summary>
        /// Only marks the control dirty. RenderBackgroundLoop invalidates on its next ready pass,
        /// so this is cheap enough for every data callback.
        /// </summary>
        public void DrawNow()
        {
            needsDrawing = true;
        }

        /// <summary>
        /// Uses the last drawn frame, so a price not on screen, or not yet drawn, gives null.
        /// </summary>
        public int? GetYByPrice(decimal price)
        {
            var result = priceRowPositions.TryGetValue(price, out var val);
            return result ? val : null;
        }
        /// <summary>
        /// Finds the row whose top is at or above y and whose bottom is below it. With 20-pixel
        /// rows, a row at top 41 matches y 50 but not y 61. Returns 0 when no row covers y.
        /// </summary>
        private decimal GetPriceByYAxis(int y)
        {
            var item = default(KeyValuePair<decimal, int>);
            decimal price = 0;
            foreach (var valuePair in priceRowPositions)
            {
                if (valuePair.Value > y)
                    continue;

                item = valuePair;
                if (item.Value + ActualRowHeight <= y)
                    continue;

                price = item.Key;
                break;
            }

            return price;
        }
        /// <summary>
        /// Splits the width by each column's share of the total weight, rounding to nearest. Width
        /// 600 with weights 1, 2 and 3 gives 100, 200 and 300 pixels.
        /// </summary>
        private int GetColumnWidth(SyveFen.TradingModule.Columns.IColumn column)
        {
            decimal value1Procent = 1.0m;
            var columnWidth = value1Procent * width * column.Width;
            var columnWidthIdeal = Convert.ToInt32(columnWidth / ColumnEmWidth);
            return columnWidthIdeal;
        }
        /// <summary>
        /// Keeps the smallest distance to barEndPosition seen this frame. With height 400 (target
        /// 200), rows at 181 and 201 leave barStartPosition at 201.
        /// </summary>
        private void UpdateStat(int y)
        {
            var abs = Math.Abs(y - barEndPosition);
            if (abs < barEndOldValue)
            {
                barEndOldValue = abs;
                barStartPosition = y;
            }
        }
    }
}
