/*
 * Feeds each trade and order from the data-feed session into the statistics recorder, and shows
 * either the recorder's real-time statistics or statistics loaded for a date range with optional
 * portfolio and instrument filters, across five tab view models. Initialize must run once before
 * the panel is used: it builds the instrument and portfolio lists, creates the tabs, subscribes to
 * session events and creates a three-second resettable timer. Session events only set flags under
 * syncRoot and reset the timer; the timer handler later rebuilds lists on the GUI thread and
 * zeroes the open volume of stored trades whose position is flat. Settings that arrive before
 * Initialize are kept and applied near its end.
 */
#nullable enable
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.Settings.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Xaml.Localization;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Strings = BRARIVIA.Localization.Strings;

/// <summary>
/// Основная статистика по торговле.
/// </summary>
[Guid("9378D343-8295-4D1D-BCA5-E37187B4D927")]
[ClassFeature]
internal sealed class StatisticsViewModel : LoggerSourceViewModelBase, IParameterizedViewModel<StatisticsSettings>,
    IEventListener
{
    private readonly ITradeStore tradeStore;
    private readonly IHistoryTradeProvider historyTradeProvider;
    private readonly ISecurityRepository securityRepository;
    private readonly IPortfolioRepository portfolioRepository;
    private readonly IProductInfo productInfo;
    private readonly LocalizationProvider localizationProvider;
    private readonly IStatisticsExporter statisticsExporter;
    private readonly IDataFeedSession dataFeedSession;
    private readonly ITimeAxisFormatter timeAxisFormatter;
    private readonly IDataStorage dataStorage;
    private readonly PathProvider pathProvider;
    private readonly IDialogService2 dialogService;

    /// <summary>
    /// Created in Initialize, so it is null before then; the event handlers use a null-conditional
    /// Reset, so events that arrive earlier only set their flags.
    /// </summary>
    private ResettableTimer? periodicalUpdateTimer;

    /// <summary>
    /// Set only as the last step of Initialize; until then, parameter changes are buffered in
    /// settsOnInit rather than applied to an incomplete view model.
    /// </summary>
    private bool isInit;

    private StatisticsSettings? settsOnInit;

    /// <summary>
    /// Dirty flags set by the session event handlers and by several commands, then read and cleared
    /// together under syncRoot by PeriodicalUpdateTimerHandler, so a burst of events produces a
    /// single refresh.
    /// </summary>
    private bool newSecurities;
    private bool newPortfolios;
    private bool newPosition;

    [FieldDescription]
    private DateTime dateFrom;

    [FieldDescription]
    private DateTime dateTo;

    [FieldDescription]
    private bool allowSelectPortfolios;

    [FieldDescription]
    private IEnumerable<PortfolioViewModel>? portfoliosSource;

    [FieldDescription]
    private IList<object>? selectedPortfolios;

    [FieldDescription]
    private bool allowSelectInstruments;

    [FieldDescription]
    private IEnumerable<SecurityProxy>? instrumentsSource;

    [FieldDescription]
    private IList<object>? selectedInstruments;

    [FieldDescription]
    private bool showEqualizeLabel;

    [FieldDescription]
    private StatisticsHeaderViewModelBase[]? tabsSource;

    [FieldDescription]
    private bool allowImportOldStatistics;

    [FieldDescription(DisplayName = nameof(IsBusyOnChanged))]
    private bool isBusy;

    [FieldDescription(DisplayName = nameof(SetStatisticsToTabs))]
    private ITradingStatistics? statistics;

    private readonly ITradeStatisticsRecorder tradingStatisticsManager;

    private DelegateCommand? newMyTradeCommand;
    private DelegateCommand? myTradeFromPositionCommand;
    private DelegateCommand? equalizeCommand;
    private DelegateCommand? exportStatisticsCommand;
    private AsyncCommand? clearStatisticsCommand;
    private AsyncCommand? clearDatabaseCommand;
    private AsyncCommand? loadStatisticsCommand;
    private AsyncCommand? loadHistoryStatisticsCommand;
    private AsyncCommand? importOldStatisticsCommand;

    /// <summary>
    /// Every trade passed to OnNewMyTrade, keyed by account and security and then by trade id;
    /// GetOrAdd keeps the first trade seen for an id. TryEqualize uses it to check that every
    /// stored trade for a flat position was seen in this session.
    /// </summary>
    private readonly SyncDictionary<(string AccountId, string SecurityId), SyncDictionary<string, MyTrade>>
        myTradesDict = new();

    /// <summary>
    /// Guards only the three dirty flags; list rebuilding and equalizing run outside it on the GUI
    /// thread.
    /// </summary>
    private readonly SyncRoot syncRoot = new();

    [FieldDescription(DisplayName = nameof(IsRealTimeOnChanged))]
    private bool isRealTime = true;

    /// <summary>
    /// Every dependency is required and a null one throws ArgumentNullException before any field is
    /// assigned.
    /// </summary>
    public StatisticsViewModel(
        ITradeStatisticsRecorder tradingStatisticsManager,
        ITradeStore tradeStore,
        IHistoryTradeProvider historyTradeProvider,
        ISecurityRepository securityRepository,
        IPortfolioRepository portfolioRepository,
        IProductInfo productInfo,
        LocalizationProvider localizationProvider,
        IStatisticsExporter statisticsExporter,
        IDataFeedSession dataFeedSession,
        ITimeAxisFormatter timeAxisFormatter,
        IDataStorage dataStorage,
        PathProvider pathProvider,
        IDialogService2 dialogService)
    {
        if (tradingStatisticsManager == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805257690));
        if (tradeStore == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805257633));
        if (historyTradeProvider == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805257644));
        if (securityRepository == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805257659));
        if (portfolioRepository == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805257606));
        if (productInfo == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805257613));
        if (localizationProvider == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805257624));
        if (statisticsExporter == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255783));
        if (dataFeedSession == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255794));
        if (timeAxisFormatter == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255801));
        if (dataStorage == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255748));
        if (pathProvider == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255763));
        if (dialogService == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255774));

        this.tradeStore = tradeStore;
        this.historyTradeProvider = historyTradeProvider;
        this.securityRepository = securityRepository;
        this.portfolioRepository = portfolioRepository;
        this.productInfo = productInfo;
        this.localizationProvider = localizationProvider;
        this.statisticsExporter = statisticsExporter;
        this.dataFeedSession = dataFeedSession;
        this.timeAxisFormatter = timeAxisFormatter;
        this.dataStorage = dataStorage;
        this.pathProvider = pathProvider;
        this.dialogService = dialogService;
        this.tradingStatisticsManager = tradingStatisticsManager;

        // Default window runs from midnight yesterday to midnight tomorrow: with today as day D,
        // it covers D-1 00:00 through D+1 00:00, so it includes all of today.
        DateFrom = DateTime.Today.AddDays(-1d);
        DateTo = DateTime.Today.AddDays(1d);
        // Selections start as empty lists, not null, so bindings and GetSelected* have a list to
        // read before any settings are restored.
        SelectedInstruments = new List<object>();
        SelectedPortfolios = new List<object>();
    }

    public ITradeStatisticsRecorder TradingStatisticsManager => tradingStatisticsManager;

    public bool IsRealTime
    {
        get => isRealTime;
        set
        {
            // Each setter in this class returns early on an equal value, so assigning the same
            // value raises no PropertyChanged and skips any follow-up step (reload, can-execute
            // refresh, tab update); for the list and array properties this means the same
            // instance.
            if (EqualityComparer<bool>.Default.Equals(isRealTime, value)) return;
            isRealTime = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380611));
            IsRealTimeOnChanged();
        }
    }

    public DateTime DateFrom
    {
        get => dateFrom;
        set
        {
            if (EqualityComparer<DateTime>.Default.Equals(dateFrom, value)) return;
            dateFrom = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805256031));
        }
    }

    public DateTime DateTo
    {
        get => dateTo;
        set
        {
            if (EqualityComparer<DateTime>.Default.Equals(dateTo, value)) return;
            dateTo = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805255982));
        }
    }

    public bool AllowSelectPortfolios
    {
        get => allowSelectPortfolios;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(allowSelectPortfolios, value)) return;
            allowSelectPortfolios = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805255995));
        }
    }

    public IEnumerable<PortfolioViewModel>? PortfoliosSource
    {
        get => portfoliosSource;
        set
        {
            if (EqualityComparer<IEnumerable<PortfolioViewModel>?>.Default.Equals(portfoliosSource, value)) return;
            portfoliosSource = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805375505));
        }
    }

    public IList<object>? SelectedPortfolios
    {
        get => selectedPortfolios;
        set
        {
            if (EqualityComparer<IList<object>?>.Default.Equals(selectedPortfolios, value)) return;
            selectedPortfolios = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805255959));
        }
    }

    public bool AllowSelectInstruments
    {
        get => allowSelectInstruments;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(allowSelectInstruments, value)) return;
            allowSelectInstruments = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805261351));
        }
    }

    public IEnumerable<SecurityProxy>? InstrumentsSource
    {
        get => instrumentsSource;
        set
        {
            if (EqualityComparer<IEnumerable<SecurityProxy>?>.Default.Equals(instrumentsSource, value)) return;
            instrumentsSource = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805256172));
        }
    }

    public IList<object>? SelectedInstruments
    {
        get => selectedInstruments;
        set
        {
            if (EqualityComparer<IList<object>?>.Default.Equals(selectedInstruments, value)) return;
            selectedInstruments = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805256132));
        }
    }

    public bool ShowEqualizeLabel
    {
        get => showEqualizeLabel;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(showEqualizeLabel, value)) return;
            showEqualizeLabel = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805256098));
        }
    }

    public StatisticsHeaderViewModelBase[]? TabsSource
    {
        get => tabsSource;
        set
        {
            if (EqualityComparer<StatisticsHeaderViewModelBase[]?>.Default.Equals(tabsSource, value)) return;
            tabsSource = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805370883));
        }
    }

    public bool AllowImportOldStatistics
    {
        get => allowImportOldStatistics;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(allowImportOldStatistics, value)) return;
            allowImportOldStatistics = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805256122));
        }
    }

    /// <summary>
    /// Признак занятости.
    /// </summary>
    public bool IsBusy
    {
        get => isBusy;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(isBusy, value)) return;
            isBusy = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380824));
            IsBusyOnChanged();
        }
    }

    /// <summary>
    /// Pushes each new statistics object to every tab; before Initialize TabsSource is null, so the
    /// value is only stored and Initialize hands it to the tabs later.
    /// </summary>
    public ITradingStatistics? Statistics
    {
        get => statistics;
        set
        {
            if (EqualityComparer<ITradingStatistics?>.Default.Equals(statistics, value)) return;
            statistics = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805345868));
            SetStatisticsToTabs();
        }
    }

    /// <summary>
    /// Добавление сделки вручную.
    /// </summary>
    public DelegateCommand NewMyTradeCommand =>
        newMyTradeCommand ??= new DelegateCommand(OnNewMyTradeCommand, null, true);

    /// <summary>
    /// Добавление сделки из списка позиций.
    /// </summary>
    public DelegateCommand MyTradeFromPositionCommand =>
        myTradeFromPositionCommand ??= new DelegateCommand(OnMyTradeFromPositionCommand, null, true);

    /// <summary>
    /// Enabled only while the equalize label is shown, that is, while at least one time-axis
    /// session is checked.
    /// </summary>
    public DelegateCommand EqualizeCommand =>
        equalizeCommand ??= new DelegateCommand(OnEqualizeCommand, CanEqualize, true);

    /// <summary>
    /// Export stays disabled until some statistics have been loaded or assigned.
    /// </summary>
    public DelegateCommand ExportStatisticsCommand =>
        exportStatisticsCommand ??= new DelegateCommand(OnExportStatisticsCommand, () => Statistics != null, true);

    public AsyncCommand ClearStatisticsCommand =>
        clearStatisticsCommand ??= new AsyncCommand(OnClearStatisticsCommand, null, false, true);

    public AsyncCommand ClearDatabaseCommand =>
        clearDatabaseCommand ??= new AsyncCommand(OnClearDatabaseCommand, null, false, true);

    /// <summary>
    /// Both load commands are disabled while IsBusy is true; IsBusyOnChanged re-queries them
    /// whenever the flag flips.
    /// </summary>
    public AsyncCommand LoadStatisticsCommand =>
        loadStatisticsCommand ??= new AsyncCommand(OnLoadStatisticsCommand, CanLoadStatistics, false, true);

    public AsyncCommand LoadHistoryStatisticsCommand =>
        loadHistoryStatisticsCommand ??= new AsyncCommand(OnLoadHistoryStatisticsCommand, CanLoadHistoryStatistics, false, true);

    public AsyncCommand ImportOldStatisticsCommand =>
        importOldStatisticsCommand ??= new AsyncCommand(OnImportOldStatisticsCommand, CanImportOldStatistics, false, true);

    /// <summary>
    /// Must be called once, after construction. The order matters: the tabs must exist before
    /// SetStatisticsToTabs and RefreshHeaders reach them, and the timer must exist before buffered
    /// settings and the first load run.
    /// </summary>
    public void Initialize()
    {
        RefreshEqualizeLabel();

        // Import is offered only if the settings file that the migration reads is present.
        AllowImportOldStatistics = File.Exists(DatabaseMigrationExtensions.GetRootSettingsPath(pathProvider));

        InstrumentsSource = CreateInstrumentsSource();
        PortfoliosSource = CreatePortfoliosSource();

        // The five tabs all get this view model as parent; each later receives Statistics and,
        // where it implements the matching interfaces, forwarded events and settings.
        TabsSource = new StatisticsHeaderViewModelBase[]
        {
            new StatisticsPage().SetParentViewModel(this),
            new TradeJournalViewModel(historyTradeProvider).SetParentViewModel(this),
            new EquityStatisticsPanel().SetParentViewModel(this),
            new OrdersViewModel().SetParentViewModel(this),
            new ExecutionsViewModel(TradingStatisticsManager, productInfo, this).SetParentViewModel(this)
        };

        SetStatisticsToTabs();

        // Portfolio and security events only flag the timer handler to rebuild the selection
        // lists.
        dataFeedSession.NewPortfolios += OnNewPortfolios;
        dataFeedSession.NewSecurities += OnNewSecurities;
        // The subscription callback is marshalled to the GUI thread, where it reloads statistics
        // and then flags a position check.
        dataFeedSession.SubscribePortfolios(_ => this.GuiAsync(ReloadAfterPortfolio));

        // Trades and orders already held by the session are recorded first; the subscriptions
        // below deliver only later ones.
        OnNewMyTrade(dataFeedSession.MyTrades);
        OnNewOrder(dataFeedSession.Orders);

        dataFeedSession.NewOrders += OnNewOrder;
        dataFeedSession.NewMyTrades += OnNewMyTrade;

        // The position batch is ignored; any change only sets the position flag so the timer tries
        // equalizing.
        dataFeedSession.NewPositions += _ => OnNewPosition();

        localizationProvider.CultureChanged += OnCultureChanged;

        RefreshHeaders();

        // Event handlers call Reset on this timer; its Activated handler does the deferred refresh
        // described in PeriodicalUpdateTimerHandler.
        periodicalUpdateTimer = new ResettableTimer { Period = TimeSpan.FromSeconds(3d) };
        periodicalUpdateTimer.Activated += PeriodicalUpdateTimerHandler;

        // Applying buffered settings here lets the first load use the restored dates, filters and
        // mode. If they switch IsRealTime, its change handler already starts a load.
        if (settsOnInit != null)
            Init(settsOnInit);

        // TryExecute honours CanLoadStatistics, so nothing starts if the view model is busy.
        LoadStatisticsCommand.TryExecute(null);

        // Set last so that parameter changes raised during Initialize are still buffered rather
        // than applied twice.
        isInit = true;
    }

    #region Parameterized

    /// <summary>
    /// Before Initialize only the most recent settings are kept; each later change is applied at
    /// once through Init.
    /// </summary>
    void IParameterizedViewModel<StatisticsSettings>.ParameterOnChanged(ParameterSource source,
        StatisticsSettings param)
    {
        if (!isInit)
        {
            settsOnInit = param;
            return;
        }

        Init(param);
    }

    /// <summary>
    /// While settings are still buffered they are returned unchanged, so a save before Initialize
    /// does not replace them with defaults.
    /// </summary>
    StatisticsSettings IParameterizedViewModel<StatisticsSettings>.GetParameter(ParameterTargets targetType)
    {
        if (!isInit && settsOnInit != null) return settsOnInit;

        return GetSettings();
    }

    #endregion

    /// <summary>
    /// Forwards the event to each tab implementing IEventListener; nothing happens while TabsSource
    /// is null.
    /// </summary>
    void IEventListener.OnEventRaised(object sender, EventArgs e)
    {
        foreach (var listener in TabsSource?.OfType<IEventListener>() ?? Array.Empty<IEventListener>())
            listener.OnEventRaised(sender, e);
    }

    /// <summary>
    /// In real-time mode it shows the recorder's Realtime object directly and ignores dates and
    /// filters. Otherwise it loads for the chosen range; a failure is logged and the previous
    /// Statistics stays in place.
    /// </summary>
    private async Task LoadStatisticsAsync()
    {
        if (IsRealTime)
        {
            Statistics = TradingStatisticsManager.Realtime;
            return;
        }

        // Filters and dates are captured before the await, so edits made during the load do not
        // mix into this request; a filter is null when its selection is switched off.
        var portfolios = GetSelectedPortfolios();
        var instruments = GetSelectedInstruments();
        var from = DateFrom;
        var to = DateTo;

        try
        {
            Statistics = await TradingStatisticsManager.LoadAsync(from, to, portfolios, instruments);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805257721), ex, true);
        }
    }

    /// <summary>
    /// Re-queries both load commands so they disable while busy and re-enable afterwards.
    /// </summary>
    private void IsBusyOnChanged()
    {
        LoadHistoryStatisticsCommand.RaiseCanExecuteChanged();
        LoadStatisticsCommand.RaiseCanExecuteChanged();
    }

    private void SetStatisticsToTabs()
    {
        var tabs = TabsSource;
        if (tabs == null) return;

        foreach (var tab in tabs)
            tab.TradingStatistics = Statistics;
    }

    private void RefreshHeaders()
    {
        foreach (var tab in TabsSource ?? Array.Empty<StatisticsHeaderViewModelBase>())
            tab.RefreshHeader();
    }

    private void OnCultureChanged()
    {
        RefreshHeaders();
    }

    /// <summary>
    /// Switching to history mode rebuilds both lists so they reflect the securities and portfolios
    /// known now; either direction reloads statistics.
    /// </summary>
    private void IsRealTimeOnChanged()
    {
        if (!IsRealTime)
        {
            InstrumentsSource = CreateInstrumentsSource();
            PortfoliosSource = CreatePortfoliosSource();
        }

        LoadStatisticsCommand.TryExecute(null);
    }

    /// <summary>
    /// Keeps one proxy per SecurityId, the first one met: securities with ids A, A, B give proxies
    /// A (the first) and B. ToList makes a fixed list, so it is not re-enumerated by bindings.
    /// </summary>
    private IEnumerable<SecurityProxy> CreateInstrumentsSource()
    {
        return securityRepository.GetSecurities()
            .Select(security => new SecurityProxy(security).SetParentViewModel(this))
            .GroupBy(t => t.SecurityId)
            .Select(d => d.First())
            .ToList();
    }

    /// <summary>
    /// Same first-wins deduplication as the instrument list, keyed by AccountID.
    /// </summary>
    private IEnumerable<PortfolioViewModel> CreatePortfoliosSource()
    {
        return portfolioRepository.Items
            .Select(portfolio => new PortfolioViewModel(portfolio).SetParentViewModel(this))
            .GroupBy(t => t.AccountID)
            .Select(d => d.First())
            .ToList();
    }

    /// <summary>
    /// Returns null when portfolio selection is switched off or the selection is null; otherwise a
    /// copy of only the string entries in the selection.
    /// </summary>
    private ICollection<string>? GetSelectedPortfolios()
    {
        if (!AllowSelectPortfolios) return null;

        return SelectedPortfolios?.OfType<string>().ToList();
    }

    private ICollection<string>? GetSelectedInstruments()
    {
        if (!AllowSelectInstruments) return null;

        return SelectedInstruments?.OfType<string>().ToList();
    }

    private void OnNewMyTrade(IEnumerable<MyTrade> myTrades)
    {
        foreach (var myTrade in myTrades)
            OnNewMyTrade(myTrade);
    }

    private void OnNewOrder(IEnumerable<Order> orders)
    {
        foreach (var order in orders)
            OnNewOrder(order);
    }

    /// <summary>
    /// Caches the trade by account, security and id, then records it. An exception is logged rather
    /// than thrown, so one bad trade does not stop a batch loop.
    /// </summary>
    private void OnNewMyTrade(MyTrade myTrade)
    {
        try
        {
            myTradesDict.GetOrAdd((myTrade.AccountID, myTrade.SecurityId)).GetOrAdd(myTrade.Id, _ => myTrade);
            TradingStatisticsManager.RecordTrade(myTrade);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805255717), ex, true);
        }
    }

    private void OnNewOrder(Order order)
    {
        try
        {
            TradingStatisticsManager.RecordOrder(order);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805255693), ex, true);
        }
    }

    /// <summary>
    /// Only flags the change and resets the timer; the list itself is rebuilt later on the GUI
    /// thread.
    /// </summary>
    private void OnNewPortfolios(IEnumerable<Portfolio> e)
    {
        lock (syncRoot)
        {
            newPortfolios = true;
        }

        periodicalUpdateTimer?.Reset();
    }

    private void OnNewSecurities(IEnumerable<Security> e)
    {
        lock (syncRoot)
        {
            newSecurities = true;
        }

        periodicalUpdateTimer?.Reset();
    }

    /// <summary>
    /// Joins the product name, a separator and either the selected date range (history mode) or the
    /// current time, both formatted with the same looked-up format.
    /// </summary>
    private string BuildDefaultFileName()
    {
        var dateFormat = EmbeddedStringLoader.Lookup(1805255880);

        if (!IsRealTime)
        {
            return $"{productInfo.GetProductName()}{EmbeddedStringLoader.Lookup(1805255925)}{DateFrom.ToString(dateFormat)}{EmbeddedStringLoader.Lookup(1805343756)}{DateTo.ToString(dateFormat)}";
        }

        return $"{productInfo.GetProductName()}{EmbeddedStringLoader.Lookup(1805255899)}{DateTime.Now.ToString(dateFormat)}";
    }

    private void OnNewPosition()
    {
        lock (syncRoot)
        {
            newPosition = true;
        }

        periodicalUpdateTimer?.Reset();
    }

    /// <summary>
    /// Called from Initialize and after each position check. When any time-axis session is checked,
    /// it shows the label, which enables EqualizeCommand, and also a confirmation dialog.
    /// </summary>
    private void RefreshEqualizeLabel()
    {
        var hasChecked = timeAxisFormatter.GetSessions().Any(t => t.IsChecked);
        ShowEqualizeLabel = hasChecked;

        if (hasChecked)
            dialogService.ShowConfirmation(Strings.Statistics, Strings.NeedEqualize, false, null);
    }

    /// <summary>
    /// Groups stored trades by account and security, and zeroes the open volume of a group only if
    /// its session position exists with zero volume and every trade id in the group is in
    /// myTradesDict. Example: stored t1 and t2 for account X and security S, position volume 0,
    /// both ids known, so both are zeroed and saved and it returns true; if only t1 is known, the
    /// group is skipped.
    /// </summary>
    private bool TryEqualize()
    {
        var changed = false;

        foreach (var group in tradeStore.GetAllTrades().GroupBy(t => (t.AccountID, t.SecurityId)))
        {
            var key = group.Key;

            var position = dataFeedSession.Positions
                .FirstOrDefault(p => p.AccountID == key.Item1 && p.SecurityId == key.Item2);

            // Only the first position matching the account and security is checked; a missing or
            // non-flat position leaves its trades untouched.
            if (position == null || position.Volume != decimal.Zero)
                continue;

            var knownTrades = myTradesDict.TryGetValue(key);
            if (knownTrades == null)
                continue;

            var trades = group.ToArray();
            // One unknown trade id skips the whole group, so a group is never partly zeroed.
            if (!trades.All(t => knownTrades.ContainsKey(t.Id)))
                continue;

            var message = Strings.TradesNotUsedInStatisticsCalculation.Put(trades.Length, key.Item1, key.Item2);
            LoggerHelper.LogWarn(this, message);

            foreach (var trade in trades)
            {
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805255863), trade, trade.OpenVolume);
                changed = true;
                // Writing back through AddItem stores the zero open volume; the caller then
                // reloads statistics.
                trade.OpenVolume = decimal.Zero;
                tradeStore.AddItem(trade);
            }
        }

        return changed;
    }

    /// <summary>
    /// Copies and clears all three flags in one locked step, so events that arrive during the
    /// refresh set them again for the next round instead of being lost.
    /// </summary>
    private void PeriodicalUpdateTimerHandler()
    {
        bool fillInstruments;
        bool fillPortfolios;
        bool tryEqualize;

        lock (syncRoot)
        {
            // When nothing changed, it returns without queueing any GUI work.
            if (!newSecurities && !newPortfolios && !newPosition) return;

            fillInstruments = newSecurities;
            fillPortfolios = newPortfolios;
            tryEqualize = newPosition;

            newSecurities = false;
            newPortfolios = false;
            newPosition = false;
        }

        // The rebuild and equalize steps touch bound properties, so they run on the GUI thread.
        this.GuiAsync(Refresh);

        // List rebuilds do not depend on the position flag. Only when TryEqualize changed trades
        // does the recorder reload its stored statistics and the view reload after it; the label
        // is refreshed whenever the position flag was set.
        async void Refresh()
        {
            if (fillInstruments)
                InstrumentsSource = CreateInstrumentsSource();

            if (fillPortfolios)
                PortfoliosSource = CreatePortfoliosSource();

            if (!tryEqualize) return;

            if (TryEqualize())
            {
                await TradingStatisticsManager.LoadStatisticsAsync();
                await LoadStatisticsAsync();
            }

            RefreshEqualizeLabel();
        }
    }

    /// <summary>
    /// A null field in the settings keeps the current value. Selections are copied into new lists
    /// so the settings object is not shared with the view.
    /// </summary>
    private void Init(StatisticsSettings param)
    {
        DateFrom = param.DateFrom ?? DateFrom;
        DateTo = param.DateTo ?? DateTo;

        AllowSelectPortfolios = param.AllowSelectPortfolios ?? AllowSelectPortfolios;
        AllowSelectInstruments = param.AllowSelectInstruments ?? AllowSelectInstruments;

        if (param.SelectedPortfolios != null)
            SelectedPortfolios = param.SelectedPortfolios.Cast<object>().ToList();
        if (param.SelectedInstruments != null)
            SelectedInstruments = param.SelectedInstruments.Cast<object>().ToList();

        // Assigned after dates and filters so that the reload triggered by a mode change already
        // sees the restored values.
        IsRealTime = (bool?)param.IsRealTime ?? IsRealTime;

        // Each tab implementing the settings interface then applies its own part of the settings.
        foreach (var sink in TabsSource?.OfType<IStatisticsSettingsSink>() ?? Array.Empty<IStatisticsSettingsSink>())
            sink.ApplyStatisticsSettings(param);
    }

    /// <summary>
    /// Selections are saved as arrays, or as null when their selection is switched off; tabs then
    /// add their own parts to the same object.
    /// </summary>
    private StatisticsSettings GetSettings()
    {
        var settings = new StatisticsSettings
        {
            IsRealTime = IsRealTime,
            DateFrom = DateFrom,
            DateTo = DateTo,
            AllowSelectPortfolios = AllowSelectPortfolios,
            SelectedPortfolios = GetSelectedPortfolios()?.ToArray(),
            AllowSelectInstruments = AllowSelectInstruments,
            SelectedInstruments = GetSelectedInstruments()?.ToArray()
        };

        foreach (var sink in TabsSource?.OfType<IStatisticsSettingsSink>() ?? Array.Empty<IStatisticsSettingsSink>())
            sink.SaveStatisticsSettings(settings);

        return settings;
    }

    /// <summary>
    /// The trade and order ids are prefixes joined to the current time in a shared format. The
    /// dialog edits the trade in place, and cancelling records nothing.
    /// </summary>
    [MethodOptions]
    private void OnNewMyTradeCommand()
    {
        var dialogServiceEx = this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805349171));
        var now = DateTime.Now;

        var myTrade = new MyTrade
        {
            Time = now,
            Id = $"{EmbeddedStringLoader.Lookup(1805356925)}{now.ToString(EmbeddedStringLoader.Lookup(1805256036))}",
            OrderId = $"{EmbeddedStringLoader.Lookup(1805356837)}{now.ToString(EmbeddedStringLoader.Lookup(1805256036))}"
        };

        if (!DialogExtensions2.ShowTradeDialog(dialogServiceEx, myTrade, Strings.NewExecution, this))
            return;

        OnNewMyTrade(myTrade);
    }

    /// <summary>
    /// Records the trades picked in the selection dialog, then flags a position change so the timer
    /// tries equalizing.
    /// </summary>
    [MethodOptions]
    private void OnMyTradeFromPositionCommand()
    {
        var dialogServiceEx = this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805349171));
        var dialogResult = DialogExtensions2.SelectTrades(dialogServiceEx, panel =>
        {
            panel.DisplayTitle = Strings.NewExecution;
            panel.ShowAdditionalButtons = false;
            panel.ShowButtons();
        }, this);

        if (!dialogResult.IsOk)
            return;

        foreach (var trade in dialogResult.Result)
            OnNewMyTrade(trade);

        OnNewPosition();
    }

    private bool CanEqualize()
    {
        return ShowEqualizeLabel;
    }

    /// <summary>
    /// Like adding from positions, but with the dialog buttons hidden and a message that reports
    /// how many trades were added before the position check is flagged.
    /// </summary>
    [MethodOptions(Category = nameof(CanEqualize))]
    private void OnEqualizeCommand()
    {
        var dialogServiceEx = this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805349171));
        var dialogResult = DialogExtensions2.SelectTrades(dialogServiceEx, panel =>
        {
            panel.DisplayTitle = Strings.NewExecution;
            panel.ShowAdditionalButtons = false;
            panel.HideButtons();
        }, this);

        if (!dialogResult.IsOk)
            return;

        var trades = dialogResult.Result.ToArray();
        foreach (var trade in trades)
            OnNewMyTrade(trade);

        DialogExtensions3.ShowConfiguredMessageBox(this, Strings.AddedTradesCountMessage.Put(trades.Length),
            Strings.Statistics, MessageBoxButton.OK, MessageBoxImage.Information,
            EmbeddedStringLoader.Lookup(1805337803));

        OnNewPosition();
    }

    /// <summary>
    /// The exporter supplies the dialog filter and receives the chosen file's extension. I/O errors
    /// are shown to the user; any other error is logged.
    /// </summary>
    [MethodOptions(Category = "CanExportStatistics")]
    private void OnExportStatisticsCommand()
    {
        var saveDialog = this.GetService<ISaveFileDialogService>();
        saveDialog.DefaultFileName = BuildDefaultFileName();
        saveDialog.Filter = statisticsExporter.GetExportFileName();

        if (!saveDialog.ShowDialog())
            return;

        try
        {
            var fileName = saveDialog.GetFullFileName();

            // FileMode.Create overwrites an existing file of the same name.
            using (var stream = saveDialog.File.Open(FileMode.Create, FileAccess.Write))
            {
                statisticsExporter.ExportStatistics(Statistics, stream, Path.GetExtension(fileName));
            }
        }
        catch (IOException ex)
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, ex.Message, productInfo.GetProductName(),
                MessageBoxButton.OK, MessageBoxImage.Error, EmbeddedStringLoader.Lookup(1805337803));
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805256060), ex, true);
        }
    }

    /// <summary>
    /// Asks first and does nothing unless the answer is Yes. IsBusy disables the load commands
    /// during the work and is reset in finally, even when clearing or reloading throws.
    /// </summary>
    [MethodOptions(AllowAnonymous = false)]
    private async Task OnClearStatisticsCommand()
    {
        // A stronger warning is chosen when any session position has positive volume.
        var hasPositions = dataFeedSession.Positions.Any(t => t.Volume > decimal.Zero);
        var message = hasPositions ? Strings.ClearStatisticsWithOpenPositionsQuestion : Strings.ClearStatisticsQuestion;

        if (DialogExtensions3.ShowConfiguredMessageBox(this, message, productInfo.ProgramName,
                MessageBoxButton.YesNo, MessageBoxImage.Question,
                EmbeddedStringLoader.Lookup(1805337803)) != MessageBoxResult.Yes)
            return;

        // After clearing, statistics are reloaded and a position check is flagged so equalizing
        // can run again.
        try
        {
            IsBusy = true;
            await TradingStatisticsManager.ClearAllStoredAsync();
            await LoadStatisticsAsync();
            OnNewPosition();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Same flow as clearing statistics, but it calls the recorder's ClearStatisticsAsync instead
    /// of ClearAllStoredAsync.
    /// </summary>
    [MethodOptions(AllowAnonymous = false)]
    private async Task OnClearDatabaseCommand()
    {
        if (DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ClearDatabaseMessage, productInfo.ProgramName,
                MessageBoxButton.YesNo, MessageBoxImage.Question,
                EmbeddedStringLoader.Lookup(1805337803)) != MessageBoxResult.Yes)
            return;

        try
        {
            IsBusy = true;
            await TradingStatisticsManager.ClearStatisticsAsync();
            await LoadStatisticsAsync();
            OnNewPosition();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool CanLoadStatistics()
    {
        return !IsBusy;
    }

    [MethodOptions(AllowAnonymous = false, Category = nameof(CanLoadStatistics))]
    private Task OnLoadStatisticsCommand()
    {
        return LoadStatisticsAsync();
    }

    /// <summary>
    /// History loading makes sense only outside real-time mode, and never while busy.
    /// </summary>
    private bool CanLoadHistoryStatistics()
    {
        if (IsBusy) return false;

        return !IsRealTime;
    }

    [MethodOptions(AllowAnonymous = false, Category = "CanLoadHistoryLoadStatistics")]
    private Task OnLoadHistoryStatisticsCommand()
    {
        return LoadStatisticsAsync();
    }

    private bool CanImportOldStatistics()
    {
        return AllowImportOldStatistics;
    }

    /// <summary>
    /// The confirmation is inside the try block, so declining still runs finally; IsBusy is already
    /// false then, so the setter does nothing.
    /// </summary>
    [MethodOptions(Category = nameof(CanImportOldStatistics), AllowAnonymous = false)]
    private async Task OnImportOldStatisticsCommand()
    {
        try
        {
            if (DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ImportOldStatisticsQuestion, Strings.Statistics,
                    MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes)
                return;

            IsBusy = true;

            // Migration runs on the thread pool to keep the GUI responsive; when it reports
            // success, import is no longer offered.
            var imported = await Task.Run(() => DatabaseMigrationExtensions.MigrateDatabase(dataStorage, pathProvider));
            // A false result leaves import available so the user can try again.
            AllowImportOldStatistics = !imported;

            await LoadStatisticsAsync();
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805257498), ex, true);
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ImportOldStatisticsError, Strings.ImportOldStatistics,
                MessageBoxButton.OK, MessageBoxImage.Error, null);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Runs on the GUI thread from the portfolio subscription; it reloads statistics first and then
    /// flags a position check for the timer.
    /// </summary>
    private async void ReloadAfterPortfolio()
    {
        await LoadStatisticsAsync();
        OnNewPosition();
    }
}
