/*
 * Keeps a grid of per-price-level rows (ItemsSource) for one selected instrument, built from a
 * candle's AllPrices for a chosen period or from a receiver's custom-range reply. Setting Contract
 * resolves an InstrumentFeed, and Subscribe wires three things to it: candle listeners, the tick
 * event, and a Receiver whose OnAllPrice delivers custom-period candles. A period candle is scaled
 * into _currentCandle and turned into sorted rows on a pool thread by FillItemsSource, then
 * published on the GUI thread. Live ticks update _currentCandle and queue changed rows in
 * _itemsDict under _lockObj. OnEventRaised drains that queue and swaps each row in place in the
 * sorted grid. _currentCandle and _itemsDict are shared between threads under _lockObj, while
 * _displayedItems has to mirror ItemsSource row for row.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.Types;
using SyveFen;
using ChartPanels;
using Utils.Common;
using Utils.Common.Collections;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid;
using BRARIVIA.Core.Candles;
using Candle = OBVENO.Types.Candle;
using PriceInfo = OBVENO.Types.PriceInfo;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.AllPrices;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.SystemStatistics.Amplitude;

/// <summary>
/// Panel behaviour such as close handling, replay state and whether the instrument may be changed
/// is delegated to _allPricePanelAdapter.
/// </summary>
[Guid("000AEC05-4DFA-4679-A895-691CB8C536FD")]
internal sealed class AllPricesViewModel : LoggerSourceViewModelBase, IClosableViewModel, IParameterizedViewModel<AllPricesSettings>, IWithDisplayTitle, IWithPanelTitle, IGridHost, IEventListener, IContractHolder, GridControlStoreHost, IGroupChangedListener, IChangeNotifier, IBooleanSetter, ISecuritySubscriber, IStartable
{
    #region Fields
    private readonly IInstrumentsProvider _allInstruments;
    private readonly HistoryMarketDataSource _instrumentDataLoader;
    private readonly IdGenerator _idGenerator;
    /// <summary>
    /// FillItemsSource, AddSorted and BinarySearch all use this one comparer, so ItemsSource stays
    /// in its order and BinarySearch in OnEventRaised can find rows.
    /// </summary>
    private readonly IComparer<PriceLevelViewModel> _dataPriceInfoReverseComparer;
    private readonly ReplayPanelViewModel _allPricePanelAdapter;
    /// <summary>
    /// Guards _itemsDict and _currentCandle, which the tick handler, FillItemsSource and
    /// OnEventRaised touch from different threads.
    /// </summary>
    private readonly SyncRoot _lockObj = new SyncRoot();
    /// <summary>
    /// Pending row updates keyed by price, filled by InstrumentOnNewTick and emptied by
    /// OnEventRaised; a later tick at the same price replaces the earlier queued row.
    /// </summary>
    private readonly Dictionary<int, PriceLevelViewModel> _itemsDict = new Dictionary<int, PriceLevelViewModel>();
    /// <summary>
    /// The rows now shown in ItemsSource, keyed by price, so OnEventRaised can find and remove the
    /// old row before inserting its replacement.
    /// </summary>
    private readonly Dictionary<int, PriceLevelViewModel> _displayedItems = new Dictionary<int, PriceLevelViewModel>();
    private AllPriceIntervals _selectedDatePeriod = AllPriceIntervals.CurrentDay;
    private int _priceScale = 1;
    private InstrumentFeed? _selectedInstrument;
    /// <summary>
    /// Receiver made per subscription; its ID tags custom-period requests in LoadCustomPeriodData.
    /// </summary>
    private Receiver? _informer1;
    /// <summary>
    /// Starts as Candle(0), then holds the last unscaled candle from the receiver; ReceivedAllPrice
    /// returns it for the Realtime period.
    /// </summary>
    private Candle? _emptyCandle;
    /// <summary>
    /// Scaled candle that rows are built from and that live ticks are added to.
    /// </summary>
    private Candle? _currentCandle;
    private bool _isRealTime;
    private DateTime? _startDate;
    private DateTime? _endDate;
    /// <summary>
    /// These four fields point at the row that now carries each highlight flag, so
    /// UpdateDataPriceInfo can clear the flag on the previous row.
    /// </summary>
    private PriceLevelViewModel? _maxTradesItem;
    private PriceLevelViewModel? _minDeltaItem;
    private PriceLevelViewModel? _maxDeltaItem;
    private PriceLevelViewModel? _maxVolumeItem;
    private DXObservableCollection<PriceLevelViewModel>? _itemsSource;
    private string? _gridControlSettings;
    private Contract? _contract;
    private string? _displayTitle;
    private bool _isVisibleSettings;
    private bool _isBusy;
    private object? _panelTitle;
    private GridControl? _gridControl;
    #endregion

    #region Ctor
    /// <summary>
    /// The commands must be created before _allPricePanelAdapter, because the adapter receives
    /// ChangeInstrumentCommand in its command array.
    /// </summary>
    public AllPricesViewModel(IInstrumentsProvider allInstruments, HistoryMarketDataSource instrumentDataLoader, IConnectorNameProvider connectorNameProvider, MarketDepthGate marketDepthGate, IAmplitudeService amplitudeService, IdGenerator idGenerator, IConnectorRegistry connectorRegistry, IMessenger messenger, PanelViewModel panelViewModel)
    {
        if (allInstruments == null)
            throw new ArgumentNullException(nameof(allInstruments));
        if (instrumentDataLoader == null)
            throw new ArgumentNullException(nameof(instrumentDataLoader));
        if (amplitudeService == null)
            throw new ArgumentNullException(nameof(amplitudeService));
        if (idGenerator == null)
            throw new ArgumentNullException(nameof(idGenerator));
        if (connectorRegistry == null)
            throw new ArgumentNullException(nameof(connectorRegistry));
        if (messenger == null)
            throw new ArgumentNullException(nameof(messenger));
        PanelViewModel = panelViewModel;
        DataVisibleBehavior = new InstrumentDataViewModel(this, connectorRegistry);
        ConnectorLogo = new ConnectorLogoViewModel(connectorNameProvider, marketDepthGate);
        // Detached again in OnClose before DataVisibleBehavior is disposed.
        DataVisibleBehavior.VisibilityChanged += Informer_QueryDataVisible;
        _emptyCandle = new Candle(0);
        _dataPriceInfoReverseComparer = new VolumeDescendingComparer();
        _allInstruments = allInstruments;
        _instrumentDataLoader = instrumentDataLoader;
        _idGenerator = idGenerator;
        ItemsSource = new DXObservableCollection<PriceLevelViewModel>();
        // Команады
        ApplyCustomPeriodCommand = new DelegateCommand(ApplyCustomPeriodCommand_Execute, ApplyCustomPeriodCommand_CanExecute);
        ChangeInstrumentCommand = new DelegateCommand(ChangeInstrumentCommand_Execute, ChangeInstrumentCommand_CanExecute);
        // Базовое поведение панелей
        _allPricePanelAdapter = new ReplayPanelViewModel(Strings.AllPricePanelTitle, this, panelViewModel, amplitudeService, messenger, new IDelegateCommand[] { ChangeInstrumentCommand });
    }
    #endregion

    /// <summary>
    /// Recomputes command and settings enablement whenever data visibility flips.
    /// </summary>
    private void Informer_QueryDataVisible(object? sender, FlagPairEventArgs e)
    {
        // Включает/Выключает кнопки в зависимости от DataVisible.
        SetEnabled(_allPricePanelAdapter.AllowChangeInstrument);
    }

    #region Properties
    #region Связанные с View
    public Contract? Contract
    {
        get => _contract;
        // The callback runs only when the contract actually changes, and it resolves the matching
        // instrument feed.
        set => SetProperty(ref _contract, value, nameof(Contract), () => TryInitContract(value));
    }

    private void TryInitContract(Contract? contract)
    {
        // A null contract clears the selection, which unsubscribes the previous instrument.
        SelectedInstrument = contract != null ? _instrumentDataLoader.FindInstrument(contract) : null;
    }

    public InstrumentFeed? SelectedInstrument
    {
        get => _selectedInstrument;
        set
        {
            // Compared by reference, so assigning the same feed instance again neither
            // unsubscribes nor notifies.
            if (ReferenceEquals(_selectedInstrument, value))
                return;

            var oldInstrument = _selectedInstrument;
            _selectedInstrument = value;
            RaisePropertyChanged(nameof(SelectedInstrument));

            // Runs after the change notification; it detaches the old instrument but does not
            // subscribe the new one, which is left to Subscribe.
            InstrumentSelectedInstrumentChangingHandler(oldInstrument, value);
        }
    }
    #endregion

    #region PanelSettings Properties
    public string? DisplayTitle
    {
        get => _displayTitle;
        // The title also becomes the logger name, so log output follows the panel title.
        set => SetProperty(ref _displayTitle, value, nameof(DisplayTitle), () => LoggerName = _displayTitle);
    }

    public AllPriceIntervals SelectedDatePeriod
    {
        get => _selectedDatePeriod;
        // A changed period clears the grid and reloads through DatePeriodPropertyChanged.
        set => SetProperty(ref _selectedDatePeriod, value, nameof(SelectedDatePeriod), DatePeriodPropertyChanged);
    }

    public int PriceScale
    {
        get => _priceScale;
        // A changed scale rebuilds _currentCandle and the rows from the period candle through
        // CalculationParametersChanged.
        set => SetProperty(ref _priceScale, value, nameof(PriceScale), CalculationParametersChanged);
    }

    public bool IsRealTime
    {
        get => _isRealTime;
        set => SetProperty(ref _isRealTime, value, nameof(IsRealTime));
    }

    public DateTime? StartDate
    {
        get => _startDate;
        set => SetProperty(ref _startDate, value, nameof(StartDate));
    }

    public DateTime? EndDate
    {
        get => _endDate;
        set => SetProperty(ref _endDate, value, nameof(EndDate));
    }

    public bool IsVisibleSettings
    {
        get => _isVisibleSettings;
        set => SetProperty(ref _isVisibleSettings, value, nameof(IsVisibleSettings));
    }
    #endregion

    public DXObservableCollection<PriceLevelViewModel>? ItemsSource
    {
        get => _itemsSource;
        set => SetProperty(ref _itemsSource, value, nameof(ItemsSource));
    }

    public bool IsBusy
    {
        get => _isBusy;
        set => SetProperty(ref _isBusy, value, nameof(IsBusy));
    }

    public object? PanelTitle
    {
        get => _panelTitle;
        set => SetProperty(ref _panelTitle, value, nameof(PanelTitle));
    }

    public string? GridControlSettings
    {
        get => _gridControlSettings;
        set => SetProperty(ref _gridControlSettings, value, nameof(GridControlSettings));
    }

    public TimeSpan Interval { get; set; }

    public PanelViewModel PanelViewModel { get; }

    public InstrumentDataViewModel DataVisibleBehavior { get; }

    public ConnectorLogoViewModel ConnectorLogo { get; }
    #endregion

    #region IParameterizedViewModel<AllPricesSettings> members
    /// <summary>
    /// Period and scale are written to their backing fields with manual notifications, so their
    /// SetProperty callbacks do not run and restoring settings does not start a reload.
    /// </summary>
    public void ParameterOnChanged(ParameterSource parameterSource, AllPricesSettings settings)
    {
        _priceScale = settings.PriceScale;
        RaisePropertyChanged(nameof(PriceScale));
        _selectedDatePeriod = settings.SelectedDatePeriod;
        RaisePropertyChanged(nameof(SelectedDatePeriod));
        StartDate = settings.StartDate;
        EndDate = settings.EndDate;

        // The contract is replaced only when the settings carry an identifier; if no contract
        // matches that identifier, TryGetContractById's result is still assigned.
        if (InstrumentExtensions2.GetContractIdentifier((IContractSettings)settings) is { } contractId)
            Contract = _allInstruments.TryGetContractById(contractId);

        GridControlStoreSettingsExtensions.RestoreGridControl(this, settings.GridLayout);
        // IsCollapsed maps to IsVisibleSettings here, and GetLayoutData maps it back the same way,
        // so both must change together.
        IsVisibleSettings = settings.IsCollapsed;
        TraceExtensions.TraceParameterAction(this, parameterSource);
    }

    /// <summary>
    /// SaveGridControl supplies the grid layout string to GetLayoutData, and the contract
    /// identifier is stamped afterwards; with no contract it is null.
    /// </summary>
    public AllPricesSettings GetParameter(ParameterTargets target) =>
        this.SaveGridControl(GetLayoutData).SetContractIdentifier(Contract?.Identifier);
    #endregion

    #region IWithClosable members
    /// <summary>
    /// Returns a default response without checking any state.
    /// </summary>
    public ClosingResponse RequestClose(CloseReason reason)
    {
        return new ClosingResponse();
    }

    /// <summary>
    /// Order matters: the visibility handler is detached before disposal, the adapter handles the
    /// close before the instrument is unsubscribed, and the adapter is disposed last.
    /// </summary>
    public void OnClose(CloseReason reason)
    {
        DataVisibleBehavior.VisibilityChanged -= Informer_QueryDataVisible;
        DataVisibleBehavior.Dispose();

        ConnectorLogo.Dispose();
        _allPricePanelAdapter.HandleClose(reason);
        var instrument = SelectedInstrument;
        Unsubscribe(instrument);
        _allPricePanelAdapter.Dispose();
    }
    #endregion

    /// <summary>
    /// Applies queued tick updates to the grid: the pending dictionary is snapshotted and cleared
    /// under the lock, then each row is replaced in the sorted list outside the lock.
    /// </summary>
    public void OnEventRaised(object sender, EventArgs e)
    {
        IEnumerable<KeyValuePair<int, PriceLevelViewModel>> updates;
        DataVisibleBehavior.RefreshThrottled();
        bool lockTaken = false;
        try
        {
            // TryEnter does not block, so if the tick handler holds the lock this round is skipped
            // and the queued rows wait for the next event.
            Monitor.TryEnter(_lockObj, ref lockTaken);
            if (!lockTaken)
                return;
            if (_itemsDict.Count == 0)
                return;
            updates = _itemsDict.CopyAndClear();
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(_lockObj);
        }

        using (ResourceHelpers.CreateGridUpdateScope(this, true))
        {
            var dataPriceInfos = ItemsSource;
            foreach (KeyValuePair<int, PriceLevelViewModel> key in updates)
            {
                // A level already on screen must have its old row removed first, or the grid would
                // show two rows for one price.
                if (_displayedItems.TryGetValue(key.Key, out PriceLevelViewModel? data))
                {
                    // BinarySearch finds a row with the same sort key, which may not be this exact
                    // row when several rows tie on that key; TryGetEqualIndex then searches
                    // outward for the Equals match.
                    int listIndex = dataPriceInfos?.BinarySearch(data, _dataPriceInfoReverseComparer) ?? -1;
                    if (listIndex > -1)
                    {
                        int removeIndex = TryGetEqualIndex(listIndex, data);
                        if (removeIndex > -1)
                        {
                            dataPriceInfos?.RemoveAt(removeIndex);
                        }
                    }
                }
                var dataPriceInfo1 = key.Value;
                // Highlight flags are set against _currentCandle before the row is inserted, so
                // the previous holder of a flag is cleared first.
                UpdateDataPriceInfo(dataPriceInfo1, _currentCandle);
                dataPriceInfos.AddSorted(dataPriceInfo1, _dataPriceInfoReverseComparer);
                _displayedItems[key.Key] = dataPriceInfo1;
            }
        }
    }

    #region Events handlers
    /// <summary>
    /// With no instrument selected it returns and leaves IsBusy true; otherwise FillItemsSource
    /// clears IsBusy once the rebuilt rows are published.
    /// </summary>
    private void CalculationParametersChanged()
    {
        IsBusy = true;
        var instrument = SelectedInstrument;
        if (instrument == null)
            return;
        FillHistoryDataIfInformerEmpty(instrument, SelectedDatePeriod, PriceScale);
        DelayedAction(instrument);
    }

    /// <summary>
    /// For a history period the grid is cleared and reloaded; for Realtime it is only cleared and
    /// marked idle.
    /// </summary>
    private void DatePeriodPropertyChanged()
    {
        IsBusy = true;
        ClearItemsSource();
        if (SelectedDatePeriod != AllPriceIntervals.Realtime)
        {
            LoadHistoryData();
            return;
        }
        IsBusy = false;
    }

    private void InstrumentSelectedInstrumentChangingHandler(InstrumentFeed? oldInstrument, InstrumentFeed? instrument)
    {
        Unsubscribe(oldInstrument);
        DataVisibleBehavior.SelectedInstrument = instrument;
    }

    /// <summary>
    /// Registered as a candle listener in SubscribeInstrumentAndInformerAllPrice; Realtime sends a
    /// custom-range request, and every other period loads history.
    /// </summary>
    private void LoadData()
    {
        if (_selectedDatePeriod != AllPriceIntervals.Realtime)
        {
            LoadHistoryData();
            return;
        }
        LoadCustomPeriodData(SelectedInstrument);
    }

    /// <summary>
    /// Candle-updated callback; it is ignored in Realtime, where data comes only from the receiver.
    /// </summary>
    private void ReloadHistoryData()
    {
        if (_selectedDatePeriod != AllPriceIntervals.Realtime)
        {
            LoadHistoryData();
        }
    }

    #region Real Time Data Loading
    /// <summary>
    /// Обработчик события получения all-price.
    /// Масштабирует полученную свечу и отсылает информацию ( all-price ) представлению.
    /// </summary>
    /// <param name="allPrice">Тики по уровням цены.</param>
    /// <param name="zero">Не используется.</param>
    private void ReceiverOnAllPrice(Candle allPrice, int zero)
    {
        // The unscaled candle is kept in _emptyCandle, so a later Realtime lookup through
        // ReceivedAllPrice can be rescaled with a different PriceScale.
        var scaledAllPrice = allPrice.ScaleIt(PriceScale, false, false);

        var receivedAllPrice = scaledAllPrice;

        _emptyCandle = allPrice;
        _currentCandle = receivedAllPrice;
        // Turns on live ticks only when the candle's last time is within 60 seconds of the
        // instrument clock; for example 12:00:30 against 12:01:10 is 40 s, so IsRealTime becomes
        // true. This line never sets it back to false, and it needs SelectedInstrument to be
        // non-null.
        if (Math.Abs((_currentCandle.LastTime - SelectedInstrument!.GetCurrentTime()).TotalSeconds) < 60)
        {
            IsRealTime = true;
        }
        // Builds the rows directly on the thread that raised OnAllPrice, not through
        // DelayedAction.
        FillItemsSource(SelectedInstrument);
    }

    /// <summary>
    /// Обработчик события получения ленты.
    /// Тут мы смотрим тики и их цены и ищем объем по уровню цены.
    /// </summary>
    /// <param name="ticks">Тики.</param>
    private void InstrumentOnNewTick(List<Tick> ticks)
    {
        // Ticks are dropped unless IsRealTime, which SetRealTimeState turns on for current periods
        // and All, and ReceiverOnAllPrice turns on for recent candles.
        if (!IsRealTime)
        {
            return;
        }

        bool isSuccess = false;
        var linkedListResult = new LinkedList<PriceLevelViewModel>();
        lock (_lockObj)
        {
            foreach (var item in ticks)
            {
                // Each tick is scaled with the same PriceScale as the candle, so its price matches
                // the AllPrices keys; CalculateTick needs _currentCandle to be non-null.
                var scaledTick = item.ScaleIt(PriceScale, false, false);
                _currentCandle!.CalculateTick(scaledTick);
                // A fresh row is built from the updated level; a price with no level in the candle
                // yields null and is skipped.
                var dataPriceInfo = TryGetDataPriceLevel(scaledTick.Price);
                if (dataPriceInfo is not null)
                {
                    isSuccess = true;
                    linkedListResult.AddLast(dataPriceInfo);
                }
            }
        }

        if (!isSuccess)
        {
            return;
        }

        // Rows are queued by price for OnEventRaised; when two ticks in one batch hit the same
        // price, only the last row is kept.
        lock (_lockObj)
        {
            foreach (var item in linkedListResult)
            {
                _itemsDict[item.Price] = item;
            }
        }
    }
    #endregion

    /// <summary>
    /// History rows are rebuilt only when TryReceiveData reports the period's data as available;
    /// otherwise the method returns without filling the grid.
    /// </summary>
    private void LoadHistoryData()
    {
        var instrument = SelectedInstrument;
        if (instrument == null)
            return;
        if (!TryReceiveData(instrument, SelectedDatePeriod))
        {
            ReceivedAllPrice(instrument, SelectedDatePeriod);
            return;
        }
        FillHistoryDataIfInformerEmpty(instrument, SelectedDatePeriod, PriceScale);
        // IsRealTime decides whether the ticks that follow are added to this period's candle.
        SetRealTimeState(SelectedDatePeriod);
        DelayedAction(instrument);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Enabled only when data is visible and value is true; value comes from the adapter's
    /// AllowChangeInstrument.
    /// </summary>
    public void SetEnabled(bool value)
    {
        bool enabled = DataVisibleBehavior.IsDataVisible & value;
        ResourceHelpers.RefreshCommands(this, new IDelegateCommand[] { ChangeInstrumentCommand, ApplyCustomPeriodCommand });
        PanelViewModel.CanSettings = enabled;
    }

    /// <summary>
    /// Handlers are wired before any loading, and a fresh collection is created. If the instrument
    /// is not initialized yet, the loader is asked to subscribe it and the grid stays empty and
    /// busy here.
    /// </summary>
    public void Subscribe(InstrumentFeed? instrument)
    {
        if (instrument == null)
            return;
        SubscribeInstrumentAndInformerAllPrice(instrument);
        DisplayTitle = string.Format(Strings.AllPriceTitle, instrument.Name);
        ItemsSource = new DXObservableCollection<PriceLevelViewModel>();
        IsBusy = true;
        ClearItemsSource();
        if (instrument.IsInitialized())
        {
            LoadData();
            return;
        }
        _instrumentDataLoader.SubscribeInstrument(instrument);
    }

    /// <summary>
    /// Removes the three instrument hooks and the receiver handler; _informer1 stays in the field
    /// until the next subscription replaces it.
    /// </summary>
    public void Unsubscribe(InstrumentFeed? instrument)
    {
        if (instrument == null)
            return;
        instrument.RemoveCandleListener(LoadData);
        instrument.OnNewTick -= InstrumentOnNewTick;
        instrument.RemoveCandleUpdated(ReloadHistoryData);
        if (_informer1 != null)
        {
            _informer1.OnAllPrice -= ReceiverOnAllPrice;
        }
    }

    /// <summary>
    /// Each call creates a new Receiver with a fresh id from _idGenerator and attaches
    /// ReceiverOnAllPrice to it.
    /// </summary>
    public void SubscribeInstrumentAndInformerAllPrice(InstrumentFeed? instrument)
    {
        if (instrument == null)
            return;
        instrument.AddCandleListener(LoadData);
        instrument.OnNewTick += InstrumentOnNewTick;
        instrument.AddCandleUpdated(ReloadHistoryData);
        _informer1 = new Receiver(instrument, _idGenerator.GetInt());
        _informer1.OnAllPrice += ReceiverOnAllPrice;
    }

    /// <summary>
    /// Runs the first load for the current period on the GUI thread.
    /// </summary>
    public void Start()
    {
        ViewModelThreadExtensions.GuiAsync(this, DatePeriodPropertyChanged);
    }

    /// <summary>
    /// With priceScale 1 no ScaleIt call is made, so _currentCandle is the very object returned by
    /// the instrument's period property and ticks are added to it.
    /// </summary>
    private void FillHistoryDataIfInformerEmpty(InstrumentFeed instrument, AllPriceIntervals selectedDatePeriod, int priceScale)
    {
        _currentCandle = ReceivedAllPrice(instrument, selectedDatePeriod);
        if (priceScale != 1)
        {
            _currentCandle = _currentCandle?.ScaleIt(priceScale, false, false);
        }
    }

    /// <summary>
    /// An empty or null candle results in an empty grid. Rows are built and sorted under the lock,
    /// then _displayedItems and ItemsSource are replaced together on the GUI thread and IsBusy is
    /// cleared.
    /// </summary>
    private void FillItemsSource(InstrumentFeed? instrument)
    {
        var recordsAboveMax = new List<PriceLevelViewModel>();
        lock (_lockObj)
        {
            foreach (PriceInfo item in _currentCandle?.AllPrices.Cache ?? Array.Empty<PriceInfo>())
            {
                int price = item.Price;
                var record = new PriceLevelViewModel(item, instrument, PriceScale, price);
                recordsAboveMax.Add(record);
                UpdateDataPriceInfo(record, _currentCandle);
            }
            recordsAboveMax.Sort(_dataPriceInfoReverseComparer);
        }
        ViewModelThreadExtensions.GuiAsync(this, () =>
        {
            _displayedItems.Clear();
            foreach (var info in recordsAboveMax)
            {
                _displayedItems[info.Price] = info;
            }
            ItemsSource = new DXObservableCollection<PriceLevelViewModel>(recordsAboveMax);
            IsBusy = false;
        });
    }

    /// <summary>
    /// Delta flags compare values, so among tied levels the last row processed keeps the flag. For
    /// example, if A and B both equal MaxDelta 50, A is flagged, then B is flagged and A is
    /// cleared. Volume and trades flags compare the candle's level object by reference.
    /// </summary>
    private void UpdateDataPriceInfo(PriceLevelViewModel item, Candle? candle)
    {
        if (candle == null)
            return;
        item.IsMaxDelta = candle.MaxDelta == item.Delta;
        item.IsMinDelta = candle.MinDelta == item.Delta;
        item.IsMaxVolume = ReferenceEquals(candle.MaxVolLevel, item.Model);
        item.IsMaxTrades = ReferenceEquals(candle.MaxTickLevel, item.Model);
        if (item.IsMaxDelta)
        {
            if (_maxDeltaItem != null)
                _maxDeltaItem.IsMaxDelta = false;
            _maxDeltaItem = item;
        }
        if (item.IsMinDelta)
        {
            if (_minDeltaItem != null)
                _minDeltaItem.IsMinDelta = false;
            _minDeltaItem = item;
        }
        if (item.IsMaxTrades)
        {
            if (_maxTradesItem != null)
                _maxTradesItem.IsMaxTrades = false;
            _maxTradesItem = item;
        }
        if (item.IsMaxVolume)
        {
            if (_maxVolumeItem != null)
                _maxVolumeItem.IsMaxVolume = false;
            _maxVolumeItem = item;
        }
    }

    /// <summary>
    /// Returns null when there is no candle or the indexer gives no level for the price.
    /// </summary>
    private PriceLevelViewModel? TryGetDataPriceLevel(int price)
    {
        PriceInfo? priceInfo = _currentCandle?.AllPrices[price];
        if (priceInfo == null)
            return null;
        return new PriceLevelViewModel(priceInfo, SelectedInstrument, PriceScale, price);
    }

    /// <summary>
    /// Runs the rebuild on the thread pool without awaiting it; the rows reach the grid later
    /// through GuiAsync.
    /// </summary>
    private void DelayedAction(InstrumentFeed instrument)
    {
        Task.Run(() => FillItemsSource(instrument));
    }

    /// <summary>
    /// The custom dates are shifted by the instrument's TimeZone hours before the request. With
    /// TimeZone 3, a start of 10:00 is sent as 07:00. Missing dates are sent as DateTime's default
    /// value without the shift.
    /// </summary>
    private void LoadCustomPeriodData(InstrumentFeed? instrument)
    {
        // Needs both the instrument and _informer1 to be set, that is, Subscribe must have run;
        // the reply arrives in ReceiverOnAllPrice.
        Task.Run(() => instrument!.RequestAllPrices(
            StartDate.HasValue ? StartDate.Value.AddHours(-instrument.TimeZone) : default(DateTime),
            EndDate.HasValue ? EndDate.Value.AddHours(-instrument.TimeZone) : default(DateTime),
            _informer1!.ID));
    }

    /// <summary>
    /// Clearing both collections inside one update scope keeps _displayedItems consistent with
    /// ItemsSource.
    /// </summary>
    private void ClearItemsSource()
    {
        using (ResourceHelpers.CreateGridUpdateScope(this, true))
        {
            ItemsSource?.Clear();
            _displayedItems.Clear();
        }
    }
    #endregion

    #region
    /// <summary>
    /// Maps a period to the instrument's candle; Realtime gives the last receiver candle (Candle(0)
    /// before any reply), and an unknown value throws.
    /// </summary>
    private Candle? ReceivedAllPrice(InstrumentFeed instrument, AllPriceIntervals selectedDateInterval)
    {
        switch (selectedDateInterval)
        {
            case AllPriceIntervals.CurrentDay:
                return instrument.CurrDay;
            case AllPriceIntervals.LastDay:
                return instrument.LastDay;
            case AllPriceIntervals.CurrentWeek:
                return instrument.CurrWeek;
            case AllPriceIntervals.LastWeek:
                return instrument.LastWeek;
            case AllPriceIntervals.CurrentMonth:
                return instrument.CurrMonth;
            case AllPriceIntervals.LastMonth:
                return instrument.LastMonth;
            case AllPriceIntervals.All:
                return instrument.Contract;
            case AllPriceIntervals.Realtime:
                return _emptyCandle;
            default:
                throw new ArgumentOutOfRangeException(nameof(selectedDateInterval), selectedDateInterval, null);
        }
    }

    /// <summary>
    /// Realtime always yields false, so LoadHistoryData never builds history rows for it.
    /// </summary>
    private bool TryReceiveData(InstrumentFeed instrument, AllPriceIntervals selectedDateInterval)
    {
        switch (selectedDateInterval)
        {
            case AllPriceIntervals.CurrentDay:
                return instrument.TrySubmitCurrDay();
            case AllPriceIntervals.LastDay:
                return instrument.TrySubmitLastDay();
            case AllPriceIntervals.CurrentWeek:
                return instrument.TrySubmitCurrWeek();
            case AllPriceIntervals.LastWeek:
                return instrument.TrySubmitLastWeek();
            case AllPriceIntervals.CurrentMonth:
                return instrument.TrySubmitCurrMonth();
            case AllPriceIntervals.LastMonth:
                return instrument.TrySubmitLastMonth();
            case AllPriceIntervals.All:
                return instrument.TrySubmitContract();
            case AllPriceIntervals.Realtime:
                return false;
            default:
                throw new ArgumentOutOfRangeException(nameof(selectedDateInterval), selectedDateInterval, null);
        }
    }

    /// <summary>
    /// Current periods and All keep taking live ticks; finished periods and Realtime do not, though
    /// ReceiverOnAllPrice may turn ticks on later for Realtime.
    /// </summary>
    private void SetRealTimeState(AllPriceIntervals selectedDatePeriod)
    {
        switch (selectedDatePeriod)
        {
            case AllPriceIntervals.All:
            case AllPriceIntervals.CurrentMonth:
            case AllPriceIntervals.CurrentWeek:
            case AllPriceIntervals.CurrentDay:
                IsRealTime = true;
                return;
            case AllPriceIntervals.LastDay:
            case AllPriceIntervals.LastWeek:
            case AllPriceIntervals.LastMonth:
            case AllPriceIntervals.Realtime:
                IsRealTime = false;
                return;
            default:
                throw new ArgumentOutOfRangeException("selectedDateInterval", selectedDatePeriod, null);
        }
    }

    /// <summary>
    /// True only when the index is inside the list and the row there Equals copy, so out-of-range
    /// probes are harmless.
    /// </summary>
    private bool TryGetSameDataPostPriceLevel(IList<PriceLevelViewModel>? data, int dataCount, int proposedIndex, PriceLevelViewModel copy)
    {
        if (proposedIndex >= 0)
        {
            if (proposedIndex < dataCount)
            {
                return data![proposedIndex].Equals(copy);
            }
        }
        return false;
    }

    /// <summary>
    /// Searches outward from safeIndex in both directions and returns the first index holding a row
    /// equal to copy, or -1. For safeIndex 5 it checks 5, then 4 and 6, then 3 and 7, and so on.
    /// The loop stops only when both sides have left the list, so every index is checked.
    /// </summary>
    private int TryGetEqualIndex(int safeIndex, PriceLevelViewModel copy)
    {
        DXObservableCollection<PriceLevelViewModel>? data = ItemsSource;
        int count = data!.Count;
        if (TryGetSameDataPostPriceLevel(data, count, safeIndex, copy))
        {
            return safeIndex;
        }
        int indexUp = safeIndex;
        int indexDown = safeIndex;
        int step = 0;
        // The loop keeps running while either side is still in range; the side that has left the
        // list simply fails its check.
        while (indexUp >= 0 || indexDown < count)
        {
            if (TryGetSameDataPostPriceLevel(data, count, indexUp, copy))
            {
                return indexUp;
            }
            if (TryGetSameDataPostPriceLevel(data, count, indexDown, copy))
            {
                return indexDown;
            }
            step++;
            indexUp = safeIndex - step;
            indexDown = safeIndex + step;
        }
        return -1;
    }
    #endregion

    #region Commands
    #region CustomPeriodCommand
    public IDelegateCommand ApplyCustomPeriodCommand { get; }

    /// <summary>
    /// Disabled while busy, in Realtime, when either date is missing, or when no instrument is
    /// selected.
    /// </summary>
    private bool ApplyCustomPeriodCommand_CanExecute()
    {
        if (IsBusy || SelectedDatePeriod == AllPriceIntervals.Realtime)
            return false;

        if (StartDate == null || EndDate == null)
            return false;

        return SelectedInstrument != null;
    }

    /// <summary>
    /// "Пользовательский период"
    /// </summary>
    private void ApplyCustomPeriodCommand_Execute()
    {
        // The grid is cleared right away, and the receiver's reply refills it through
        // ReceiverOnAllPrice.
        IsBusy = true;
        ClearItemsSource();
        LoadCustomPeriodData(SelectedInstrument);
    }
    #endregion

    public IDelegateCommand ChangeInstrumentCommand { get; }

    private bool ChangeInstrumentCommand_CanExecute()
    {
        return _allPricePanelAdapter.AllowChangeInstrument;
    }

    private void ChangeInstrumentCommand_Execute()
    {
        // The trace is written only when SelectContract reports that a contract was chosen.
        if (ResourceHelpers.SelectContract(this))
        {
            TraceExtensions.TraceAction(this, nameof(ChangeInstrumentCommand));
        }
    }
    #endregion

    GridControl? IGridHost.GridControl
    {
        get => _gridControl;
        set => _gridControl = value;
    }

    void IGroupChangedListener.GroupOnChanged(int? inputGroupIndex, int? outputGroupIndex)
    {
        // The output group index decides which group receives this panel's contract.
        PanelContractExtensions.ApplyContractToGroup(this, outputGroupIndex);
    }

    public IReplayPlayer ReplayStateListener => _allPricePanelAdapter;

    /// <summary>
    /// Builds the stored settings from the current properties plus the grid layout string; it is
    /// the inverse of ParameterOnChanged.
    /// </summary>
    private AllPricesSettings GetLayoutData(string gridLayout)
    {
        return new AllPricesSettings
        {
            SelectedDatePeriod = SelectedDatePeriod,
            PriceScale = PriceScale,
            IsCollapsed = IsVisibleSettings,
            EndDate = EndDate,
            StartDate = StartDate,
            GridLayout = gridLayout
        };
    }
}
