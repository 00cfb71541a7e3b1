/*
 * Keeps a scrolling tape of big trades for one instrument and draws it cell by cell. Feed events
 * for new trades, updated trades, best bid/ask quotes and history replies all go through MapData,
 * which turns each trade into rows with ProduceData while holding syncRoot. MapData also keeps a
 * rolling window of buy and sell volume for the power bar, and alert markers are collected on
 * PendingTrade objects along the way. MapData only marks the tape for a full redraw. RefreshRows
 * then hands out due alert markers, and through UpdateView it raises RedrawRequested on a pool
 * thread when any part is marked. Render paints the marked parts and clears their flags, and
 * syncRoot guards the row buffer, the pending and notification lists, the last-trade pointers and
 * the render cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.SmartTape;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using BigTrade = OBVENO.Types.BigTrade;
using MarketDataType = OBVENO.Types.MarketDataType;
using IPanelViewModel = BRARIVIA.Docking.ViewModels.Panels.IPanelViewModel;
using Severity = ValidationMessage.Severity;
using TimeAndSalesColumnSettings = ChartPanels.TimeAndSalesGridColumn;

/// <summary>
/// The tape panel view model. The host drives it through the interfaces listed below: settings,
/// closing, titles, grouping, subscription, replay and start-up.
/// </summary>
[Guid("02BFA26C-B520-4897-A093-63FB5BA60532")]
internal sealed class SmartTapeViewModel : LoggerSourceViewModelBase, IParameterizedViewModel<SmartTapeSettings>, IClosableViewModel,
    IWithDisplayTitle, IWithPanelTitle, IContractHolder, IChildChartOptions, IGroupChangedListener, IChangeNotifier, IEventListener,
    IBooleanSetter, ISecuritySubscriber, IStartable, IContentVisibility
{
    #region Static and constant fields.

    /// <summary>
    /// Holds fourteen default columns, ordered by VisibleIndex from 1 to 14. The market,
    /// open-interest, delta-OI and volume/OI columns start hidden, and the speed and buy/sell bars
    /// are 10 pixels wide. The constructor binds copies of these entries, so editing a live column
    /// never changes this list, and ResetCommandExecute reorders the live columns back to it.
    /// </summary>
    private static readonly TimeAndSalesColumnSettings[] DefaultSettings = {
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Time) { VisibleIndex = 1 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Price) { VisibleIndex = 2 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.PlusMinus) { VisibleIndex = 3 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Volume) { VisibleIndex = 4 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Bid) { VisibleIndex = 5 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Ask) { VisibleIndex = 6 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Sizes) { VisibleIndex = 7 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Avg) { VisibleIndex = 8 },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Mm) { VisibleIndex = 9, Visible = false },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Oi) { VisibleIndex = 10, Visible = false },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.DeltaOi) { VisibleIndex = 11, Visible = false },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.VolumeOI) { VisibleIndex = 12, Visible = false },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.Speed) { VisibleIndex = 13, Width = new GridLength(10, GridUnitType.Pixel) },
        new TimeAndSalesColumnSettings(TimeAndSalesColumn.BuySell) { VisibleIndex = 14, Width = new GridLength(10, GridUnitType.Pixel) }
    };

    #endregion

    #region Fields.

    /// <summary>
    /// Two rows are equal when they wrap the same trade model, and the hash is taken from the model
    /// too. All rows cut from one trade therefore match each other. MapData relies on this to find
    /// the trailing rows of a trade it is rebuilding.
    /// </summary>
    private readonly DevExpress.Xpf.Grid.Native.AnonymousEqualityComparer<BigTradeItem> itemComparer =
        new DevExpress.Xpf.Grid.Native.AnonymousEqualityComparer<BigTradeItem>((x, y) => x.Model == y.Model, x => x.Model.GetHashCode());

    private readonly ReplayPanelViewModel replayPanel;
    /// <summary>
    /// The row buffer the tape draws from. MapData caps it at 1000 rows, and any change in its
    /// count marks the scroll height for recomputation.
    /// </summary>
    private readonly ObservableBuffer<BigTradeItem> items;
    /// <summary>
    /// Guards items, pendingTrades, notificationTrades, lastTrade, lastPending and RenderCache,
    /// which feed threads and the render path share.
    /// </summary>
    private readonly SyncRoot syncRoot = new SyncRoot();
    /// <summary>
    /// Rolling window of buy volume, one entry per trade, sorted oldest first by arrival. MapData
    /// drops entries older than BuySellInterval seconds, and totalBuyVolume always equals the sum
    /// of what is left.
    /// </summary>
    private readonly SortedDictionary<TradeKey, decimal> buyVolumes = new SortedDictionary<TradeKey, decimal>(new TradeKeyComparer());
    /// <summary>
    /// The sell-side twin of buyVolumes, whose sum is kept in totalSellVolume.
    /// </summary>
    private readonly SortedDictionary<TradeKey, decimal> sellVolumes = new SortedDictionary<TradeKey, decimal>(new TradeKeyComparer());
    /// <summary>
    /// Trades that arrive while the tape is frozen. Unfreezing replays them through OnNewTrades,
    /// and they are trimmed in blocks of 1000 once they pass 2000.
    /// </summary>
    private readonly List<BigTrade> frozenTrades = new List<BigTrade>();
    /// <summary>
    /// Every accepted trade, up to trimming. FindVisibleBigTrades rebuilds all rows from this list
    /// when a filter, colour or market setting changes.
    /// </summary>
    private readonly List<PendingTrade> pendingTrades = new List<PendingTrade>();
    /// <summary>
    /// Trades whose alert markers still wait for RefreshRows. An entry leaves when its expiry time
    /// passes, whether or not its markers were sent.
    /// </summary>
    private readonly List<PendingTrade> notificationTrades = new List<PendingTrade>();
    private readonly IMarketCatalog marketCatalog;
    private readonly IAlertsSettingsProvider alertsSettingsProvider;
    private readonly IdGenerator idGenerator;
    private readonly IInstrumentsProvider instrumentsProvider;
    private readonly HistoryMarketDataSource historySource;

    /// <summary>
    /// BindColumns captures these three from ColumnsSource, so Render and UpdateView can check
    /// their visibility and bounds without searching.
    /// </summary>
    private TimeAndSalesColumnSettings? buySellColumn;
    private TimeAndSalesColumnSettings? deltaOiColumn;
    private TimeAndSalesColumnSettings? speedColumn;

    /// <summary>
    /// LoadHistory sets this from its receive argument. While it is false, live new and updated
    /// trades are ignored, but history replies are still mapped.
    /// </summary>
    private bool isReceiving = true;
    private InstrumentFeed? selectedInstrument;
    /// <summary>
    /// Created in AttachInstrument. LoadHistory gives it a fresh ID before each request, and that
    /// ID goes out with every history request.
    /// </summary>
    private SyveFen.Receiver? receiver;
    /// <summary>
    /// The latest quote for each side. The level-1 row is only refreshed once both sides have
    /// arrived.
    /// </summary>
    private OBVENOMarketDepthEventArgs? bestBid;
    private OBVENOMarketDepthEventArgs? bestAsk;
    /// <summary>
    /// The row drawn at the very top when ShowCurrentLevel1 is on. OnBestBidAskChanged rewrites it
    /// in place rather than replacing it.
    /// </summary>
    private BigTradeItem? level1Item = new BigTradeItem();
    /// <summary>
    /// The trade ProduceData handled last, together with its wrapper. It feeds the plus/minus tick
    /// count and the open-interest delta, and lets OnBigTrade recognise a repeated update of the
    /// same trade. Every full rebuild clears it.
    /// </summary>
    private BigTrade? lastTrade;
    private PendingTrade? lastPending;

    private bool isFreezed;
    private bool isBusy;
    private decimal buySellPower;
    private bool allowChangeInstrument;
    private string? gridControlSettings;
    /// <summary>
    /// Set whenever the row count changes and cleared by UpdateView, which is where
    /// VerticalScrollMaximum is recomputed.
    /// </summary>
    private bool invalidateVerticalScrollMaximum;
    private string[] disabledMarkets = Array.Empty<string>();
    private Contract? contract;
    private string? displayTitle;
    private object? panelTitle;
    private string? parentChartId;
    private bool canFreeze = true;
    private decimal totalBuyVolume;
    private decimal totalSellVolume;
    private bool isContentVisible = true;
    private bool isVisible;

    /// <summary>
    /// Maps the top pixel of each drawn row to that row. Each full render rebuilds it, and
    /// FindRowAt reads it for hit testing.
    /// </summary>
    private readonly Dictionary<int, BigTradeItem> RenderCache = new Dictionary<int, BigTradeItem>();

    /// <summary>
    /// MapData sets this 6 seconds ahead. Until then, if the speed column is visible, UpdateView
    /// keeps asking for redraws so the speed bars can fade.
    /// </summary>
    private DateTime speedRefreshUntil;
    /// <summary>
    /// Render flags set by Invalidate and cleared by Render once it has painted each part.
    /// </summary>
    private bool fullRenderNeeded;
    private bool speedRenderNeeded;
    private bool bestBidAskRenderNeeded;
    /// <summary>
    /// Centres cell text both horizontally and vertically inside its rectangle.
    /// </summary>
    private readonly RenderStringFormat stringFormat = new RenderStringFormat
    {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center
    };
    private TimeSpan interval;
    private double verticalScrollMaximum;

    #endregion

    #region Constructor.

    public SmartTapeViewModel(IInstrumentsProvider instrumentsProvider, HistoryMarketDataSource historySource,
        IConnectorNameProvider connectorNameProvider, MarketDepthGate marketDepthGate, IMarketCatalog marketCatalog,
        IAlertsSettingsProvider alertsSettingsProvider, IAmplitudeService amplitudeService, IdGenerator idGenerator,
        IConnectorRegistry connectorRegistry, PanelViewModel panelViewModel, IMessenger messenger)
    {
        #region Guards.

        if (instrumentsProvider == null)
        {
            throw new ArgumentNullException(nameof(instrumentsProvider));
        }

        if (historySource == null)
        {
            throw new ArgumentNullException(nameof(historySource));
        }

        if (alertsSettingsProvider == null)
        {
            throw new ArgumentNullException(nameof(alertsSettingsProvider));
        }

        if (amplitudeService == null)
        {
            throw new ArgumentNullException(nameof(amplitudeService));
        }

        if (idGenerator == null)
        {
            throw new ArgumentNullException(nameof(idGenerator));
        }

        if (panelViewModel == null)
        {
            throw new ArgumentNullException(nameof(panelViewModel));
        }

        if (messenger == null)
        {
            throw new ArgumentNullException(nameof(messenger));
        }

        #endregion

        // From here on the order matters. The child settings view models must exist before their
        // subscriptions and models are set, and BindColumns needs ColumnsSource to be filled
        // first.
        PanelViewModel = panelViewModel;

        this.instrumentsProvider = instrumentsProvider;
        this.historySource = historySource;
        this.marketCatalog = marketCatalog;
        this.alertsSettingsProvider = alertsSettingsProvider;
        this.idGenerator = idGenerator;
        this.ConnectorLogo = new ConnectorLogoViewModel(connectorNameProvider, marketDepthGate);
        this.FiltersSettings = new SmartTapeFiltersViewModel();
        this.ColorSettings = new ColorSettingsModel();
        this.AlertSettings = new SmartTapeAlertSettingsViewModel();
        this.MarketsSettings = new MarketsViewModel(marketCatalog);
        this.DataVisibleBehavior = new InstrumentDataViewModel(this, connectorRegistry).SetParentViewModel(this);

        DataVisibleBehavior.VisibilityChanged += DataVisibleBehaviorOnDataVisibleChanged;
        // When the market checkboxes change, the list of disabled codes is refreshed and the rows
        // are rebuilt. Trades from unchecked markets leave the tape at once.
        MarketsSettings.SubscribeChanged(() =>
        {
            disabledMarkets = MarketsSettings.GetUncheckedCodes().ToArray();
            FindVisibleBigTrades();
        });

        // Default models stay in place until ParameterOnChanged swaps in saved ones. The render
        // interval starts at 100 ms.
        this.ColorSettings.Model = new SmartTapeColorSettings();
        this.FiltersSettings.Model = new SmartTapeFiltersSettings();
        this.AlertSettings.Model = new SmartTapeAlertSettings();
        this.Interval = TimeSpan.FromMilliseconds(100);

        // Copies are bound so that column edits never reach DefaultSettings. BindColumns must
        // follow, because it reads the three special columns out of this collection.
        ColumnsSource = new ObservableCollection<TimeAndSalesColumnSettings>(DefaultSettings.Select(x => new TimeAndSalesColumnSettings(x)));
        BindColumns();

        items = new ObservableBuffer<BigTradeItem>();
        // The command has to exist before replayPanel is built, since the replay panel receives it
        // in its command list.
        ChangeInstrumentCommand = new DelegateCommand(ChangeInstrument, CanChangeInstrument);
        ResetCommand = new DelegateCommand(ResetCommandExecute);
        items.AddCountChanged(OnItemsCountChanged);

        replayPanel = new ReplayPanelViewModel(Strings.SmartTapePanelTitle, this, panelViewModel, amplitudeService, messenger,
            new IDelegateCommand[] { ChangeInstrumentCommand });
    }

    #endregion

    #region Events.

    /// <summary>
    /// An event is fired just before the panel will be closed.
    /// </summary>
    public event EventHandler? Closed;

    /// <summary>
    /// An event is fired when the tape has to be redrawn.
    /// </summary>
    public event Action? RedrawRequested;

    #endregion

    #region Properties.

    /// <inheritdoc />
    public PanelViewModel PanelViewModel { get; }

    /// <inheritdoc />
    public SmartTapeFiltersViewModel FiltersSettings { get; }

    /// <inheritdoc />
    public ColorSettingsModel ColorSettings { get; }

    /// <inheritdoc />
    public MarketsViewModel MarketsSettings { get; }

    /// <inheritdoc />
    public SmartTapeAlertSettingsViewModel AlertSettings { get; }

    /// <inheritdoc />
    public Contract? Contract
    {
        get => contract;

        // When the value changes, the titles are updated and historySource looks up the feed. A
        // null contract clears SelectedInstrument.
        set => SetValue(ref contract, value, () => OnSelectedInstrumentChanged(value));
    }

    /// <summary>
    /// <para><see cref="SelectedInstrument"/> is an instrument that is subscribed by.</para>
    /// </summary>
    public InstrumentFeed? SelectedInstrument
    {
        get => selectedInstrument;
        set
        {
            // Equality is by reference, so assigning the current feed again changes nothing.
            if (selectedInstrument == value)
            {
                return;
            }

            var prev = selectedInstrument;
            selectedInstrument = value;

            RaisePropertyChanged(nameof(SelectedInstrument));
            // Only the previous feed's events are detached here. The new feed's events are
            // attached through Subscribe and AttachInstrument.
            OnSelectedInstrumentChanged(prev, value);
        }
    }

    /// <summary>
    /// The title in the footer of smart tape.
    /// </summary>
    public string? DisplayTitle
    {
        get => displayTitle;
        // The logger name follows the display title.
        set => SetValue(ref displayTitle, value, () => LoggerName = value!);
    }

    /// <summary>
    /// <para><see cref="TotalBuys"/> is an amount orders that buyers have committed.</para>
    /// </summary>
    public decimal TotalBuys { get; set; }

    /// <summary>
    /// <para><see cref="TotalSells"/> is an amount orders that sellers have committed.</para>
    /// </summary>
    public decimal TotalSells { get; set; }

    /// <summary>
    /// <para><see cref="BuySellPower"/> is the share of sells in the total volume.</para>
    /// </summary>
    public decimal BuySellPower
    {
        // Holds sells divided by all volume, from 0 to 1. With buys of 300 and sells of 100 it is
        // 0.25, and ScrollBuyPanel gives a quarter of the bar height to sells.
        get => buySellPower;
        set => SetValue(ref buySellPower, value);
    }

    /// <summary>
    /// <para><see cref="IsFreezed"/> is a logical value that settings stop/start adding the data into panel.</para>
    /// </summary>
    public bool IsFreezed
    {
        get => isFreezed;

        // Freezing only starts buffering. Unfreezing replays what was buffered.
        set => SetValue(ref isFreezed, value, () => OnIsFreezedChanged(value));
    }

    /// <summary>
    /// <para><see cref="CanFreeze"/> is a logical value that settings the freezing is available.</para>
    /// </summary>
    public bool CanFreeze
    {
        get => canFreeze;
        set => SetValue(ref canFreeze, value);
    }

    /// <summary>
    /// <para><see cref="Interval"/> is a rendering interval.</para>
    /// </summary>
    public TimeSpan Interval
    {
        get => interval;

        set => SetValue(ref interval, value);
    }

    /// <summary>
    /// <para><see cref="IsBusy"/> is a logical value that panel is loading now.</para>
    /// </summary>
    public bool IsBusy
    {
        get => isBusy;
        set => SetValue(ref isBusy, value);
    }

    /// <inheritdoc />
    public object? PanelTitle
    {
        get => panelTitle;
        set => SetValue(ref panelTitle, value);
    }

    /// <inheritdoc/>
    public string? ParentChartId
    {
        get => parentChartId;

        set => SetValue(ref parentChartId, value);
    }

    /// <summary>
    /// <para><see cref="AllowChangeInstrument"/> is a logical value that settings that changing of instrument is available.</para>
    /// </summary>
    public bool AllowChangeInstrument
    {
        get => allowChangeInstrument;

        set => SetValue(ref allowChangeInstrument, value);
    }

    /// <inheritdoc />
    public string? GridControlSettings
    {
        get => gridControlSettings;
        set => SetValue(ref gridControlSettings, value);
    }

    /// <summary>
    /// <para><see cref="VerticalScrollMaximum"/> is a scroll viewer maximum for loading new data.</para>
    /// </summary>
    public double VerticalScrollMaximum
    {
        get => verticalScrollMaximum;
        // Rows times row height. For example, 250 rows of 18 pixels give 4500.
        set => SetProperty(ref verticalScrollMaximum, value);
    }

    /// <summary>
    /// <para><see cref="IsVisible"/> is a logical value that smart tape is visible now.</para>
    /// </summary>
    public bool IsVisible
    {
        get => isVisible;
        // UpdateView does nothing while this is false, so no redraw is requested for a hidden
        // tape.
        set => isVisible = value;
    }

    /// <inheritdoc />
    public InstrumentDataViewModel DataVisibleBehavior { get; }

    /// <inheritdoc />
    public ConnectorLogoViewModel ConnectorLogo { get; }

    /// <inheritdoc />
    public IReplayPlayer ReplayStateListener => replayPanel;

    /// <inheritdoc />
    public bool IsContentVisible
    {
        get => isContentVisible;
        set => SetValue(ref isContentVisible, value);
    }

    /// <summary>
    /// <para><see cref="ColumnsSource"/> is a collection of the tape columns.</para>
    /// </summary>
    public ObservableCollection<TimeAndSalesColumnSettings> ColumnsSource { get; }

    #endregion

    #region Commands.

    public IDelegateCommand ChangeInstrumentCommand { get; }

    public ICommand ResetCommand { get; }

    #endregion

    #region Methods.

    /// <summary>
    /// <para>Sends the pending notifications and refreshes the view.</para>
    /// </summary>
    public void RefreshRows()
    {
        // TryEnter skips this refresh when the lock is busy rather than blocking the caller. The
        // next call tries again.
        if (!Monitor.TryEnter(syncRoot))
        {
            return;
        }

        ChartMarker[] markers;
        try
        {
            // Expired trades are removed before any marker is collected. A trade becomes expired
            // 200 ms after creation, or 1000 ms for crypto, or as soon as the next trade refreshes
            // it.
            notificationTrades.RemoveWhere(x => x.ExpiresAt() <= DateTime.Now);
            // Each unsent trade is marked sent and its markers are moved out of it, so every
            // marker is applied only once. A later new print clears the sent flag in ProduceData.
            markers = notificationTrades
                .Where(x => !x.IsSent())
                .SelectMany(x =>
                {
                    x.SetSent(true);
                    return x.Notifications().CopyAndClear();
                })
                .CastToArray();
        }
        finally
        {
            Monitor.Exit(syncRoot);
        }

        // Markers are applied outside the lock, so calls into the alert provider never hold
        // syncRoot.
        ApplyNotifiers(markers);
        UpdateView();
    }

    /// <inheritdoc />
    public ClosingResponse RequestClose(CloseReason closeReason)
    {
        // Returns a default response and leaves the closing decision to the host.
        return new ClosingResponse();
    }

    /// <inheritdoc />
    public void OnClose(CloseReason closeReason)
    {
        // Teardown runs in this order: detach and dispose the visibility behaviour and logo, let
        // the replay panel handle the close, unlink the parent chart, dispose the replay panel,
        // detach the market list, raise Closed, and finally detach the feed and receiver handlers.
        DataVisibleBehavior.VisibilityChanged -= DataVisibleBehaviorOnDataVisibleChanged;
        DataVisibleBehavior.Dispose();
        ConnectorLogo.Dispose();
        replayPanel.HandleClose(closeReason);

        // A close caused by replay or docking replay keeps the link to the parent chart.
        if (closeReason != CloseReason.Replay && closeReason != CloseReason.DockingReplay)
        {
            DetachParentChart();
        }

        replayPanel.Dispose();
        MarketsSettings.DetachFromFeed();
        Closed?.Invoke(this, EventArgs.Empty);

        if (SelectedInstrument != null)
        {
            SelectedInstrument.OnNewBigTrades -= OnNewTrades;
            SelectedInstrument.OnUpdateBigTrade -= OnBigTrade;
            SelectedInstrument.Dom.BestBidAskUpdate -= OnBestBidAskChanged;
        }

        if (receiver != null)
        {
            receiver.OnHistoryBigTrades -= OnBigTradesHistorical;
        }
    }

    /// <summary>
    /// <para>Removes all trades from the tape.</para>
    /// </summary>
    public void ClearTrades()
    {
        // Only rows, pending lists and last-trade pointers are reset. The buy and sell volume
        // windows and their totals are kept, unlike in OnBigTradesHistorical.
        lock (syncRoot)
        {
            pendingTrades.Clear();
            notificationTrades.Clear();
            items.Clear();
            lastTrade = null;
            lastPending = null;
        }
    }

    /// <summary>
    /// <para>Finds the row that is drawn at the given position.</para>
    /// </summary>
    public BigTradeItem? FindRowAt(int x, int y)
    {
        // Scans the rows drawn last time in a straight line. Each row claims the range from its
        // top to its top plus its height, ends included, so with a height of 20 a y of 20 fits
        // rows at 0 and at 20, and the first one the dictionary yields wins. An empty cache
        // returns null.
        int rowHeight = (int)ColorSettings.RowsHeight;

        lock (syncRoot)
        {
            foreach (var pair in RenderCache)
            {
                if (y >= pair.Key && y <= pair.Key + rowHeight)
                {
                    return pair.Value;
                }
            }
        }

        return null;
    }

    private void DataVisibleBehaviorOnDataVisibleChanged(object? sender, FlagPairEventArgs e)
    {
        SetEnabled(ReplayStateListener.AllowChangeInstrument);
    }

    private void DetachParentChart()
    {
        // Removes the link to the parent chart, including the LoadHistory callback that was passed
        // when the link was made.
        ChartLinkExtensions.UnlinkParentChart(this, ParentChartId, LoadHistory);
    }

    /// <summary>
    /// <para>Requests the big trades of the selected instrument for the given period.</para>
    /// </summary>
    private void LoadHistory(DateTime from, DateTime to, bool receive)
    {
        // Passing false makes the tape ignore live trades until LoadHistory is called again with
        // true.
        isReceiving = receive;
        receiver?.UpdateID(idGenerator.GetInt());
        IsBusy = true;
        // The tape is emptied before the request so the reply replaces it. IsBusy is set back to
        // false in OnBigTradesHistorical.
        ClearTrades();
        // The receiver ID and the current min/max volume filters go out with the request. The
        // receiver has to have been created by AttachInstrument first.
        SelectedInstrument?.GetBigTrades(from, to, receiver!.ID, FiltersSettings.MinFilter, FiltersSettings.MaxFilter);
    }

    private void FiltersSettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only these filter properties trigger a row rebuild and a redraw. Any other filter change
        // has no effect here.
        switch (e.PropertyName)
        {
            case nameof(FiltersSettings.MinAsk):
            case nameof(FiltersSettings.MinBid):
            case nameof(FiltersSettings.MinFilter):
            case nameof(FiltersSettings.MaxFilter):
            case nameof(FiltersSettings.ShowCumulativeTicks):
            case nameof(FiltersSettings.MinPrintFilter):
            case nameof(FiltersSettings.MaxPrintFilter):
                FindVisibleBigTrades();
                RequestUpdate(UpdateMode.Immediately);
                break;
        }
    }

    private void ColorSettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Level-1 rows and side colouring are decided in ProduceData, so these changes need a
            // rebuild rather than just a redraw.
            case nameof(ColorSettings.ShowLevel1):
            case "ShowSellBuyColor":
                FindVisibleBigTrades();
                break;

            // Row height and the top level-1 row both change how much height the rows take, so the
            // scroll maximum is recomputed.
            case nameof(ColorSettings.RowsHeight):
            case nameof(ColorSettings.ShowCurrentLevel1):
                CalculateVerticalScrollMax();
                RequestUpdate(UpdateMode.Immediately);
                break;

            case nameof(ColorSettings.HeaderColor):
                UpdateHeaderBackground();
                break;

            case nameof(ColorSettings.HeaderTextColor):
                UpdateHeaderForeground();
                break;

            // Any other colour property is read at draw time, so a redraw is enough.
            default:
                RequestUpdate(UpdateMode.Immediately);
                break;
        }
    }

    /// <summary>
    /// Each column gets its own new brush in the header text colour.
    /// </summary>
    private void UpdateHeaderForeground()
    {
        var color = ColorSettings.HeaderTextColor;

        foreach (var column in ColumnsSource)
        {
            column.HeaderForeground = new System.Windows.Media.SolidColorBrush(color);
        }
    }

    /// <summary>
    /// Each column gets its own new brush in the header background colour.
    /// </summary>
    private void UpdateHeaderBackground()
    {
        var color = ColorSettings.HeaderColor;

        foreach (var column in ColumnsSource)
        {
            column.HeaderBackground = new System.Windows.Media.SolidColorBrush(color);
        }
    }

    /// <summary>
    /// <para><see cref="CalculateVerticalScrollMax"/> invokes when is need to calculate the <see cref="VerticalScrollMaximum"/> parameter.</para>
    /// </summary>
    private void CalculateVerticalScrollMax()
    {
        // Uses the full row count. Rows skipped by scrolling still count toward the height.
        double height = ColorSettings.RowsHeight;
        VerticalScrollMaximum = items.Count * height;
    }

    private void AlertSettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Any change to alert thresholds or filters rebuilds the rows, because alert levels and
        // their colours are worked out in ProduceData.
        switch (e.PropertyName)
        {
            case "XPercentImbalance":
            case "YPercentDirection":
            case "ZAbsorptionMinSize":
            case "ZExcludeLessThanMinSize":
            case "ImbalanceMinFilter":
            case "ImbalanceMaxFilter":
            case "InstantImbalanceMinFilter":
            case "InstantImbalanceMaxFilter":
            case nameof(AlertSettings.MinFilter):
            case nameof(AlertSettings.MaxFilter):
            case nameof(AlertSettings.MinFilter2):
            case nameof(AlertSettings.MaxFilter2):
            case nameof(AlertSettings.MinFilter3):
            case nameof(AlertSettings.MaxFilter3):
            case nameof(AlertSettings.MinFilter4):
            case nameof(AlertSettings.MaxFilter4):
            case "MinTradesFilter":
            case "MaxTradesFilter":
            case "MinTradesFilter2":
            case "MaxTradesFilter2":
            case "MinTradesFilter3":
            case "MaxTradesFilter3":
            case "MinTradesFilter4":
            case "MaxTradesFilter4":
                FindVisibleBigTrades();
                RequestUpdate(UpdateMode.Immediately);
                break;
        }
    }

    /// <summary>
    /// <para><see cref="OnIsFreezedChanged"/> invokes when need to freezed(or unfreeze) the instrument.</para>
    /// </summary>
    /// <param name="value">The value that settings behavior.</param>
    private void OnIsFreezedChanged(bool value)
    {
        // Freezing needs no action here, because OnNewTrades checks IsFreezed itself.
        if (value)
        {
            return;
        }

        // The buffer is emptied and replayed in one batch. If isReceiving is false at that moment,
        // the replayed trades are dropped.
        OnNewTrades(frozenTrades.CopyAndClear());
    }

    private void OnSelectedInstrumentChanged(Contract? contract)
    {
        UpdateTitles(contract);
        // historySource does the lookup. Setting SelectedInstrument then detaches the previous
        // feed.
        SelectedInstrument = contract != null ? historySource.FindInstrument(contract) : null;
    }

    private void UpdateTitles(Contract? contract)
    {
        // When the instrument can be changed, the title shows the contract code and the panel
        // keeps its generic title. Otherwise the title shows the security ID and the panel takes
        // the full display title.
        DisplayTitle = string.Format(Strings.SmartTapeTitle, AllowChangeInstrument ? contract?.Code : contract?.SecurityId);
        replayPanel.PanelTitle = AllowChangeInstrument ? Strings.SmartTapePanelTitle : DisplayTitle;
    }

    private void OnSelectedInstrumentChanged(InstrumentFeed? prev, InstrumentFeed? current)
    {
        Unsubscribe(prev);
        // Unsubscribes the old feed, then hands the new feed to DataVisibleBehavior.
        DataVisibleBehavior.SelectedInstrument = current;
    }

    /// <summary>
    /// <para>Replaces the tape with the received history of big trades.</para>
    /// </summary>
    private void OnBigTradesHistorical(List<BigTrade> newBigTrades, int id)
    {
        // A history reply is a full reset. Unlike ClearTrades, this also clears the volume windows
        // and their totals, so the power bar starts again from the history alone.
        lock (syncRoot)
        {
            buyVolumes.Clear();
            sellVolumes.Clear();
            pendingTrades.Clear();
            notificationTrades.Clear();
            items.Clear();
            lastTrade = null;
            lastPending = null;
            totalBuyVolume = default;
            totalSellVolume = default;
        }

        // History is mapped as not realtime. BuildAlerts passes that on as the notify flag.
        MapData(newBigTrades.Select(CreatePendingTrade), false, false);
        // IsBusy is cleared on the UI thread after the rows are in.
        this.GuiAsync(() => IsBusy = false);
    }

    /// <summary>
    /// <para><see cref="OnNewTrades"/> invokes when panel gets new big trades.</para>
    /// </summary>
    private void OnNewTrades(IEnumerable<BigTrade> trades)
    {
        // While frozen, trades are only buffered, and the buffer is trimmed once it passes 2000.
        if (!isReceiving)
        {
            return;
        }

        if (IsFreezed)
        {
            frozenTrades.AddRange(trades);
            TrimList(frozenTrades);
            return;
        }

        // New trades are mapped as realtime, not as updates, so each one is also added to
        // pendingTrades.
        MapData(trades.Select(CreatePendingTrade), true, false);
    }

    /// <summary>
    /// <para><see cref="OnBigTrade"/> invokes when a big trade is updated.</para>
    /// </summary>
    /// <param name="bigTrade">The instance of <see cref="BigTrade"/>.</param>
    private void OnBigTrade(BigTrade bigTrade)
    {
        if (!isReceiving)
        {
            return;
        }

        // While frozen, updates are dropped and not buffered. The trade's last state arrives later
        // only if it comes through OnNewTrades.
        if (IsFreezed)
        {
            return;
        }

        PendingTrade? result = null;

        lock (syncRoot)
        {
            // When this is the trade ProduceData handled last, its existing wrapper is reused. Its
            // tick set then remembers prints already seen, so only new prints can alert.
            if (lastTrade == bigTrade)
            {
                result = lastPending;
            }

            result ??= CreatePendingTrade(bigTrade);

            // lastTrade is pointed at the newest pending trade that is a different trade.
            // ProduceData then compares the update with the trade before it rather than with an
            // older state of itself. If no such trade exists, lastTrade stays null.
            lastTrade = null;

            for (int i = pendingTrades.Count - 1; i >= 0; i--)
            {
                var pending = pendingTrades[i];

                if (pending.Trade() != bigTrade)
                {
                    lastTrade = pending.Trade();
                    break;
                }
            }
        }

        // Mapping as an update keeps the trade out of pendingTrades a second time and replaces its
        // trailing rows.
        MapData(new[] { result }, true, true);
    }

    private PendingTrade CreatePendingTrade(BigTrade bigTrade)
    {
        // The lifetime sets how long notificationTrades keeps the trade: 1000 ms for crypto
        // contracts and 200 ms otherwise.
        return new PendingTrade(bigTrade, TimeSpan.FromMilliseconds(Contract.IsCrypto() ? 1000 : 200));
    }

    private void OnBestBidAskChanged(OBVENOMarketDepthEventArgs quote)
    {
        // Any quote type other than Ask is taken as the bid.
        if (quote.type == MarketDataType.Ask)
        {
            bestAsk = quote;
        }
        else
        {
            bestBid = quote;
        }

        if (!ColorSettings.ShowCurrentLevel1)
        {
            return;
        }

        if (bestAsk == null || bestBid == null)
        {
            return;
        }

        if (level1Item != null)
        {
            // Shifts the quote time by the instrument's time zone hours, using 0 when no
            // instrument is set.
            level1Item.Time = quote.time.AddHours(SelectedInstrument?.TimeZone ?? 0);
            level1Item.SetExchange(CalculateVolumes(bestBid.Volume, bestAsk.Volume));
            level1Item.Ask = (decimal)bestAsk.price;
            level1Item.Bid = (decimal)bestBid.price;
        }

        // This only marks the level-1 row. It is drawn once UpdateView sees the flag on the next
        // RefreshRows call.
        RequestUpdate(UpdateMode.BestBidAsk);
    }

    /// <summary>
    /// <para><see cref="MapData"/> creates the rows of the given trades and adds them to the tape.</para>
    /// </summary>
    private void MapData(IEnumerable<PendingTrade> trades, bool isRealtime, bool isUpdate)
    {
        // The set is only consulted in update mode. The linked list keeps the order in which rows
        // were produced.
        var added = new HashSet<BigTradeItem>(itemComparer);
        var list = new LinkedList<BigTradeItem>();

        // ProduceData reads and writes lastTrade and lastPending, so rows, volumes and pending
        // entries are all built under one lock.
        lock (syncRoot)
        {
            foreach (var pending in trades)
            {
                var trade = pending.Trade();

                foreach (var item in ProduceData(disabledMarkets, pending, isRealtime, isUpdate))
                {
                    added.Add(item);
                    list.AddLast(item);
                }

                // A fresh key is made on every call. AddVolume finds an earlier entry for the same
                // trade by equality and keeps that one.
                var key = new TradeKey(trade);

                if (trade.Direction == TradeDirection.Buy)
                {
                    AddVolume(buyVolumes, key, ref totalBuyVolume);
                }

                if (trade.Direction == TradeDirection.Sell)
                {
                    AddVolume(sellVolumes, key, ref totalSellVolume);
                }

                // An updated trade is already in pendingTrades, so it is not added again.
                if (!isUpdate)
                {
                    pendingTrades.Add(pending);
                }
            }
        }

        // The window cutoff is now minus BuySellInterval seconds. Entries are compared by when
        // they arrived, not by trade time, so with an interval of 30 every entry that arrived over
        // 30 s ago is removed.
        DateTime lastTradeTime = DateTime.Now.AddSeconds(-ColorSettings.BuySellInterval);
        RemoveExpiredVolumes(buyVolumes, lastTradeTime, ref totalBuyVolume);
        RemoveExpiredVolumes(sellVolumes, lastTradeTime, ref totalSellVolume);
        UpdateTotals();

        lock (syncRoot)
        {
            // Old rows are removed from the end for as long as they belong to a trade in this
            // batch, and removal stops at the first row of another trade. For example, a trade
            // whose level-1 row and three print rows end the tape loses all four, then its rebuilt
            // rows are appended.
            if (isUpdate)
            {
                while (items.Count > 0)
                {
                    int index = items.Count - 1;
                    var last = items[index];

                    if (!added.Contains(last))
                    {
                        break;
                    }

                    items.RemoveAt(index);
                }
            }

            items.AddRange(list);
            // Pending trades drop their oldest 1000 once they pass 2000. The row buffer is capped
            // at 1000.
            TrimList(pendingTrades);
            items.TrimTo(1000);
            speedRefreshUntil = DateTime.Now.AddSeconds(6);
        }

        // Only the full-redraw flag is set here. The actual redraw is requested later by
        // UpdateView.
        Invalidate(UpdateMode.Full);
    }

    private void AddVolume(IDictionary<TradeKey, decimal> volumes, TradeKey key, ref decimal total)
    {
        lock (volumes)
        {
            // When the trade already has an entry (an update), its old volume is taken off the
            // total and its own entry is rewritten, so the total never counts one trade twice. For
            // example, an old value of 5 followed by a new value of 8 gives total − 5 + 8.
            var existing = volumes.Keys.FirstOrDefault(k => k.Equals(key));
            // Reusing the stored key keeps the entry in its original place. A fresh key has a
            // newer time or order, so the comparer would treat it as different and store the trade
            // twice.
            if (existing.Trade() != null)
            {
                total -= volumes[existing];
                key = existing;
            }

            // Reads the trade's current cumulative volume, so an update replaces the old figure
            // with the new one.
            volumes[key] = key.Volume;
            total += key.Volume;
        }
    }

    private void RemoveExpiredVolumes(IDictionary<TradeKey, decimal> volumes, DateTime from, ref decimal total)
    {
        lock (volumes)
        {
            while (true)
            {
                // The map is sorted oldest first, so only its head needs checking, and the loop
                // stops at the first entry still inside the window.
                var key = volumes.Keys.FirstOrDefault();

                // An empty map gives a default key whose time is DateTime.MinValue. That would
                // pass the age test, so it is what ends the loop.
                if (!(key.Time() < from) || key.Time() == DateTime.MinValue)
                {
                    break;
                }

                total -= volumes[key];
                volumes.Remove(key);
            }
        }
    }

    private void ApplyNotifiers(IEnumerable<ChartMarker> markers)
    {
        foreach (var marker in markers)
        {
            // Each marker is switched on or off by the highlight flag that AddNotification gave
            // it.
            alertsSettingsProvider.SetNotifierEnabled(marker, marker.GetIsHighlighted());
        }
    }

    /// <summary>
    /// <para><see cref="FindVisibleBigTrades"/> rebuilds the rows of the tape by the current settings.</para>
    /// </summary>
    private void FindVisibleBigTrades()
    {
        lock (syncRoot)
        {
            // Clearing the pointers restarts the plus/minus count and the open-interest delta from
            // the oldest pending trade. Every row is rebuilt as not realtime and not an update.
            lastTrade = null;
            lastPending = null;
            items.Clear();

            foreach (var item in pendingTrades.SelectMany(x => ProduceData(disabledMarkets, x, false, false)))
            {
                items.Add(item);
            }
        }
    }

    private string? PriceMaster(decimal? price, bool isPriceDigits)
    {
        var instrument = SelectedInstrument;
        // Prices are stored in ticks and formatted through the instrument. Without an instrument
        // the result is null, and the cell is skipped.
        string? text = instrument == null ? null : InstrumentExtensions2.FormatTicksAsPrice(instrument, price);

        if (text == null)
        {
            return null;
        }

        // Trimming applies only to the Price column, and only when PriceDigits is above zero. For
        // example, "4512.25" with 3 digits keeps ".25".
        if (!(ColorSettings.PriceDigits > 0 && !string.IsNullOrWhiteSpace(text) && isPriceDigits))
        {
            return text;
        }

        return TakeLastDigits(text, ColorSettings.PriceDigits);
    }

    private string TakeLastDigits(string text, int count)
    {
        // If count is longer than the text, the whole text is returned.
        int start = Math.Max(0, text.Length - count);
        return text.Substring(start);
    }

    private void UpdateTotals()
    {
        TotalBuys = totalBuyVolume;
        TotalSells = totalSellVolume;

        decimal total = TotalBuys + TotalSells;
        // A zero total is replaced by 1 so the division cannot fail. With no volume the power is
        // 0.
        if (total == decimal.Zero)
        {
            total = decimal.One;
        }

        BuySellPower = TotalSells / total;
    }

    /// <summary>
    /// <para><see cref="ProduceData"/> produces the rows of the tape for a big trade.</para>
    /// </summary>
    private IEnumerable<BigTradeItem> ProduceData(IEnumerable<string> markets, PendingTrade pending, bool isRealtime, bool isUpdate)
    {
        // This is an iterator, so nothing here runs until the caller enumerates it. MapData and
        // FindVisibleBigTrades enumerate it fully inside syncRoot, which is what keeps its changes
        // to lastTrade consistent.
        var trade = pending.Trade();

        // The market name comes from the catalog and is checked against the disabled codes. Such
        // trades produce no rows and do not become lastTrade.
        if (markets.Contains(marketCatalog.GetMarketName(trade.Market)))
        {
            yield break;
        }

        // A trade still carrying the default DateTime, year 1, is skipped.
        if (trade.Time.Year == 1)
        {
            yield break;
        }

        if (lastTrade != null && lastTrade.LastPrice != 0)
        {
            // Combines the price change since the previous trade with that trade's running count.
            // The result is stored on the trade itself.
            trade.PlusMinusCount = TapeAlerts.CombineSigned(trade.LastPrice - lastTrade.LastPrice, lastTrade.PlusMinusCount);
        }

        decimal openInterest = 0;
        decimal deltaOi = 0;
        decimal prevOpenInterest = 0;

        var lastPrint = trade.Prints.LastOrDefault();
        if (lastPrint != null)
        {
            openInterest = lastPrint.OI;
        }

        var prevPrint = lastTrade?.Prints.LastOrDefault();
        if (prevPrint != null)
        {
            prevOpenInterest = prevPrint.OI;
        }

        // A delta is only taken when both open-interest readings are non-zero. For example, 1500
        // now against 1480 before gives 20.
        if (openInterest != decimal.Zero && prevOpenInterest != decimal.Zero)
        {
            deltaOi = openInterest - prevOpenInterest;
        }

        // In cumulative mode the trade becomes one row, plus a level-1 row if enabled. Otherwise
        // it becomes one row per print.
        if (FiltersSettings.ShowCumulativeTicks)
        {
            // Old markers are discarded and alerts are checked on the cumulative volume before
            // filtering, so a trade the filters hide can still raise an alert.
            pending.Notifications().Clear();
            var levels = BuildAlerts(pending, isRealtime, trade.CumulativeVol);
            // The depth of the first matched alert level, 1 to 4, or 0 when no level matched.
            int depth = levels.FirstOrDefault()?.GetDepth() ?? 0;

            if (!PassesFilters(trade))
            {
                yield break;
            }

            // A trade is aggressive when a buy went above the ask, or a sell below the bid, as
            // quoted before the trade. Render gives such rows their own background.
            bool isAggressive = trade.Direction == TradeDirection.Buy && trade.LastPrice > trade.PrevAsk.Price
                || trade.Direction == TradeDirection.Sell && trade.LastPrice < trade.PrevBid.Price;

            // The level-1 row shows the quotes and sizes as they stood just before the trade.
            if (ColorSettings.ShowLevel1)
            {
                var level1 = new BigTradeItem(trade, isRealtime, isUpdate)
                {
                    Bid = trade.PrevBid.Price,
                    Ask = trade.PrevAsk.Price
                };
                level1.SetTradeCount(depth);
                level1.SetIsAggressive(isAggressive);
                level1.SetExchange(CalculateVolumes(trade.PrevBid.Volume, trade.PrevAsk.Volume));
                level1.Time = trade.Time.AddHours(SelectedInstrument?.TimeZone ?? 0);

                yield return level1;
            }

            var item = new BigTradeItem(trade, isRealtime, isUpdate);
            item.Time = trade.Time.AddHours(SelectedInstrument!.TimeZone);
            item.Volume = trade.CumulativeVol;
            item.Price = trade.FirstPrice;
            item.Bid = trade.NewBid.Price;
            item.Ask = trade.NewAsk.Price;
            item.SetExchange(CalculateVolumes(trade.NewBid.Volume, trade.NewAsk.Volume));
            // The session fields carry tape values. High is the average trade size, Low is open
            // interest and Open is the OI delta, and Render reads them into the Avg, Oi and
            // DeltaOi columns. For example, 500 over 4 trades gives 125.
            item.SetSessionHigh(1.0m * trade.CumulativeVol / trade.TradesCount);
            item.SetSessionLow(openInterest);
            item.SetNote(TapeAlerts.FormatSign(trade.PlusMinusCount));
            item.SetTradeCount(depth);
            item.SetLevels(levels);
            item.SetSessionOpen(deltaOi);
            item.SetIsAggressive(isAggressive);

            yield return item;
        }
        else
        {
            // Print mode rolls the plus/minus count forward from the previous trade's last price
            // and count.
            int prevPrice = 0;
            int plusMinus = 0;

            if (lastTrade != null)
            {
                prevPrice = lastTrade.LastPrice;
                plusMinus = lastTrade.PlusMinusCount;
            }

            if (ColorSettings.ShowLevel1)
            {
                var level1 = new BigTradeItem(trade, isRealtime, isUpdate)
                {
                    Bid = trade.PrevBid.Price,
                    Ask = trade.PrevAsk.Price
                };
                level1.SetExchange(CalculateVolumes(trade.PrevBid.Volume, trade.PrevAsk.Volume));
                level1.Time = trade.Time.AddHours(SelectedInstrument?.TimeZone ?? 0);

                yield return level1;
            }

            BigTradeItem? lastItem = null;

            foreach (Tick print in trade.Prints)
            {
                if (print == null)
                {
                    continue;
                }

                // Each print's delta is measured against the print before it, and the first print
                // against the previous trade's last open interest. While that reading is zero, the
                // trade-level value is kept.
                if (prevOpenInterest != decimal.Zero)
                {
                    deltaOi = print.OI - prevOpenInterest;
                }

                prevOpenInterest = print.OI;

                // Per-print plus/minus is only counted when a previous trade exists.
                if (lastTrade != null)
                {
                    plusMinus = TapeAlerts.CombineSigned(print.Price - prevPrice, plusMinus);
                    prevPrice = print.Price;
                }

                // Add returns false for a print the wrapper has already seen. Repeated updates
                // therefore notify only for new prints, and a new print reopens sending.
                bool isNewTick = pending.Ticks.Add(print);
                bool notify = isRealtime & isNewTick;

                if (isNewTick)
                {
                    pending.SetSent(false);
                }

                // Alerts are checked on each print's volume before the print filter, so a hidden
                // print can still raise an alert.
                var levels = BuildAlerts(pending, notify, print.Volume);
                int depth = levels.FirstOrDefault()?.GetDepth() ?? 0;

                // A print is hidden when it is below the minimum, or at or above a non-zero
                // maximum. With 10 and 100, a print of 5 is hidden, 100 is hidden and 50 is kept,
                // and a maximum of 0 means there is no upper bound.
                if (print.Volume < FiltersSettings.MinPrintFilter || print.Volume >= FiltersSettings.MaxPrintFilter && FiltersSettings.MaxPrintFilter != decimal.Zero)
                {
                    continue;
                }

                bool isAggressive = trade.Direction == TradeDirection.Buy && print.Price > trade.PrevAsk.Price
                    || trade.Direction == TradeDirection.Sell && print.Price < trade.PrevBid.Price;

                lastItem = new BigTradeItem(trade, isRealtime, isUpdate);
                lastItem.Time = trade.Time.AddHours(SelectedInstrument?.TimeZone ?? 0);
                lastItem.Price = print.Price;
                lastItem.Volume = print.Volume;
                lastItem.SetNote(TapeAlerts.FormatSign(plusMinus));
                lastItem.SetSessionLow(print.OI);
                lastItem.SetSessionOpen(deltaOi);
                lastItem.SetIsAggressive(isAggressive);
                lastItem.SetTradeCount(depth);
                lastItem.SetLevels(levels);

                yield return lastItem;
            }

            // Only the last print shown gets the quotes, sizes and average after the trade. If
            // every print was filtered, none does.
            if (lastItem != null)
            {
                lastItem.Bid = trade.NewBid?.Price;
                lastItem.Ask = trade.NewAsk?.Price;
                lastItem.SetExchange(CalculateVolumes(trade.NewBid?.Volume, trade.NewAsk?.Volume));
                lastItem.SetSessionHigh(1.0m * trade.CumulativeVol / trade.TradesCount);
            }
        }

        // The previous wrapper's expiry is moved to now, so RefreshRows drops it from
        // notificationTrades on its next pass.
        lastPending?.Refresh();
        lastTrade = trade;
        lastPending = pending;
    }

    /// <summary>
    /// <para><see cref="CalculateVolumes"/> formats the bid and ask volumes.</para>
    /// </summary>
    private string CalculateVolumes(decimal? bidVolume, decimal? askVolume)
    {
        // Returns bid then ask, formatted by FormatVolume and joined with " : ". If either is
        // missing the result is empty, and Render then leaves the Sizes cell blank.
        if (!bidVolume.HasValue || !askVolume.HasValue)
        {
            return string.Empty;
        }

        return string.Format(CultureInfo.InvariantCulture, "{0} : {1}", FormatVolume(bidVolume.Value), FormatVolume(askVolume.Value));
    }

    private bool PassesFilters(BigTrade trade)
    {
        // The trade fails when the ask size after the trade is below MinAsk, or the bid size is
        // below MinBid.
        if (FiltersSettings.MinAsk != decimal.Zero && FiltersSettings.MinBid != decimal.Zero)
        {
            if (FiltersSettings.MinAsk > trade.NewAsk.Volume || FiltersSettings.MinBid > trade.NewBid.Volume)
            {
                // A rejected trade still becomes lastTrade, so the next trade is counted against
                // it.
                lastTrade = trade;
                return false;
            }
        }
        else
        {
            if (FiltersSettings.MinAsk > trade.NewAsk.Volume)
            {
                lastTrade = trade;
                return false;
            }

            if (FiltersSettings.MinBid > trade.NewBid.Volume)
            {
                lastTrade = trade;
                return false;
            }
        }

        // Cumulative volume gets the same range rule as the print filter: below the minimum, or at
        // or above a non-zero maximum, fails.
        if (trade.CumulativeVol < FiltersSettings.MinFilter || trade.CumulativeVol >= FiltersSettings.MaxFilter && FiltersSettings.MaxFilter != decimal.Zero)
        {
            lastTrade = trade;
            return false;
        }

        return true;
    }

    /// <summary>
    /// <para>Checks the alert levels for the trade and collects the matched ones.</para>
    /// </summary>
    private List<ParseContext> BuildAlerts(PendingTrade pending, bool notify, decimal volume)
    {
        var result = new List<ParseContext>();
        var trade = pending.Trade();
        var panel = this.GetParentViewModel<IPanelViewModel>();

        decimal firstPrice = trade.FirstPrice;
        decimal? tickSize = SelectedInstrument?.GetContract().TickSize;
        // Converts the first price from ticks to a price. For example, 18050 ticks at a tick size
        // of 0.25 give 4512.5. Without an instrument the price is 0.
        decimal? price = tickSize.HasValue ? firstPrice * tickSize.Value : null;
        decimal priceValue = price.GetValueOrDefault();

        // The four levels are checked the same way, each with its own filter type, range, sound,
        // highlight and colour. A blocking alert adds a marker, and every alert with a message
        // records its level number, forced to FullRow when that level highlights the whole row.
        var alert = TapeAlerts.BuildTapeAlert(trade, AlertSettings.AFilterType, priceValue, AlertSettings.MinFilter, AlertSettings.MaxFilter, volume, notify);
        if (alert.HasMessage())
        {
            if (alert.IsBlocking())
            {
                AddNotification(pending, panel, alert.Message, AlertSettings.ZSoundFile, AlertSettings.XEnableSoundCumTrades, AlertSettings.CumTradesColor);
            }

            result.Add(new ParseContext(1, AlertSettings.HighlightFullRow ? Severity.FullRow : alert.GetSeverity()));
        }

        alert = TapeAlerts.BuildTapeAlert(trade, AlertSettings.AFilterType2, priceValue, AlertSettings.MinFilter2, AlertSettings.MaxFilter2, volume, notify);
        if (alert.HasMessage())
        {
            if (alert.IsBlocking())
            {
                AddNotification(pending, panel, alert.Message, AlertSettings.ZSoundFile2, AlertSettings.XEnableSoundCumTrades2, AlertSettings.CumTradesColor2);
            }

            result.Add(new ParseContext(2, AlertSettings.HighlightFullRow2 ? Severity.FullRow : alert.GetSeverity()));
        }

        alert = TapeAlerts.BuildTapeAlert(trade, AlertSettings.AFilterType3, priceValue, AlertSettings.MinFilter3, AlertSettings.MaxFilter3, volume, notify);
        if (alert.HasMessage())
        {
            if (alert.IsBlocking())
            {
                AddNotification(pending, panel, alert.Message, AlertSettings.ZSoundFile3, AlertSettings.XEnableSoundCumTrades3, AlertSettings.CumTradesColor3);
            }

            result.Add(new ParseContext(3, AlertSettings.HighlightFullRow3 ? Severity.FullRow : alert.GetSeverity()));
        }

        alert = TapeAlerts.BuildTapeAlert(trade, AlertSettings.AFilterType4, priceValue, AlertSettings.MinFilter4, AlertSettings.MaxFilter4, volume, notify);
        if (alert.HasMessage())
        {
            if (alert.IsBlocking())
            {
                AddNotification(pending, panel, alert.Message, AlertSettings.ZSoundFile4, AlertSettings.XEnableSoundCumTrades4, AlertSettings.CumTradesColor4);
            }

            result.Add(new ParseContext(4, AlertSettings.HighlightFullRow4 ? Severity.FullRow : alert.GetSeverity()));
        }

        return result;
    }

    private void AddNotification(PendingTrade pending, IPanelViewModel panel, string message, string soundKey, bool isHighlighted, System.Windows.Media.Color color)
    {
        // The marker carries the panel's layout and ID, the instrument name (or "Unknown" without
        // one) and the level's sound key. Clicking it activates the owning panel.
        var marker = new ChartMarker
        {
            LayoutId = panel.LayoutId,
            Instrument = SelectedInstrument?.Name ?? "Unknown",
            Time = DateTime.Now,
            Message = message,
            Foreground = color,
            Background = System.Windows.Media.Colors.Transparent,
            Caption = panel.Id,
            Key = soundKey
        };
        marker.SetCallback(() => this.GetParentViewModel<IPanelViewModel>().Activate());
        marker.SetIsHighlighted(isHighlighted);

        // The marker waits on its trade, and the trade is queued for RefreshRows. A trade with
        // several blocking alerts is queued once per alert.
        pending.Notifications().Add(marker);

        lock (syncRoot)
        {
            notificationTrades.Add(pending);
        }
    }

    private static void TrimList<T>(IList<T> list)
    {
        // Up to 2000 items are left alone. Beyond that the oldest 1000 go, so 2001 items become
        // 1001.
        if (list.Count <= 2000)
        {
            return;
        }

        CollectionExtensions2.RemoveRangeAt(list, 0, 1000);
    }

    /// <inheritdoc />
    /// <summary>
    /// The tape's current state as settings: the edited filters, colours and alerts, the columns and
    /// the instrument.
    /// </summary>
    SmartTapeSettings IParameterizedViewModel<SmartTapeSettings>.GetParameter(ParameterTargets target) =>
        new SmartTapeSettings
        {
            Interval = Interval,
            FiltersSettings = FiltersSettings.CreateItem(),
            GridLayout = GridControlSettings,
            ColorSettings = ColorSettings.CreateItem(),
            DisabledMarkets = disabledMarkets,
            AlertSettings = AlertSettings.CreateItem(),
            IsFreezed = IsFreezed,
            ParentChartId = ParentChartId,
            Columns = ColumnsSource.Select(c => c.CreateSettings()).ToArray()
        }.SetContractIdentifier(Contract?.Identifier);

    void IParameterizedViewModel<SmartTapeSettings>.ParameterOnChanged(ParameterSource parameterSource, SmartTapeSettings parameter)
    {
        // The handlers are detached so that swapping in the saved models does not rebuild the tape
        // once for every property.
        FiltersSettings.PropertyChanged -= FiltersSettingsOnPropertyChanged;
        ColorSettings.PropertyChanged -= ColorSettingsOnPropertyChanged;
        AlertSettings.PropertyChanged -= AlertSettingsOnPropertyChanged;

        var colorSettings = parameter.ColorSettings;
        if (colorSettings != null)
        {
            // Column flags in the saved colours are nullable and only applied when set. The
            // delta-OI flag is also only read when the buy/sell column was found.
            if (buySellColumn != null)
            {
                if (colorSettings.ShowBuySell.HasValue)
                {
                    buySellColumn.Visible = colorSettings.ShowBuySell.Value;
                }

                if (colorSettings.BuySellWidth.HasValue)
                {
                    buySellColumn.Width = new GridLength(colorSettings.BuySellWidth.Value, buySellColumn.Width.GridUnitType);
                }

                if (colorSettings.ShowDoi.HasValue)
                {
                    deltaOiColumn!.Visible = colorSettings.ShowDoi.Value;
                }
            }

            foreach (var columnSettings in ColumnsSource)
            {
                columnSettings.HeaderForeground = new System.Windows.Media.SolidColorBrush(colorSettings.HeaderTextColor);
                columnSettings.HeaderBackground = new System.Windows.Media.SolidColorBrush(colorSettings.HeaderColor);
            }
        }

        var columns = parameter.Columns;
        if (columns != null)
        {
            // Saved column settings are applied after the colour flags, so they take precedence.
            ResourceHelpers.ApplyColumnSettings(ColumnsSource, columns);
        }

        Interval = parameter.Interval;
        FiltersSettings.Model = parameter.FiltersSettings;
        ColorSettings.Model = parameter.ColorSettings;
        AlertSettings.Model = parameter.AlertSettings;

        var marketsSettings = MarketsSettings;
        if (marketsSettings != null)
        {
            marketsSettings.UncheckExcept(parameter.DisabledMarkets);
            disabledMarkets = marketsSettings.GetUncheckedCodes().ToArray();
        }

        // The field is set directly, so OnIsFreezedChanged does not run and no buffered trades are
        // replayed. The change notification is raised by hand.
        isFreezed = parameter.IsFreezed;
        RaisePropertyChanged(nameof(IsFreezed));

        FiltersSettings.PropertyChanged += FiltersSettingsOnPropertyChanged;
        ColorSettings.PropertyChanged += ColorSettingsOnPropertyChanged;
        AlertSettings.PropertyChanged += AlertSettingsOnPropertyChanged;

        var contractId = InstrumentExtensions2.GetContractIdentifier(parameter);
        // The saved contract is restored unless the change came from an instrument switch, which
        // already set it.
        if (contractId.HasValue && parameterSource != ParameterSource.InstrumentChanged)
        {
            Contract = instrumentsProvider.TryGetContractById(contractId.Value);
        }

        // Links to the parent chart with LoadHistory as the loader. The titles are then refreshed
        // against the final contract and AllowChangeInstrument.
        ChartLinkExtensions.LinkParentChart(this, parameterSource, parameter, LoadHistory);
        TraceExtensions.TraceParameterAction(this, parameterSource);
        UpdateTitles(Contract);
    }

    /// <inheritdoc />
    void IGroupChangedListener.GroupOnChanged(int? oldGroupId, int? newGroupId)
    {
        // Passes the new group ID on so the group's contract can be applied to this panel.
        PanelContractExtensions.ApplyContractToGroup(this, newGroupId);
    }

    /// <inheritdoc />
    public void Start()
    {
        // Covers the last 60 minutes of instrument time, or of local time when no instrument is
        // set. LoadHistory runs on the UI thread with receiving on.
        var to = SelectedInstrument?.GetCurrentTime() ?? DateTime.Now;
        var from = to.AddMinutes(-60);

        this.GuiAsync(() =>
        {
            LoadHistory(from, to, true);
            RequestUpdate(UpdateMode.Immediately);
        });
    }

    public void OnEventRaised(object sender, EventArgs e)
    {
        // A raised event only asks the visibility behaviour for a throttled refresh.
        DataVisibleBehavior.RefreshThrottled();
    }

    /// <inheritdoc />
    public void SetEnabled(bool enabled)
    {
        // Settings and freezing are allowed only when data is visible and the caller enables them.
        bool canSettings = DataVisibleBehavior.IsDataVisible & enabled;

        ResourceHelpers.RefreshCommands(this, new[] { ChangeInstrumentCommand });
        this.PanelViewModel.CanSettings = canSettings;
        this.CanFreeze = canSettings;
    }

    /// <inheritdoc />
    public void Subscribe(InstrumentFeed? instrument)
    {
        if (instrument == null)
        {
            return;
        }

        // IsBusy stays on until the history reply arrives. Events are attached before the request,
        // so live trades from that moment on are not missed.
        IsBusy = true;
        AttachInstrument(instrument);
        frozenTrades.Clear();
        SetEnabled(ReplayStateListener.AllowChangeInstrument);

        // The feed subscription and history request run off the calling thread. The request passes
        // 50, the receiver ID and the current volume range.
        Task.Run(() =>
        {
            historySource.SubscribeInstrument(instrument);
            instrument.RequestBigTradesHistory(50, receiver!.ID, FiltersSettings.MinFilter, FiltersSettings.MaxFilter);
        });
    }

    /// <inheritdoc />
    public void Unsubscribe(InstrumentFeed? instrument)
    {
        if (instrument == null)
        {
            return;
        }

        instrument.OnNewBigTrades -= OnNewTrades;
        instrument.OnUpdateBigTrade -= OnBigTrade;
        instrument.Dom.BestBidAskUpdate -= OnBestBidAskChanged;

        // Only the current receiver's history handler is detached.
        if (receiver != null)
        {
            receiver.OnHistoryBigTrades -= OnBigTradesHistorical;
        }
    }

    public void AttachInstrument(InstrumentFeed? instrument)
    {
        if (instrument == null)
        {
            return;
        }

        instrument.OnNewBigTrades += OnNewTrades;
        instrument.OnUpdateBigTrade += OnBigTrade;
        instrument.Dom.BestBidAskUpdate += OnBestBidAskChanged;

        // Each attach makes a new receiver with a new ID and subscribes to its history replies.
        receiver = new SyveFen.Receiver(instrument, idGenerator.GetInt());
        receiver.OnHistoryBigTrades += OnBigTradesHistorical;
    }

    private void BindColumns()
    {
        foreach (var column in ColumnsSource)
        {
            switch (column.Type)
            {
                case TimeAndSalesColumn.BuySell:
                    buySellColumn = column;
                    break;
                case TimeAndSalesColumn.DeltaOi:
                    deltaOiColumn = column;
                    break;
                case TimeAndSalesColumn.Speed:
                    speedColumn = column;
                    break;
            }

            // Any change to a column requests a full redraw.
            column.AddChanged(OnColumnChanged);
        }
    }

    private void OnItemsCountChanged(int count)
    {
        // Only sets a flag. UpdateView recomputes the height on its next call.
        invalidateVerticalScrollMaximum = true;
    }

    private void OnColumnChanged(object? sender, EventArgs e)
    {
        RequestUpdate(UpdateMode.Immediately);
    }

    private void RequestUpdate(UpdateMode mode)
    {
        // Invalidate runs on a pool thread and the caller does not wait. For Immediately,
        // RedrawRequested is raised from that thread.
        ThreadPool.QueueUserWorkItem(_ => Invalidate(mode));
    }

    private void UpdateView()
    {
        if (!IsVisible)
        {
            return;
        }

        // The scroll height is recomputed only after the row count changed.
        if (invalidateVerticalScrollMaximum)
        {
            VerticalScrollMaximum = items.Count * ColorSettings.RowsHeight;
        }

        invalidateVerticalScrollMaximum = false;
        // Speed bars keep redrawing until speedRefreshUntil, which gives them time to fade.
        speedRenderNeeded = (speedColumn?.Visible ?? false) && DateTime.Now < speedRefreshUntil;

        // Any pending part is escalated to Immediately, which sets all three flags and raises
        // RedrawRequested.
        if (fullRenderNeeded || bestBidAskRenderNeeded || speedRenderNeeded)
        {
            RequestUpdate(UpdateMode.Immediately);
        }
    }

    /// <summary>
    /// <para><see cref="Render"/> draws the tape.</para>
    /// </summary>
    public void Render(object sender, ChartRenderEventArgs e)
    {
        try
        {
            RenderContext g = e.GetRenderContext();
            g.SetSmoothingMode(RenderSmoothingModes.AntiAlias);
            g.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);
            string timeStringFormat = ColorSettings.TimeStringFormat;

            Color tapeBackground = ColorSettings.Background.To();
            Color tapeAlternativeBackground = ColorSettings.Background2.To();
            Color tapeAggressiveBackground = ColorSettings.AboveAskBelowBid.To();
            Color betweenColor = ColorSettings.BetweenColor.To();
            Color buyColor = ColorSettings.BuyColor.To();
            Color sellColor = ColorSettings.SellColor.To();

            // The start index is used as the width of every row fill.
            int listViewWidth = e.GetStartIndex();
            int rowHeight = (int)ColorSettings.RowsHeight;

            // The font is capped at the row height so text fits in a row.
            float textSize = (float)Math.Min(ColorSettings.FontSize, rowHeight);
            var smallFont = new RenderFont("Monospace", textSize, GraphicsUnit.Pixel);

            if (fullRenderNeeded)
            {
                g.Clear(tapeBackground);
            }

            // The level-1 row is repainted alone when only the quotes changed.
            if (bestBidAskRenderNeeded && ColorSettings.ShowCurrentLevel1)
            {
                g.FillRectangle(tapeBackground, new Rectangle(0, 0, listViewWidth, rowHeight));
                if (level1Item != null)
                {
                    StringDataLiner(level1Item, smallFont, rowHeight, e);
                }

                bestBidAskRenderNeeded = false;
            }

            if (fullRenderNeeded)
            {
                Color cumTradesColor = AlertSettings.CumTradesColor.To();
                Color cumTradesColor2 = AlertSettings.CumTradesColor2.To();
                Color cumTradesColor3 = AlertSettings.CumTradesColor3.To();
                Color cumTradesColor4 = AlertSettings.CumTradesColor4.To();

                lock (syncRoot)
                {
                    // The rows scrolled past are the offset divided by the row height, for example
                    // 90 over 18 gives 5, and the buffer skips that many.
                    int itemsAfterPrevLocation = (int)e.VerticalScrollOffset.GetValueOrDefault() / rowHeight;
                    items.SetSkipCount(itemsAfterPrevLocation);

                    // When the level-1 row is shown, the first trade row starts one row down.
                    int i = ColorSettings.ShowCurrentLevel1 ? rowHeight : 0;
                    RenderCache.Clear();

                    g.FillRectangle(tapeBackground, new Rectangle(0, i, listViewWidth, e.GetEndIndex() - i));

                    int count = items.GetVisibleCount();
                    var lastGroup = count;
                    var lastGroupId = 0;

                    // With no rows the method returns here, before the flag is cleared and before
                    // the speed and buy/sell columns are drawn.
                    if (items.Count <= 0)
                    {
                        return;
                    }

                    // The newest row is drawn first at the top, limited to the rows that fit plus
                    // 2. With a bottom of 400 and rows of 20, that is up to 22.
                    int firstIndex = Math.Max(count - (e.GetEndIndex() / rowHeight + 2), 0);

                    for (int j = count - 1; j >= firstIndex; j--)
                    {
                        var item = items[j];
                        RenderCache.Add(i, item);

                        var levels = item.GetLevels();
                        var fullRowLevel = levels?.FirstOrDefault(x => x.GetConfig() == Severity.FullRow);
                        var volumeLevel = levels?.FirstOrDefault(x => x.GetConfig() == Severity.Volume);
                        var sizesLeftLevel = levels?.FirstOrDefault(x => x.GetConfig() == Severity.SizesLeft);
                        var sizesRightLevel = levels?.FirstOrDefault(x => x.GetConfig() == Severity.SizesRight);
                        var sizesLevel = levels?.FirstOrDefault(x => x.GetConfig() == Severity.Sizes);

                        Color fullRowColor = GetColor(fullRowLevel, cumTradesColor, cumTradesColor2, cumTradesColor3, cumTradesColor4);
                        Color volumeColor = GetColor(volumeLevel, cumTradesColor, cumTradesColor2, cumTradesColor3, cumTradesColor4);
                        Color sizesLeftColor = GetColor(sizesLeftLevel, cumTradesColor, cumTradesColor2, cumTradesColor3, cumTradesColor4);
                        Color sizesRightColor = GetColor(sizesRightLevel, cumTradesColor, cumTradesColor2, cumTradesColor3, cumTradesColor4);
                        Color sizesColor = GetColor(sizesLevel, cumTradesColor, cumTradesColor2, cumTradesColor3, cumTradesColor4);

                        // Rows of one trade share an ID. The group counter advances on each new
                        // ID, so the alternate background flips per trade rather than per row.
                        if (item.Model.ID != lastGroupId)
                        {
                            lastGroupId = item.Model.ID;
                            lastGroup++;
                        }

                        // An aggressive row's colour takes the place of the alternate background,
                        // and a full-row alert colour is painted over either.
                        if (item.GetIsAggressive())
                        {
                            g.FillRectangle(tapeAggressiveBackground, new Rectangle(0, i, listViewWidth, rowHeight));
                        }
                        else if (lastGroup % 2 == 0)
                        {
                            g.FillRectangle(tapeAlternativeBackground, new Rectangle(0, i, listViewWidth, rowHeight));
                        }

                        if (fullRowLevel != null && fullRowColor.A > 0)
                        {
                            g.FillRectangle(fullRowColor, new Rectangle(0, i, listViewWidth, rowHeight));
                        }

                        Color textColor = item.Direction switch
                        {
                            TradeDirection.Between => betweenColor,
                            TradeDirection.Sell => sellColor,
                            _ => buyColor,
                        };

                        foreach (var column in e.GetVisibleSeries().OfType<TimeAndSalesColumnSettings>())
                        {
                            // A null result leaves the cell empty. Sizes, Mm and PlusMinus need
                            // non-blank text, and VolumeOI needs a volume.
                            string? draw = column.Type switch
                            {
                                TimeAndSalesColumn.Time => item.Time.ToString(timeStringFormat),
                                TimeAndSalesColumn.Price => PriceMaster(item.Price, true),
                                TimeAndSalesColumn.Bid => PriceMaster(item.Bid, false),
                                TimeAndSalesColumn.Ask => PriceMaster(item.Ask, false),
                                TimeAndSalesColumn.Avg => FormatVolume(item.GetSessionHigh()),
                                TimeAndSalesColumn.Oi => FormatVolume(item.GetSessionLow()),
                                TimeAndSalesColumn.DeltaOi => FormatVolume(item.GetSessionOpen()),
                                TimeAndSalesColumn.Volume => FormatVolume(item.Volume),
                                TimeAndSalesColumn.Sizes when !string.IsNullOrWhiteSpace(item.GetExchange()) => item.GetExchange(),
                                TimeAndSalesColumn.Mm when !string.IsNullOrWhiteSpace(item.GetMarketName()) => item.GetMarketName(),
                                TimeAndSalesColumn.PlusMinus when !string.IsNullOrWhiteSpace(item.GetNote()) => item.GetNote(),
                                TimeAndSalesColumn.VolumeOI when item.Volume.HasValue => FormatVolOI(item),
                                _ => null
                            };

                            if (draw == null)
                            {
                                continue;
                            }

                            var rect = column.GetBounds(i, rowHeight, 0);

                            if (column.Type == TimeAndSalesColumn.Volume && volumeColor.A > 0)
                            {
                                g.FillRectangle(volumeColor, rect);
                            }

                            // The whole-cell colour is painted first, then the left and right
                            // halves over it.
                            if (column.Type == TimeAndSalesColumn.Sizes)
                            {
                                if (sizesColor.A != 0)
                                {
                                    g.FillRectangle(sizesColor, new Rectangle(rect.X, rect.Y, rect.Width, rect.Height));
                                }

                                if (sizesLeftColor.A != 0)
                                {
                                    g.FillRectangle(sizesLeftColor, new Rectangle(rect.X, rect.Y, rect.Width / 2, rect.Height));
                                }

                                if (sizesRightColor.A != 0)
                                {
                                    g.FillRectangle(sizesRightColor, new Rectangle(rect.X + rect.Width / 2, rect.Y, rect.Width / 2, rect.Height));
                                }
                            }

                            g.DrawString(draw, smallFont, textColor, rect, stringFormat);
                        }

                        i += rowHeight;

                        // Drawing stops once a row starts below the bottom of the area.
                        if (i > e.GetEndIndex())
                        {
                            break;
                        }
                    }
                }

                fullRenderNeeded = false;
            }

            if (speedRenderNeeded)
            {
                if (speedColumn!.Visible)
                {
                    ScrollSPanel(e);
                }

                speedRenderNeeded = false;
            }

            // The buy/sell bar is redrawn on every render, whatever the flags say.
            if (buySellColumn!.Visible)
            {
                ScrollBuyPanel(e);
            }
        }
        catch (Exception ex)
        {
            // Render errors are logged and swallowed, so the caller never sees them.
            LoggerHelper.LogError(this, "Smart tape rendering failed", ex, true);
        }
    }

    private string FormatVolOI(BigTradeItem item)
    {
        var bull = "∆";
        var bear = "∇";
        var deltaOi = item.GetSessionOpen();

        // Without a delta the plain volume is shown. Otherwise "∆" marks rising open interest and
        // "∇" falling.
        if (!deltaOi.HasValue || deltaOi.Value == 0)
        {
            return FormatVolume(item.Volume);
        }

        var b = deltaOi.Value > 0 ? bull : bear;

        return $"{b}{FormatVolume(item.Volume)}";
    }

    /// <summary>
    /// <para>Drawing of Level1</para>
    /// </summary>
    /// <param name="item">The level1 row.</param>
    /// <param name="smallFont">The base information about font.</param>
    /// <param name="rowHeight">The height of a row.</param>
    /// <param name="e">The render information.</param>
    private void StringDataLiner(BigTradeItem item, RenderFont smallFont, int rowHeight, ChartRenderEventArgs e)
    {
        // Draws the level-1 row at the top in its own colour, with only the time, quote, sizes and
        // market cells.
        Color level1Color = ColorSettings.Level1Color.To();
        RenderContext g = e.GetRenderContext();
        string timeStringFormat = ColorSettings.TimeStringFormat;

        foreach (var col in e.GetVisibleSeries().OfType<TimeAndSalesColumnSettings>())
        {
            var draw = col.Type switch
            {
                TimeAndSalesColumn.Time => item.Time.ToString(timeStringFormat),
                TimeAndSalesColumn.Bid => PriceMaster(item.Bid, false),
                TimeAndSalesColumn.Ask => PriceMaster(item.Ask, false),
                TimeAndSalesColumn.Sizes => item.GetExchange(),
                TimeAndSalesColumn.Mm => item.GetMarketName(),
                _ => null
            };

            if (draw == null)
            {
                continue;
            }

            Rectangle rect = col.GetBounds(0, rowHeight, 0);
            g.DrawString(draw, smallFont, level1Color, rect, stringFormat);
        }
    }

    /// <summary>
    /// <para><see cref="GetColor"/> is a function for receiving the color of an alert level.</para>
    /// </summary>
    private Color GetColor(ParseContext? level, Color firstColor, Color secondColor, Color thirdColor, Color fourthColor)
    {
        // Levels 1 to 3 use their own colour, and any other depth uses the fourth. A missing level
        // is transparent, so no fill is drawn.
        if (level == null)
        {
            return Color.Transparent;
        }

        return level.GetDepth() switch
        {
            1 => firstColor,
            2 => secondColor,
            3 => thirdColor,
            _ => fourthColor
        };
    }

    /// <summary>
    /// <para><see cref="ScrollSPanel"/> draws the speed column.</para>
    /// </summary>
    private void ScrollSPanel(ChartRenderEventArgs e)
    {
        RenderContext g = e.GetRenderContext();
        DateTime now = DateTime.Now;

        int rowHeight = (int)ColorSettings.RowsHeight;
        int y = ColorSettings.ShowCurrentLevel1 ? rowHeight : 0;

        Color background = ColorSettings.Background.To();
        Rectangle rect = speedColumn?.GetBounds(y, e.GetEndIndex() - y, 0) ?? Rectangle.Empty;
        g.FillRectangle(background, rect);

        lock (syncRoot)
        {
            int count = items.GetVisibleCount();
            int speedInterval = ColorSettings.SpeedInterval;

            // A speed interval of 0 is treated as 5000 ms.
            if (speedInterval == 0)
            {
                speedInterval = 5000;
            }

            // Rows are walked newest first, and the walk stops at the first row older than the
            // interval.
            for (int i = count - 1; i >= 0; i--)
            {
                var item = items[i];
                if (item.GetStartTime() < now.AddMilliseconds(-speedInterval))
                {
                    return;
                }

                double diff = (now - item.GetStartTime()).TotalMilliseconds;
                // Alpha falls off linearly with age. A row 1000 ms old in a 5000 ms window has a
                // ratio of 0.8, giving an alpha of 204.
                double ratio = 1d - diff / speedInterval;

                var speedColor = ColorSettings.SpeedColor;
                var color = Color.FromArgb(
                    (int)Math.Max(Math.Min(255d * ratio, 255d), 0d),
                    speedColor.R,
                    speedColor.G,
                    speedColor.B);

                rect = speedColumn?.GetBounds(y, rowHeight, 0) ?? Rectangle.Empty;
                g.FillRectangle(color, rect);

                y += rowHeight;
            }
        }
    }

    /// <summary>
    /// <para><see cref="ScrollBuyPanel"/> draws the buy/sell power column.</para>
    /// </summary>
    private void ScrollBuyPanel(ChartRenderEventArgs e)
    {
        RenderContext g = e.GetRenderContext();
        Color background = ColorSettings.Background.To();
        Color sell = ColorSettings.SellColor.To();
        Color buy = ColorSettings.BuyColor.To();

        int rowHeight = (int)ColorSettings.RowsHeight;
        int y = ColorSettings.ShowCurrentLevel1 ? rowHeight : 0;

        Rectangle bounds = buySellColumn?.GetBounds(y, e.GetEndIndex(), 0) ?? Rectangle.Empty;
        g.FillRectangle(background, bounds);

        // The sell part takes the top share of the bar given by BuySellPower. On a 400-pixel bar
        // at 0.25, sells fill 100 pixels, and the buy part starts 2 pixels below them.
        int sellHeight = (int)(bounds.Height * BuySellPower);

        var sellRectangle = new Rectangle(bounds.X, y, bounds.Width, sellHeight);
        g.FillRectangle(sell, sellRectangle);

        var buyRectangle = new Rectangle(bounds.X, sellRectangle.Height + 2, bounds.Width, bounds.Height - sellRectangle.Height - 2);
        g.FillRectangle(buy, buyRectangle);
    }

    /// <summary>
    /// <para><see cref="FormatVolume"/> is an function for formatting the volumes into needed format.</para>
    /// </summary>
    /// <param name="value">The value for formatting.</param>
    /// <returns>The formatted values.</returns>
    public string FormatVolume(decimal? value)
    {
        var k = 1000;
        var m = 1000000;
        // With MinimizeValues on, values above 1000 and below a million are divided by 1000 and
        // get "k", and larger ones get "m". Exactly 1000 is shown unchanged, and 1500 becomes 1.5
        // in VolumeFormat followed by "k".
        return value switch
        {
            null => string.Empty,
            not null when ColorSettings.MinimizeValues && value > k && value < m => (value.Value / (decimal)k).ToInvariantString(ColorSettings.VolumeFormat) + "k",
            not null when ColorSettings.MinimizeValues && value >= m => (value.Value / (decimal)m).ToInvariantString(ColorSettings.VolumeFormat) + "m",
            _ => value.Value.ToInvariantString(ColorSettings.VolumeFormat),
        };
    }

    /// <summary>
    /// <para>Marks the parts of the tape that have to be redrawn.</para>
    /// </summary>
    public void Invalidate(UpdateMode mode)
    {
        switch (mode)
        {
            // Only Immediately marks every part and raises RedrawRequested. The other modes just
            // mark one part, and UpdateView picks that up later.
            case UpdateMode.Immediately:
                speedRenderNeeded = true;
                bestBidAskRenderNeeded = true;
                fullRenderNeeded = true;
                RedrawRequested?.Invoke();
                return;
            case UpdateMode.Full:
                fullRenderNeeded = true;
                return;
            case UpdateMode.BestBidAsk:
                bestBidAskRenderNeeded = true;
                return;
            default:
                throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
    }

    private bool CanChangeInstrument()
    {
        // The instrument can only be changed when the panel allows it and the replay state does
        // too.
        return AllowChangeInstrument && replayPanel.AllowChangeInstrument;
    }

    private void ChangeInstrument()
    {
        // A trace is only written when a contract was actually selected.
        if (ResourceHelpers.SelectContract(this))
        {
            TraceExtensions.TraceAction(this, "ChangeInstrument");
        }
    }

    /// <summary>
    /// <para><see cref="ResetCommandExecute"/> invokes with execution of command.</para>
    /// </summary>
    private void ResetCommandExecute()
    {
        // Puts the live columns back into the default order.
        ResourceHelpers.ReorderColumns(ColumnsSource, DefaultSettings);
    }

    #endregion

    #region Nested types.

    /// <summary>
    /// Identity comes from the wrapped trade, while ordering comes from creation time and then a
    /// sequence number. The sorted maps only use the ordering, so a new key for the same trade is a
    /// different entry, which is why AddVolume searches by equality.
    /// </summary>
    private readonly struct TradeKey : IEquatable<TradeKey>, IComparable<TradeKey>
    {
        /// <summary>
        /// Shared by all keys and incremented atomically, so keys created at the same time still
        /// get distinct numbers.
        /// </summary>
        private static long lastOrder;
        private readonly BigTrade trade;
        private readonly DateTime time;
        private readonly long order;

        public TradeKey(BigTrade trade)
        {
            this.trade = trade;
            // Records when the key was made, not the trade's own time. RemoveExpiredVolumes ages
            // entries by this value.
            time = DateTime.Now;
            order = Interlocked.Increment(ref lastOrder);
        }

        public BigTrade Trade() => trade;

        /// <summary>
        /// Read from the trade each time, so it reflects the trade's latest cumulative volume.
        /// </summary>
        public decimal Volume => Trade().CumulativeVol;

        public DateTime Time() => time;

        public bool Equals(TradeKey other) => object.Equals(Trade(), other.Trade());

        public override bool Equals(object? obj) => obj is TradeKey other && Equals(other);

        public override int GetHashCode() => Trade()?.GetHashCode() ?? 0;

        /// <summary>
        /// Keys order by the moment the key was created, not by trade time, so the sorted volume
        /// maps keep insertion order and the first key is always the oldest. Two keys made in the
        /// same clock tick are ordered by creation, so each stays a separate entry.
        /// </summary>
        public int CompareTo(TradeKey other) => Time() != other.Time() ? Time().CompareTo(other.Time()) : order.CompareTo(other.order);
    }

    /// <summary>
    /// Wraps one trade with the set of prints already seen, its alert markers waiting to be sent, a
    /// sent flag and an expiry time that RefreshRows checks.
    /// </summary>
    private sealed class PendingTrade
    {
        private readonly BigTrade trade;
        private readonly List<ChartMarker> notifications;
        private DateTime expiresAt;
        private bool isSent;

        public PendingTrade(BigTrade trade, TimeSpan lifetime)
        {
            this.trade = trade;
            SetExpiresAt(DateTime.Now.Add(lifetime));
            Ticks = new HashSet<Tick>();
            notifications = new List<ChartMarker>();
        }

        public BigTrade Trade() => trade;

        public HashSet<Tick> Ticks { get; }

        public List<ChartMarker> Notifications() => notifications;

        public DateTime ExpiresAt() => expiresAt;

        private void SetExpiresAt(DateTime value)
        {
            expiresAt = value;
        }

        public bool IsSent() => isSent;

        public void SetSent(bool value)
        {
            isSent = value;
        }

        /// <summary>
        /// Expires the trade at once. ProduceData calls this on the previous wrapper when the next
        /// trade comes in.
        /// </summary>
        public void Refresh()
        {
            SetExpiresAt(DateTime.Now);
        }
    }

    /// <summary>
    /// Delegates to TradeKey.CompareTo so the volume maps stay in order of creation.
    /// </summary>
    private sealed class TradeKeyComparer : IComparer<TradeKey>
    {
        public int Compare(TradeKey x, TradeKey y)
        {
            return x.CompareTo(y);
        }
    }

    #endregion
}
