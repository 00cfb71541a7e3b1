/*
 * Coordinates one chart. The constructor builds the trading context, input handler, parameters,
 * coordinates, chart model and renderer, and routes change notifications from the input handler,
 * model and trading context into DrawNow. DrawNow passes them on to the handlers registered
 * through AddChartChangedHandler. RecalculateLayout places the side and bottom indicator panels,
 * derives the price chart area from the space left, then calls RefreshPriceLevels to fit the
 * visible price range to candles and overlay indicators. GetCursorAt picks the mouse cursor by
 * testing buttons, panel chrome, trading objects, drawing objects and axes in a fixed priority.
 * ReleaseResources stops the model and nulls Engine, Parameters and Coordinates, so members that
 * dereference them throw if called after it.
 */
using OBVENO.Types;
using SyveFen;
using SyveFen.Alerts;
using SyveFen.Chartingg;
using static SyveFen.Chartingg.ChartControl;
using SyveFen.Indicators;
using SyveFen.Indicators.other;
using IndicatorsParameters = SyveFen.Indicators.IndicatorsParameters;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Control;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using Utils.Common;
using Utils.Common.Logging;
using ObsoleteHelper = Utils.Common.DelegateExtensions;

/// <summary>
/// Chart core shared by the chart's components: it owns the layout, cursor choice, price range
/// fitting and alert display for one chart panel.
/// </summary>
public sealed class ChartViewModel : BaseLoggerSource, IChartCore, IAlertSink
{
    private readonly IdGenerator idGenerator;
    private readonly IAlertsSettingsProvider alertsSettingsProvider;
    private readonly IDialogService2 dialogService;
    private readonly IMessenger messenger;
    private readonly HistoryMarketDataSource historyDataSource;
    /// <summary>
    /// Added to each panel's relative region in RecalculateLayout to turn it into the absolute
    /// rectangle passed to SetRenderingRegion.
    /// </summary>
    private int regionOffsetY;
    private int regionOffsetX;
    public bool IsRedrawRequested;
    /// <summary>
    /// Multicast list of chart-changed handlers. AddChartChangedHandler and
    /// RemoveChartChangedHandler change it without locks, and DrawNow invokes it.
    /// </summary>
    private Action<ChartChangedArgs> chartChanged;
    /// <summary>
    /// Set once in the constructor from the account roles and read through GetAccessGranted.
    /// </summary>
    private bool accessGranted;

    private readonly ChartPanelViewModel2 panel;
    private readonly IDataFeedSession dataFeedSession;

    /// <summary>
    /// Input handler for this chart. ReleaseResources detaches its crosshair handler and then sets
    /// the field to null.
    /// </summary>
    public ChartInputHandler subscriptions;
    internal ChartTrader2 tradingContext;
    public ChartRenderer features;

    /// <summary>
    /// Construction order matters. The trading context must exist before Parameters, which takes
    /// its TradingSettings. Parameters must exist before Coordinates and the model, which both take
    /// it. The model must exist before its ChartChanged event can be subscribed.
    /// </summary>
    internal ChartViewModel(ChartPanelViewModel2 panel, IdGenerator idGenerator, IAlertsSettingsProvider alertsSettings, IDataFeedSession dataFeedSession,
        IDialogService2 dialogService, IndicatorSerializationBinder serializationBinder, IMessenger messenger, HistoryMarketDataSource historySource,
        PathProvider pathProvider, IConnectorNameProvider connectorNameProvider, MarketDepthGate marketDepthGate, IDrawingObjectStore drawingObjectStore,
        IChartStrategyManager strategyManager, IOrderExecutionHandler orderExecutionHandler, IAccountInfoProvider accountInfoProvider)
    {
        // True only when at least one role name equals the looked-up string; an empty role list
        // leaves access false.
        SetAccessGranted(accountInfoProvider.Roles.Any(role => role.Name == EmbeddedStringLoader.Lookup(1805380402)));
        this.panel = panel;
        this.dataFeedSession = dataFeedSession;
        this.idGenerator = idGenerator;
        alertsSettingsProvider = alertsSettings;
        this.dialogService = dialogService;
        this.messenger = messenger;
        historyDataSource = historySource;
        // The trading context receives this chart, and its change listener is attached to DrawNow
        // further down.
        tradingContext = new ChartTrader2(panel, this, dataFeedSession, orderExecutionHandler, dialogService);
        subscriptions = new ChartInputHandler(this);
        Parameters = new ChartParameters(tradingContext.TradingSettings);
        Coordinates = new ChartCoordinates(Parameters);
        // The model gets the same parent logger as this view model, so its log entries sit under
        // the panel.
        Engine = new ChartModel(Parameters, serializationBinder, alertsSettings, pathProvider, drawingObjectStore, this, tradingContext, strategyManager)
        {
            ParentLoggerSource = (ILoggerSource)panel
        };
        LoggerName = EmbeddedStringLoader.Lookup(1805380356);
        ParentLoggerSource = (ILoggerSource)panel;
        // The input handler, the model and the trading context all feed DrawNow, so a change from
        // any of them reaches every registered chart-changed handler.
        subscriptions.AddChartChangedHandler(DrawNow);
        Engine.ChartChanged += DrawNow;
        features = new ChartRenderer(this, connectorNameProvider, marketDepthGate);
        tradingContext.AddChartChangedListener(DrawNow);
        // Each ChartRefreshMessage from the messenger is turned into an OnTimer tick by
        // OnChartRefresh.
        messenger.Register<ChartRefreshMessage>(this, OnChartRefresh);
    }

    /// <summary>
    /// Price text formatting is left to the model.
    /// </summary>
    public string GetPriceString(double price) => Engine.FormatPrice(price);

    public bool IsNewSession(DateTime time, DateTime lasttime) => Engine.IsNewSessionBetween(time, lasttime);

    /// <summary>
    /// Unpacks the alert into ShowAlert's arguments, including the alert's own time and layout, so
    /// its fallbacks apply only when those are null.
    /// </summary>
    public void AddAlert(Alert alert)
        => ShowAlert(alert.SoundPath, alert.Instrument, alert.Message, alert.BackGround,
            alert.ForeGround, alert.Time, alert.Layout);

    /// <summary>
    /// Raised once per ChartRefreshMessage received; subscribers get no arguments.
    /// </summary>
    public event Action OnTimer;

    /// <summary>
    /// Builds a profile histogram in indicator mode and copies the settings onto it. The element is
    /// anchored to a single candle: price range from its Low to High, both positions at pos, start
    /// time from its BeginTime and end time from _secondTime. Value area and line colours get the
    /// configured opacity before conversion. The current chart scale is captured as its last scale.
    /// Setting enums are cast by numeric value to the histogram's enums, so both sides must keep
    /// the same member order.
    /// </summary>
    public IMarketProfilesElement CreatMarketProfilesElement(IndicatorsParameters.MarketProfiliesSettings settings, Candle first, int pos, DateTime _secondTime)
    {
        return new CustomHistogramm(this, false)
        {
            IsOverlay = false,
            Selected = false,
            UseAdditionalProportion = true,
            IsUnderCursor = false,
            ValueAreaColor = settings.ValueAreaColor.SetTransparencyLevel(settings.ValueAreaOpacility).To(),
            LinesColor = settings.LinesColor.SetTransparencyLevel(settings.MaxLevelOpacility).To(),
            AreaColor = settings.AreaColor,
            Color = settings.Color,
            ShowGrid = settings.ShowGrid,
            GridColor = settings.gridColor,
            FullLine = settings.FullLine,
            _textcolor = settings._textcolor,
            ShowValues = settings.ShowValues,
            ExtendLines = settings.ExtendLines,
            UseFilter = settings.UseFilter,
            MaxFilter = settings.MaxFilter,
            MinFilter = settings.MinFilter,
            Type = (CustomHistogramm.ProfileType)settings.Type,
            ShowValueArea = settings.ShowValueArea,
            ValueAreaVisualType = (CustomHistogramm.ValueAreaVisualizationTypes)settings.ValueAreaVisualType, // value area section
            MaxLeveltype = (CustomHistogramm.MaxLevelType)settings.MaxLeveltype,
            FilterColor = settings.FilterColor,
            ShowMaximumLevel = settings.ShowMaximumLevel,
            MaxLevelColor = settings.MaxLevelColor,
            ExtendMaximumLevel = {Value = settings.ExtendMaximumLevel},
            GradientFilter = {Value = settings.Gradient},
            _lastScale = Parameters.ChartScale,
            CustomProportion = settings.CustomProportion,
            _firstTime = first.BeginTime,
            _secondTime = _secondTime,
            FirstPrice = first.Low,
            SecondPrice = first.High,
            FirstPos = pos,
            SecondPos = pos,
            ShowCumulativeVaues = settings.ShowCumulativeVaues, //cumulative value section
            CumulativeVauesLocation = (CustomHistogramm.Location)settings.CumulativeVauesLocation,
            ExtendValueArea = settings.ExtendValueArea, // visual details
            AskColor = settings.AskColor,
            BidColor = settings.BidColor,
            IndicatorMode = true,
            TPOMode = settings.TPOMode, //TPO profile settings
            SplitPeriods = settings.SplitPeriods,
            TimePeriod = settings.TimePeriod,
            TPOChars = settings.TPOChars,
            Scale = settings.Scale, //end TPO profile settings
            MarkerLetters = settings.MarkerLetters,
            TPOColorMode = settings.TPOColorMode, //Colors for TPOs
            Colors = settings.Colors, //End colors for TPOs
            ShowTPOPoc = settings.ShowTPOPoc, //TPO POC settings
            TPOPocColor = settings.TPOPocColor,
            ValueAreaVisualMode = settings.ValueAreaVisualMode,
            TPOVAColor = settings.TPOVAColor,
            MinimumLitterWidth = settings.MinimumLitterWidth,
            DrawingMode = settings.DrawingMode,
            ShowInitialBalance = settings.ShowInitialBalance, //Initial balance section
            InitialBalanceStartPeriod = settings.InitialBalanceStartPeriod,
            InitialBalanceRange = settings.InitialBalanceRange,
            InitialBalanceWidth = settings.InitialBalanceWidth,
            InitialBalanceColor = settings.InitialBalanceColor, //end Initial balance section
            ExtendTPOPoc = settings.ExtendTPOPoc,
            ExtendTPOValueArea = settings.ExtendTPOValueArea, //End TPO POC settings
            VisualizationMode = settings.VisualizationMode, //Footprint mode
            Gradient = settings.Gradient,
            HighlightColor = settings.HighlightColor,
            HighlightEveryOpen = settings.HighlightEveryOpen,
            CandleMode = settings.CandleMode,
            CandleWidth = settings.CandleWidth,
            Border = settings.Border,
            BorderWidth = settings.BorderWidth,
            UpCandleColor = settings.UpCandleColor,
            DnCandleColor = settings.DnCandleColor, // end Footprint mode
            ShowLabelsOfFinishedLines = settings.ShowLabelsOfFinishedLines, //Footprint visual values
            SinglePrintsColor = settings.SinglePrintsColor,
            ShowSinglePrints = settings.ShowSinglePrints,
            ExtendSinglePrints = settings.ExtendSinglePrints,
            SummaryTextColor = settings.SummaryTextColor,
            MaxLevelDescription = settings.MaxLevelDescription,
            ShowMaxLevelValue = settings.ShowMaxLevelValue,
            ShowMaxLevelDate = settings.ShowMaxLevelDate,
            ValueAreTextColor = settings.ValueAreTextColor,
            VAHDescription = settings.VAHDescription,
            VALDescription = settings.VALDescription,
            TPOPOCTextColor = settings.TPOPOCTextColor,
            TPOPOCDescription = settings.TPOPOCDescription,
            TPOValueAreTextColor = settings.TPOValueAreTextColor,
            TPOVAHDescription = settings.TPOVAHDescription,
            TPOVALDescription = settings.TPOVALDescription,
            TPOSinglePrintsTextColor = settings.TPOSinglePrintsTextColor,
            HighlightEveryClose = settings.HighlightEveryClose,
            HighlightCloseColor = settings.HighlightCloseColor
            //end Footprint visual values
        };
    }

    /// <summary>
    /// Adds a handler without locking. It combines the handler with the snapshot it read, and
    /// CompareExchange stores the result only if the field still holds that snapshot; otherwise the
    /// loop retries with the newer value. Adding the same handler twice makes it run twice per
    /// change.
    /// </summary>
    public void AddChartChangedHandler(Action<ChartChangedArgs> handler)
    {
        Action<ChartChangedArgs> current = chartChanged;
        Action<ChartChangedArgs> previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref chartChanged, (Action<ChartChangedArgs>)Delegate.Combine(previous, handler), previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Same compare-and-swap retry as the add method. Removing a handler that is not in the list
    /// leaves it unchanged, and removing the last one sets the field to null.
    /// </summary>
    public void RemoveChartChangedHandler(Action<ChartChangedArgs> handler)
    {
        Action<ChartChangedArgs> current = chartChanged;
        Action<ChartChangedArgs> previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref chartChanged, (Action<ChartChangedArgs>)Delegate.Remove(previous, handler), previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    internal ChartPanelViewModel2 GetChartHost()
    {
        return panel;
    }

    public IDataFeedSession GetChartStorage()
    {
        return dataFeedSession;
    }

    /// <summary>
    /// Set in the constructor and cleared by ReleaseResources.
    /// </summary>
    public ChartParameters Parameters { get; private set; }

    /// <summary>
    /// The chart's trading (its order form and positions), which the chart's trading settings page shows.
    /// </summary>
    internal ChartTrader2 ChartTrader => tradingContext;

    public ChartModel Engine { get; private set; }

    /// <summary>
    /// Instrument and IsRussianInstrument tolerate a released model and give null or false. The
    /// other model-backed properties below throw once Engine is null.
    /// </summary>
    public IInstrument Instrument => Engine?.Instrument;
    public bool IsRussianInstrument => Engine?.Instrument?.IsRussianInstrument == true;
    public CandlesStore Candles => Engine.Candles;
    public IObvenoCandleCreator CandleCreator => Engine.Series;
    public int TimeZone => Engine.TimeZone;
    public bool Historical => Engine.isHistorical;

    public ChartCoordinates Coordinates { get; private set; }

    private MouseOverValues mouseOverValues;

    /// <summary>
    /// Created on first read and reused afterwards.
    /// </summary>
    public MouseOverValues MouseOverValues => mouseOverValues ??= new MouseOverValues(this);

    /// <summary>
    /// Each read takes a fresh id from the generator, so read it once per request.
    /// </summary>
    public int NextReqId => idGenerator.GetInt();

    public bool IsSpread => Engine.HasMarketFeed();

    /// <summary>
    /// Sends a change to every handler registered through AddChartChangedHandler; SafeInvoke also
    /// receives the field when no handler is registered.
    /// </summary>
    public void DrawNow(ChartChangedArgs args)
    {
        ObsoleteHelper.SafeInvoke(chartChanged, args);
    }

    /// <summary>
    /// Shows an alert as a marker. The layout falls back to the parent panel's layout and the time
    /// to local now. The sound path becomes the marker key, and the panel id becomes the caption.
    /// </summary>
    public void ShowAlert(string path, string sec, string msg, System.Windows.Media.Color back, System.Windows.Media.Color fore, DateTime? time = null, string layoutname = null)
    {
        var currentPanel = GetChartHost().GetParentViewModel<IPanelViewModel>();
        var marker = new ChartMarker
        {
            LayoutId = layoutname ?? currentPanel.LayoutId,
            Background = back,
            Foreground = fore,
            Instrument = sec,
            Message = msg,
            Time = time ?? DateTime.Now,
            Key = path,
            Caption = currentPanel.Id
        };

        // When the marker's callback fires, the hosting panel is looked up again and made active.
        marker.SetCallback(() =>
        {
            GetChartHost().GetParentViewModel<IPanelViewModel>().IsActive = true;
        });

        alertsSettingsProvider.SetNotifierEnabled(marker, true);
    }

    /// <summary>
    /// Cross mode gives the cross cursor, and both line modes give the vertical-line cursor. Any
    /// other crosshair mode throws ArgumentOutOfRangeException.
    /// </summary>
    public StdCursor GetDefaultCursor()
    {
        switch (Parameters.CrosshairMode)
        {
            case PaintingMode.Cross:
                return StdCursor.Cross;
            case PaintingMode.VertLine:
            case PaintingMode.HorLine:
                return StdCursor.VLineCur;
        }
        throw new ArgumentOutOfRangeException();
    }

    /// <summary>
    /// Returns the cursor for a mouse position, first hit wins: collapse-indicators button, panel
    /// chrome buttons or splitters, then trading objects, cached global objects and stored drawing
    /// objects, then each panel's own cursor. After those come the scroll-to-end and offset
    /// buttons, the price axis and the bottom axis. IsMouseAboveAnyObject is reset here and set
    /// true by the branches that hit.
    /// </summary>
    public StdCursor GetCursorAt(RenderControlMouseEventArgs e)
    {
        // Computed before the instrument check, so an unknown crosshair mode throws even when no
        // instrument is loaded.
        var defaultCursor = GetDefaultCursor();
        if (Engine.Instrument == null)
        {
            return defaultCursor;
        }

        if (Coordinates != null) Coordinates.IsMouseAboveAnyObject = false;
        DrawingObject holdedPanel = null;
        // The panel under the point; it only decides below between the arrow and the vertical-line
        // cursor.
        var deletebtn = Engine.FindPanel(e.Y, e.X, Parameters.BarsType);

        #region Свернуть все инды

        if (Coordinates != null)
            if (ChartRenderExtensions.IsMouseInside(Coordinates.CollapseIndicatorsButton, e))
            {
                Coordinates.IsMouseAboveAnyObject = true;
                return StdCursor.Crapplet;
            }

        #endregion

        #region Часть над верхним краем панели (Кнопка закрытия и разделитель)

        // Panels are locked while iterating because the same list is read under this lock in
        // layout and price fitting.
        lock (Engine.panels)
            foreach (var panel in Engine.panels)
            {
                if (ChartRenderExtensions.IsMouseInside(panel.CloseRectangle, e) || ChartRenderExtensions.IsMouseInside(panel.VisibilityRectangle, e) || ChartRenderExtensions.IsMouseInside(panel.SettingsRectangle, e) || ChartRenderExtensions.IsMouseInside(panel.CollapseRectangle, e))
                {
                    if (Coordinates != null) Coordinates.IsMouseAboveAnyObject = true;
                    return StdCursor.Crapplet;
                }
                else if (ChartRenderExtensions.IsMouseInside(panel.Splitter, e))
                {
                    if (Coordinates != null) Coordinates.IsMouseAboveAnyObject = true;
                    // A side panel's splitter drags horizontally, a bottom panel's splitter
                    // vertically.
                    return panel.IsVerticalPanel ? StdCursor.SizeWE : StdCursor.SizeNS;
                }
            }

        #endregion

        #region Часть чарта с объектом

        lock (tradingContext.TradingObjects)
        {
            // Trading objects win over drawing objects, and among them the first in list order
            // that reports a cursor is taken.
            var objectInCursor = tradingContext.TradingObjects.FirstOrDefault(_ => _.AllowedInteraction && _.GetCursor(e) != StdCursor.NULL);
            if (objectInCursor != null)
                holdedPanel = objectInCursor;
            else
            {
                // Among cached global objects, the nearest by hit distance that reports a cursor
                // is chosen.
                var globalObjectInCusror = Engine.DrawingObjects.GetCachedObjects().Where(_ => _.AllowedInteraction).OrderBy(_ => _.GetHitDistance(e.Location)).FirstOrDefault(_ => _.GetCursor(e) != StdCursor.NULL);
                if (globalObjectInCusror != null)
                    holdedPanel = globalObjectInCusror;
                else
                {
                    // Stored drawing objects of the current instrument are checked last, nearest
                    // first, using the chart-aware GetCursor2.
                    var drawingObjectInCursor = Engine.DrawingObjects.GetStoredObjects(Engine.Instrument)
                        .Where(_ => _.AllowedInteraction)
                        .OrderBy(_ => _.GetHitDistance(e.Location))
                        .FirstOrDefault(_ => _.GetCursor2(e, this) != StdCursor.NULL);
                    if (drawingObjectInCursor != null)
                        holdedPanel = drawingObjectInCursor;
                }
            }
        }

        if (holdedPanel != null)
        {
            // A GlobalHLine needs this chart to compute its cursor, so it uses GetCursor2; other
            // objects use GetCursor.
            defaultCursor = holdedPanel is GlobalHLine ? holdedPanel.GetCursor2(e, this) : holdedPanel.GetCursor(e);
        }
        else
        {
            var foundedObject = false;
            lock (Engine.panels)
                foreach (var panel in Engine.panels)
                {
                    // Each panel overwrites defaultCursor, and the first one returning something
                    // other than NULL stops the loop.
                    defaultCursor = panel.GetCursor(e);
                    if (defaultCursor != StdCursor.NULL)
                    {
                        foundedObject = true;
                        break;
                    }
                }

            if (!foundedObject)
            {
                // With nothing under the mouse, the cursor is the arrow only in HorLine mode with
                // no panel at the point. Otherwise it is the vertical-line cursor, including in
                // Cross mode.
                if (deletebtn == null && Parameters.CrosshairMode == PaintingMode.HorLine)
                    defaultCursor = StdCursor.Arrow;
                else
                    defaultCursor = StdCursor.VLineCur;

                #region Кнопка Scroll в конец

                // The scroll-to-end button counts only while the newest candle is not the last
                // visible bar or the horizontal offset differs from the default.
                if (Parameters.LastVisibleBarNumber != Engine.Candles.Count - 1 || Parameters.CachedOffsetX != Coordinates.DeafaultOffset)
                    if (ChartRenderExtensions.IsMouseInside(Coordinates.ScrollToTheStartButton, e))
                    {
                        Coordinates.IsMouseAboveAnyObject = true;
                        return StdCursor.Crapplet;
                    }

                #endregion

                #region Кнопка настройки отступа от правого края

                // The offset button counts only when the chart can move on X or the right offset
                // is not the default 30.
                if (Parameters.CanMoveChartOnXAxis || Parameters.Settings.ChartOffset != 30)
                    if (ChartRenderExtensions.IsMouseInside(Coordinates.FButton, e))
                    {
                        Coordinates.IsMouseAboveAnyObject = true;
                        return StdCursor.Crapplet;
                    }

                #endregion

                //Если находимся на оси цены
                if (ChartRenderExtensions.IsMouseInside(Coordinates.PriceAxis, e))
                {
                    Coordinates.IsMouseAboveAnyObject = true;
                    // Above the price axis the cursor offers vertical scaling; below the top edge
                    // of the bottom axis it offers horizontal scaling.
                    defaultCursor = StdCursor.SizeNS;
                }
                else if (e.Y > Coordinates.Height - Parameters.BottomAxisHeight)
                {
                    Coordinates.IsMouseAboveAnyObject = true;
                    defaultCursor = StdCursor.SizeWE;
                }
            }
        }
        #endregion

        return defaultCursor;
    }

    /// <summary>
    /// Recomputes panel rectangles and the price chart area from the current size, then refits the
    /// price range. It caches the horizontal offset and the visible bar range first, so later steps
    /// use consistent values.
    /// </summary>
    public void RecalculateLayout()
    {
        Parameters.CachedOffsetX = Parameters.OffsetX;
        Parameters.CacheCoordinatesBeforeDrawing(Engine.Candles.Count - 1, Coordinates.GetVisibleBarsCount);


        #region Панели

        var panelMaxHeight = 0;
        var totalHeight = 0;
        lock (Engine.panels)
        {
            // Side panels stack leftward from the right edge, and their Height is used as width.
            // Example: width 1000, panels 100 and 150 wide give X = 900 and X = 750. X is clamped
            // to at least 10.
            foreach (var panel in Engine.panels.Where(_ => _.IsVerticalPanel && !_.OverlayOnPrice && _.IsVisibleAtBottomPanels && !_.Collapsed))
            {
                var panelHeight = panel.Height;
                panelMaxHeight += panelHeight;
                panel.Point = new Point(Math.Max(Coordinates.Width - panelMaxHeight, 10), 0);
                panel.Rectangle = new Rectangle(panel.Point, new Size(panelHeight, Coordinates.Height));
                // The 12-pixel splitter straddles the panel's left edge, and the drawable region
                // starts 6 pixels inside it.
                panel.Splitter = new Rectangle(panel.Point.X - 6, panel.Point.Y, 12, panel.Rectangle.Height);
                panel.ChartPoint = new Point(panel.Point.X + 6, 0);
                panel.RelativeRegion = new Rectangle(panel.ChartPoint, new Size(panel.Rectangle.Width - 6, panel.Rectangle.Height));
                panel.SetRenderingRegion(new Rectangle(regionOffsetX + panel.RelativeRegion.X, regionOffsetY + panel.RelativeRegion.Y, panel.RelativeRegion.Width, panel.RelativeRegion.Height));
            }

            // Bottom panels share the height left after the bottom axis and 30 pixels kept for the
            // price chart.
            var renderingHeight = Coordinates.Height - Parameters.BottomAxisHeight - 30;
            foreach (var vpanel in Engine.panels.Where(_ => !_.IsVerticalPanel && !_.OverlayOnPrice && _.IsVisibleAtBottomPanels))
            {
                // A collapsed bottom panel takes 30 pixels. A panel taller than the remaining
                // space is hidden and skipped, but smaller panels after it can still fit.
                var vpanelheight = vpanel.Collapsed ? 30 : vpanel.Height;
                if (vpanelheight > renderingHeight)
                {
                    vpanel.IsHidden = true;
                    continue;
                }

                renderingHeight -= vpanelheight;
                vpanel.IsHidden = false;

                totalHeight += vpanelheight;

                // Panels stack upward from the bottom axis. Example: height 600, axis 20, first
                // panel 100 gives Y = 600 - 20 - 100 + 1 = 481. Y is clamped to at least 10.
                vpanel.Point = new Point(0, Math.Max(Coordinates.Height - Parameters.BottomAxisHeight - totalHeight + 1, 10));
                vpanel.Rectangle = new Rectangle(vpanel.Point, new Size(Coordinates.Width - Parameters.RealAxisWidth - panelMaxHeight, vpanelheight));
                vpanel.Splitter = new Rectangle(0, vpanel.Point.Y - 6, vpanel.Rectangle.Width + Parameters.RealAxisWidth, 12);
                vpanel.ChartPoint = new Point(0, vpanel.Point.Y + 6);
                // The drawable region begins 6 pixels below the panel top and is 10 pixels
                // shorter, which keeps clear of the splitter.
                vpanel.RelativeRegion = new Rectangle(vpanel.ChartPoint, new Size(vpanel.Rectangle.Width, vpanel.Rectangle.Height - 10));
                vpanel.SetRenderingRegion(new Rectangle(regionOffsetX + vpanel.RelativeRegion.X, regionOffsetY + vpanel.RelativeRegion.Y, vpanel.RelativeRegion.Width, vpanel.RelativeRegion.Height));
            }
        }

        // The price area is what remains after the price axis, the side panels and the bottom
        // panels, but never shorter than 30 pixels.
        Coordinates.ChartArea = new Rectangle(new Point(0, 0), new Size(Coordinates.Width - Parameters.RealAxisWidth - panelMaxHeight, Math.Max(Coordinates.Height - Parameters.BottomAxisHeight - totalHeight, 30)));
        lock (Engine.panels)
            foreach (var panel in Engine.panels.Where(_ => _.OverlayOnPrice))
            {
                panel.RelativeRegion = Coordinates.ChartArea;
                panel.SetRenderingRegion(new Rectangle(regionOffsetX + panel.RelativeRegion.X, regionOffsetY + panel.RelativeRegion.Y, panel.RelativeRegion.Width, panel.RelativeRegion.Height));
            }

        #endregion

        Coordinates.RightBottom = new Point(Coordinates.ChartArea.Width, Coordinates.Height - Parameters.BottomAxisHeight);
        Coordinates.RightTop = new Point(Coordinates.ChartArea.Width, Coordinates.ChartArea.Y);

        RefreshPriceLevels();
    }

    /// <summary>
    /// Prices here are counted in whole price steps. Example: LowerPrice 1000 with 50 levels gives
    /// HigherPrice 1049.
    /// </summary>
    public void RefreshPriceLevels()
    {
        CalculatePriceRange();

        Parameters.PriceLevelsCount = Coordinates.PriceLevelsCount;
        Parameters.HigherPrice = Parameters.LowerPrice + (Parameters.PriceLevelsCount - 1);
    }

    /// <summary>
    /// Fits the vertical range to visible bars and overlay indicators. It scans from the last
    /// visible bar back to the first while counting screen positions from the right. Any exception
    /// is logged and the previous range is kept.
    /// </summary>
    private void CalculatePriceRange()
    {
        try
        {
            if (!Engine.Candles.HasCandles)
            {
                return;
            }

            var maxminvolume = GetOverlayMaxMin();
            var maximumVolume = maxminvolume.Item1;
            var minimumVolume = maxminvolume.Item2;

            // Stays -1 unless the newest candle is inside the scanned range.
            Coordinates.FirstBarX = -1;
            int maximum = 0;
            int minimum = 0;
            var pos = 0;

            var b = Parameters.LastVisibleBar;

            while (b >= Parameters.FirstVisibleBar)
            {
                var x = Coordinates.GetXByBarNumber(pos);

                if (b == Engine.Candles.Count - 1) Coordinates.FirstBarX = x;

                // A bar counts only if its right edge, x plus bar width, is past the left border.
                if (x + Parameters.BarsWidth > 0)
                {
                    var candle = Engine.Candles[b];
                    // Zero doubles as "not set yet", so a High or Low of 0 is replaced by the next
                    // candle's value.
                    if (candle.High > maximum || maximum == 0) maximum = candle.High;
                    if (candle.Low < minimum || minimum == 0) minimum = candle.Low;
                }

                b--;
                pos++;
            }
            // Overlay extremes near zero are ignored. Larger ones widen the range, truncated to
            // whole steps plus a 2-step margin.
            if (Math.Abs(maximumVolume) > 0.00001 && maximumVolume > maximum) maximum = (int)maximumVolume + 2;
            if (Math.Abs(minimumVolume) > 0.00001 && minimumVolume < minimum) minimum = (int)minimumVolume - 2;

            var offsetPrice = Parameters.Settings.ChartOffset;

            double rowsHeight = 2;
            if (maximum != 0 && minimum != 0 && Coordinates.ChartArea.Height != 0)
            {
                #region Отступ
                // Time bars add one row. Example: area height 430, offset 30, max 1100, min 1000
                // gives 101 rows and row height 400/101 ≈ 3.96. m = Convert.ToInt32(30/7.92) = 4,
                // so minimum becomes 996.
                var totalPrice = maximum - minimum;
                if (Parameters.BarsType == BarsType.Time)
                    totalPrice++;
                rowsHeight = (Coordinates.ChartArea.Height - (double)offsetPrice) / totalPrice;
                // If the area is no taller than the offset, the row height is not positive and
                // nothing is updated.
                if (rowsHeight < 0.000001d)
                    return;
                var m = Convert.ToInt32(offsetPrice / (2 * rowsHeight));
                minimum -= m;
                #endregion
            }

            // Row height and lower price are replaced only while the chart is not moved freely on
            // X; a custom row height setting keeps its own value.
            if (!Parameters.CanMoveChartOnXAxis)
            {
                if (maximum != 0 && minimum != 0 && Coordinates.ChartArea.Height != 0)
                    if (!Parameters.ClusterSettings.CustomRowHeight.Enabled)
                    {
                        Parameters.RowsHeight = rowsHeight;
                    }

                if (minimum != 0)
                    Parameters.LowerPrice = minimum;
            }

            // The model's max and min indices are updated whether or not the chart moves on X.
            Engine.SetMaxIndex(maximum);
            Engine.SetMinIndex(minimum);
        }
        catch (Exception ex)
        {
            this.LogError(string.Empty, ex);
        }
    }

    /// <summary>
    /// Returns the highest and lowest values of visible, non-hidden overlay panels that use the
    /// price scale, over the visible bars, in price steps. Zero means none found. Because
    /// &amp;&amp; binds tighter than ||, while the minimum is still unset any value is taken,
    /// including 0.
    /// </summary>
    private Tuple<double, double> GetOverlayMaxMin()
    {
        double maximumVolume = 0;
        double minimumVolume = 0;
        lock (Engine.panels)
        {
            foreach (var i in Engine.panels.Where(_ => !_.IsHidden && _.Visible && _.OverlayOnPrice && _.UseScale))
            {
                for (int b = Parameters.LastVisibleBar; b >= Parameters.FirstVisibleBar; b--)
                {
                    var mm = i.GetMaxMin(b, true);
                    if (mm == null) continue;
                    var max = mm.Maximum / Parameters.Step;
                    var min = mm.Minimum / Parameters.Step;
                    if (max > maximumVolume || Math.Abs(maximumVolume) < 0.00001) maximumVolume = max;
                    if (min != 0 && min < minimumVolume || Math.Abs(minimumVolume) < 0.00001) minimumVolume = min;
                }
            }
        }

        return new Tuple<double, double>(maximumVolume, minimumVolume);
    }

    /// <summary>
    /// Detaches input first, then stops the model and clears renderer caches before nulling each
    /// component; null checks let a second call pass.
    /// </summary>
    public void ReleaseResources()
    {
        subscriptions?.DetachCrosshairHandler();
        subscriptions = null;
        Engine?.Stop();
        Engine = null;
        features?.ClearCaches();
        features = null;
        Parameters = null;
        Coordinates = null;
        tradingContext = null;
    }

    /// <summary>
    /// Sends a history request for aggressive trades. The request's From and To are copied into the
    /// Min and Max bounds, while BeginTime and EndTime give the time span. The instrument must be
    /// an InstrumentFeed, or the cast throws.
    /// </summary>
    public void GetAgressiveTrades(AgressiveTradesRequest request)
    {
        var instrument = (InstrumentFeed)request.Instrument;
        var serverDataProvider = historyDataSource;
        var dataTradesRequest = new AgressiveTradesMarketDataRequest
        {
            RequestId = request.Id,

            Contract = instrument.GetContract(),
            From = request.BeginTime,
            To = request.EndTime,
            Luft = request.Luft,
            Min = request.From,
            Max = request.To
        };
        serverDataProvider.RequestMarketData2(dataTradesRequest);
    }

    /// <summary>
    /// Shows the message in a confirmation dialog titled with the host panel's display title; the
    /// flag is passed through unchanged.
    /// </summary>
    public void ShowNotification(string message, bool tg)
    {
        dialogService.ShowConfirmation(GetChartHost().DisplayTitle, message, tg, null);
    }

    public bool GetAccessGranted()
    {
        return accessGranted;
    }

    private void SetAccessGranted(bool value)
    {
        this.accessGranted = value;
    }

    /// <summary>
    /// The message content is not read; each message only triggers OnTimer.
    /// </summary>
    private void OnChartRefresh(ChartRefreshMessage message)
    {
        OnTimer?.Invoke();
    }
}
