/*
 * Backs a docked panel that shows big trades as a tape of rows, one row per bid/ask price pair,
 * with the newest row at index 0. Instrument events push trades into a locked pending list.
 * OnEventRaised drains that list and folds the trades into rows, keeping per-row and running
 * deltas. History requests return through a Receiver and rebuild the rows from scratch. Setting
 * the contract resolves the instrument, refreshes the title and detaches the previous instrument,
 * while settings are loaded and saved through the parameter interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using SyveFen;
using OBVENO.Types;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common;
using Utils.Common.Collections;

[Guid("45B55B3B-F201-479E-AEDA-EF75F0C32607")]
internal sealed class BidAskTapeViewModel : LoggerSourceViewModelBase,
    IParameterizedViewModel<BidAskTapeSettings>, IClosableViewModel, IWithDisplayTitle, IGridHost, IEventListener, IWithPanelTitle,
    IContractHolder, IChildChartOptions, GridControlStoreHost, IGroupChangedListener, IChangeNotifier, IBooleanSetter, ISecuritySubscriber, IStartable
{
    private readonly IInstrumentsProvider _instrumentsProvider;
    private readonly HistoryMarketDataSource _historyDataSource;

    /// <summary>
    /// Trades received while the bid/ask pair still matches the top row; RecalculateVolumes re-sums
    /// all of them into that row's volumes.
    /// </summary>
    private readonly List<BigTrade> _currentLevelTrades = new List<BigTrade>();
    /// <summary>
    /// Guards _pendingTrades between the event callbacks that add trades and TakePendingTrades,
    /// which drains them.
    /// </summary>
    private readonly SyncRoot _syncRoot = new SyncRoot();

    /// <summary>
    /// Null until Subscribe creates it; while null, the null-conditional calls in AddTrades and
    /// OnUpdateBigTrade store nothing, and TakePendingTrades yields an empty sequence.
    /// </summary>
    private LinkedList<BigTrade> _pendingTrades;

    private readonly IdGenerator _idGenerator;

    private readonly ReplayPanelViewModel _replayViewModel;

    private InstrumentFeed _selectedInstrument;

    private Receiver _receiver;

    private ObservableCollection<MarketDepthViewModel> _itemsSource;

    /// <summary>
    /// Clones of the PrevAsk/PrevBid ticks of the trade that opened the top row. Cloning matters
    /// because RecalculateVolumes overwrites Volume, and a clone keeps the trade's own tick
    /// untouched.
    /// </summary>
    private Tick _askTick = new Tick();

    private Tick _bidTick = new Tick();

    /// <summary>
    /// Sum of the final deltas of every row below the top one; the top row shows this plus
    /// _currentDelta.
    /// </summary>
    private decimal _accumulatedDelta;
    private decimal _currentDelta;
    private decimal _betweenVolume;
    /// <summary>
    /// Set by LoadHistory; when false, OnEventRaised leaves pending trades alone, so a loaded
    /// history range is not extended by live trades.
    /// </summary>
    private bool _acceptRealtime = true;
    private bool _isBusy;
    private bool _isFreeze;
    private bool _allowChangeInstrument;
    private string _gridControlSettings;
    private bool _canFreeze;
    private BRARIVIA.Core.Models.Contract _contract;
    private string _parentChartId;

    private readonly BidAskTapeViewModel2 _commonSettings;

    private readonly PanelViewModel _panelViewModel;

    private readonly InstrumentDataViewModel _dataVisibleBehavior;

    private readonly ConnectorLogoViewModel _connectorLogo;

    private GridControl _gridControl;

    private readonly IDelegateCommand _changeInstrumentCommand;

    public BidAskTapeViewModel(IInstrumentsProvider instrumentsProvider, HistoryMarketDataSource historyDataSource,
        BRARIVIA.SystemStatistics.Amplitude.IAmplitudeService amplitudeService, IdGenerator idGenerator,
        IConnectorNameProvider connectorNameProvider, MarketDepthGate marketDepthGate,
        IConnectorRegistry connectorRegistry, IMessenger messenger, PanelViewModel panelViewModel)
    {
        if (instrumentsProvider == null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805380180));
        }

        if (historyDataSource == null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805380131));
        }

        if (amplitudeService == null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805380142));
        }

        if (idGenerator == null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805380149));
        }

        if (connectorRegistry == null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805380096));
        }

        if (messenger == null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805380111));
        }

        _instrumentsProvider = instrumentsProvider;
        _historyDataSource = historyDataSource;
        _idGenerator = idGenerator;
        _connectorLogo = new ConnectorLogoViewModel(connectorNameProvider, marketDepthGate);
        _commonSettings = new BidAskTapeViewModel2();
        // Keeps the colour rules in FormatConditionsSource in step with the buy, sell and between
        // colour settings.
        CommonSettings.PropertyChanged += new PropertyChangedEventHandler(OnCommonSettingsPropertyChanged);
        _panelViewModel = panelViewModel;
        _dataVisibleBehavior = new InstrumentDataViewModel(this, connectorRegistry);
        DataVisibleBehavior.VisibilityChanged += OnVisibilityChanged;
        // CanChangeInstrument is re-evaluated when SetEnabled refreshes the commands.
        _changeInstrumentCommand = new DelegateCommand(ChangeInstrument, CanChangeInstrument);
        ItemsSource = new ObservableCollection<MarketDepthViewModel>();
        FormatConditionsSource = new ObservableCollection<ConditionalFormatRule>();
        _replayViewModel = new ReplayPanelViewModel(BRARIVIA.Localization.Strings.BidAskTape, this, panelViewModel, amplitudeService, messenger, new[] { ChangeInstrumentCommand });
    }

    #region Wrappers

    public BRARIVIA.Core.Models.Contract Contract
    {
        get => _contract;
        // The callback updates the title and resolves the matching instrument, which in turn swaps
        // subscriptions through SelectedInstrument.
        set => SetValue(ref _contract, value, () => { OnContractChanged(value); }, EmbeddedStringLoader.Lookup(1805328655));
    }

    public InstrumentFeed SelectedInstrument
    {
        get => _selectedInstrument;
        set
        {
            if (_selectedInstrument == value)
            {
                return;
            }
            // The old value is kept so OnSelectedInstrumentChanged can detach it after the field
            // already points to the new instrument.
            InstrumentFeed oldInstrument = _selectedInstrument;
            _selectedInstrument = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380713));
            OnSelectedInstrumentChanged(oldInstrument, _selectedInstrument);
        }
    }

    public object PanelTitle
    {
        get { return GetProperty(() => PanelTitle); }
        set { SetProperty(() => PanelTitle, value); }
    }

    public string DisplayTitle
    {
        get { return GetProperty(() => DisplayTitle); }
        // A title change also renames the logger source.
        set { SetProperty(() => DisplayTitle, value, () => { LoggerName = DisplayTitle; }); }
    }

    public ObservableCollection<MarketDepthViewModel> ItemsSource
    {
        get { return _itemsSource; }
        set
        {
            if (_itemsSource == value)
            {
                return;
            }
            _itemsSource = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380810));
        }
    }

    public ObservableCollection<ConditionalFormatRule> FormatConditionsSource
    {
        get => GetProperty(() => FormatConditionsSource);
        set => SetProperty(() => FormatConditionsSource, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value)
            {
                return;
            }
            _isBusy = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380824));
        }
    }

    public bool IsFreeze
    {
        get => _isFreeze;
        set
        {
            if (_isFreeze == value)
            {
                return;
            }
            _isFreeze = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380122));
        }
    }

    public bool CanFreeze
    {
        get => _canFreeze;
        set => SetValue(ref _canFreeze, value, EmbeddedStringLoader.Lookup(1805380325));
    }

    public bool AllowChangeInstrument
    {
        get => _allowChangeInstrument;
        set
        {
            if (_allowChangeInstrument == value)
            {
                return;
            }
            _allowChangeInstrument = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380341));
        }
    }

    public string GridControlSettings
    {
        get => _gridControlSettings;
        set => SetProperty(ref _gridControlSettings, value, EmbeddedStringLoader.Lookup(1805382649));
    }

    /// <summary>
    /// A plain field with no change notification; it is persisted by GetParameter and used by
    /// UnlinkChart.
    /// </summary>
    public string ParentChartId
    {
        get => _parentChartId;
        set => _parentChartId = value;
    }

    public BidAskTapeViewModel2 CommonSettings => _commonSettings;

    public PanelViewModel PanelViewModel => _panelViewModel;

    public InstrumentDataViewModel DataVisibleBehavior => _dataVisibleBehavior;

    public ConnectorLogoViewModel ConnectorLogo => _connectorLogo;

    #endregion

    #region IParameterizedViewModel<BidAskTapeSettings> Members

    /// <summary>
    /// The contract is assigned only when the settings carry an identifier. UpdateTitle runs again
    /// at the end, so the title is refreshed even when no identifier was present or the assignment
    /// did not fire its callback. LinkParentChart receives LoadHistory as the callback for
    /// requesting a time range.
    /// </summary>
    void IParameterizedViewModel<BidAskTapeSettings>.ParameterOnChanged(ParameterSource source, BidAskTapeSettings settings)
    {
        CommonSettings.LoadSettings(settings);
        IsFreeze = settings.IsFreeze;
        this.RestoreGridControl(settings.GridLayout);
        if (InstrumentExtensions2.GetContractIdentifier(settings) is { } contractId)
        {
            Contract = _instrumentsProvider.TryGetContractById(contractId);
        }

        ChartLinkExtensions.LinkParentChart(this, source, settings, LoadHistory);
        TraceExtensions.TraceParameterAction(this, source);
        UpdateTitle(Contract);
    }

    BidAskTapeSettings IParameterizedViewModel<BidAskTapeSettings>.GetParameter(ParameterTargets target)
    {
        // The grid layout is serialized first, the contract identifier is then attached, and the
        // common settings are written into the same object.
        var settings = this.SaveGridControl(layout => new BidAskTapeSettings
        {
            GridLayout = layout,
            IsFreeze = IsFreeze,
            ParentChartId = ParentChartId
        }).SetContractIdentifier(Contract?.Identifier);
        CommonSettings.SaveSettings(settings);
        return settings;
    }

    #endregion

    #region IClosableViewModel Members

    public ClosingResponse RequestClose(CloseReason reason)
    {
        // Closing is never refused; a default response is returned for every reason.
        return new ClosingResponse();
    }

    /// <summary>
    /// Detaches the visibility handler before disposing the helpers. The parent chart link survives
    /// Save and Clone but is removed for every other reason. Unsubscribe then detaches both the
    /// receiver and the instrument events.
    /// </summary>
    public void OnClose(CloseReason reason)
    {
        DataVisibleBehavior.VisibilityChanged -= OnVisibilityChanged;
        DataVisibleBehavior.Dispose();
        ConnectorLogo.Dispose();
        _replayViewModel.HandleClose(reason);
        _replayViewModel.Dispose();
        if (reason != CloseReason.Save && reason != CloseReason.Clone)
        {
            UnlinkChart();
        }
        Unsubscribe(SelectedInstrument);
    }

    #endregion

    #region EventHandlers

    public void OnEventRaised(object sender, System.EventArgs e)
    {
        // The visibility refresh runs on every call, even while the panel is frozen or busy; in
        // those states trades simply stay pending.
        DataVisibleBehavior.RefreshThrottled();
        if (IsFreeze || !_acceptRealtime || _isBusy)
        {
            return;
        }

        // TakePendingTrades uses TryEnter, so if a producer holds the lock this call processes
        // nothing and the trades wait for the next one.
        BigTrade[] trades = TakePendingTrades().CastToArray<BigTrade>();
        ProcessTrades(trades);
    }

    private void OnVisibilityChanged(object sender, FlagPairEventArgs e)
    {
        SetEnabled(ReplayStateListener.AllowChangeInstrument);
    }

    #endregion

    #region Methods

    private void UnlinkChart()
    {
        ChartLinkExtensions.UnlinkParentChart(this, ParentChartId, LoadHistory);
    }

    /// <summary>
    /// Clears the rows and marks the panel busy before the request. The reply comes through
    /// _receiver into OnHistoryBigTrades, which clears IsBusy. The receiver ID ties the reply to
    /// this panel's receiver.
    /// </summary>
    private void LoadHistory(System.DateTime fromTime, System.DateTime toTime, bool acceptRealtime)
    {
        _acceptRealtime = acceptRealtime;
        IsBusy = true;
        ClearData();
        InstrumentFeed instrument = SelectedInstrument;
        if (instrument == null)
        {
            return;
        }

        Task.Run(() => instrument.GetBigTrades(fromTime, toTime, _receiver.ID, 0, 0));
    }

    /// <summary>
    /// Builds the tape. A trade whose PrevAsk/PrevBid prices equal the top row's rewrites that row;
    /// any other trade opens a new row. Example: ask 101/bid 100 buy 3 creates a row; ask 101/bid
    /// 100 sell 1 rewrites it to TradesAsk 3, TradesBid 1; ask 102/bid 101 buy 2 inserts a new top
    /// row.
    /// </summary>
    private void ProcessTrades(ICollection<BigTrade> trades)
    {
        if (ItemsSource == null)
        {
            return;
        }

        using (ResourceHelpers.CreateGridUpdateScope(this, trades.Count > 0))
        {
            foreach (BigTrade item in trades)
            {
                var trade = item;

                int askPrice = trade.PrevAsk.Price;
                int bidPrice = trade.PrevBid.Price;
                // An empty list always forces a new row, because ClearData resets the rows but not
                // the stored ticks.
                if (ItemsSource.Count != 0 && askPrice == _askTick?.Price && bidPrice == _bidTick?.Price)
                {
                    // An updated trade with the same ID and Time replaces its earlier copy, so its
                    // volume is counted only once.
                    _currentLevelTrades.RemoveWhere((BigTrade other) => other.ID == trade.ID && other.Time == trade.Time);
                    _currentLevelTrades.Add(trade);
                    RecalculateVolumes();
                    MarketDepthViewModel lastItem = _itemsSource[0];
                    // Replaces the item rather than mutating it, so the collection raises a change
                    // notification; Time and prices are carried over from the old row.
                    _itemsSource[0] = new MarketDepthViewModel
                    {
                        Time = lastItem.Time,
                        Bid = lastItem.Bid,
                        BidString = lastItem.BidString,
                        Ask = lastItem.Ask,
                        AskString = lastItem.AskString,
                        Between = _betweenVolume,
                        TradesAsk = _askTick.Volume,
                        TradesBid = _bidTick.Volume,
                        CurrentDelta = _askTick.Volume - _bidTick.Volume,
                        Delta = _accumulatedDelta + _currentDelta,
                    };
                    continue;
                }

                _currentLevelTrades.Clear();
                _currentLevelTrades.Add(trade);
                _askTick = trade.PrevAsk.Clone();
                _bidTick = trade.PrevBid.Clone();
                // _currentDelta still holds the previous row's delta here, because
                // RecalculateVolumes resets it only afterwards. Example: accumulated 10 and
                // previous row buy 5, sell 2 (delta 3) gives 13; a new row with buy 4 then shows
                // Delta 17.
                _accumulatedDelta += _currentDelta;
                RecalculateVolumes();

                _itemsSource.Insert(0, new MarketDepthViewModel
                {
                    Time = trade.Time.AddHours(_selectedInstrument?.TimeZone ?? 0),
                    Bid = _bidTick.Price,
                    BidString = FormatPrice(bidPrice),
                    TradesBid = _bidTick.Volume,
                    Between = _betweenVolume,
                    TradesAsk = _askTick.Volume,
                    Ask = _askTick.Price,
                    AskString = FormatPrice(askPrice),
                    Delta = _accumulatedDelta + _currentDelta,
                    CurrentDelta = _askTick.Volume - _bidTick.Volume
                });
            }
        }
    }

    /// <summary>
    /// Rebuilds the top row's figures from _currentLevelTrades. Buy volume goes to the ask tick and
    /// adds to the delta, Sell volume goes to the bid tick and subtracts, and any other direction
    /// counts as between. Example: buy 3, sell 1 and one other of 2 give ask 3, bid 1, between 2,
    /// delta 2.
    /// </summary>
    private void RecalculateVolumes()
    {
        if (_askTick != null)
        {
            _askTick.Volume = decimal.Zero;
        }

        if (_bidTick != null)
        {
            _bidTick.Volume = decimal.Zero;
        }

        _betweenVolume = default(decimal);
        _currentDelta = default(decimal);
        foreach (BigTrade trade in _currentLevelTrades)
        {
            OBVENO.DataFeedsCore.TradeDirection direction = trade.Direction;
            switch (direction)
            {
                case OBVENO.DataFeedsCore.TradeDirection.Buy:
                    if (_askTick != null)
                    {
                        _askTick.Volume += trade.CumulativeVol;
                    }

                    _currentDelta += trade.CumulativeVol;
                    break;
                case OBVENO.DataFeedsCore.TradeDirection.Sell:
                    if (_bidTick != null)
                    {
                        _bidTick.Volume += trade.CumulativeVol;
                    }

                    _currentDelta -= trade.CumulativeVol;
                    break;
                default:
                    _betweenVolume += trade.CumulativeVol;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns a snapshot of the pending trades and empties the list in one locked step; a failed
    /// lock attempt returns an empty sequence instead of blocking.
    /// </summary>
    private IEnumerable<BigTrade> TakePendingTrades()
    {
        IEnumerable<BigTrade> result = new BigTrade[0];
        bool lockTaken = false;
        try
        {
            lockTaken = Monitor.TryEnter(_syncRoot);
            if (!lockTaken)
            {
                return Enumerable.Empty<BigTrade>();
            }

            result = _pendingTrades?.CopyAndClear() ?? Enumerable.Empty<BigTrade>();
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(_syncRoot);
            }
        }

        return result;
    }

    private void OnContractChanged(BRARIVIA.Core.Models.Contract contract)
    {
        UpdateTitle(contract);
        // A null contract yields a null instrument, which still detaches the previous instrument
        // through the setter.
        SelectedInstrument = contract != null ? _historyDataSource.FindInstrument(contract) : null;
    }

    private void UpdateTitle(BRARIVIA.Core.Models.Contract contract)
    {
        // Uses the contract Code when instrument changes are allowed and the SecurityId otherwise;
        // the replay panel then gets either the generic name or this title.
        string title = string.Format(BRARIVIA.Localization.Strings.BidAskTapeFormat,
            AllowChangeInstrument ? contract?.Code : contract?.SecurityId);

        DisplayTitle = title;
        _replayViewModel.PanelTitle = AllowChangeInstrument ? BRARIVIA.Localization.Strings.BidAskTape : DisplayTitle;
    }

    private void OnSelectedInstrumentChanged(InstrumentFeed oldInstrument, InstrumentFeed newInstrument)
    {
        Unsubscribe(oldInstrument);
        DataVisibleBehavior.SelectedInstrument = newInstrument;
    }

    /// <summary>
    /// Each new candle asks for the latest 50 big trades; the reply goes through
    /// OnHistoryBigTrades, which clears the rows and rebuilds them.
    /// </summary>
    private void OnNewCandle()
    {
        if (_selectedInstrument == null)
        {
            return;
        }

        Task.Run(() =>
            _selectedInstrument.RequestBigTradesHistory(50, _receiver.ID, 0, 0));
    }

    private void OnNewBigTrades(List<BigTrade> trades)
    {
        // Caps the pending list at 500, so the oldest trades are dropped while the panel is frozen
        // or busy.
        AddTrades(trades, 500);
    }

    private void OnUpdateBigTrade(BigTrade trade)
    {
        // An update removes any pending entry with the same ID and Time and appends the new
        // version at the end.
        lock (_syncRoot)
        {
            _pendingTrades?.RemoveWhere((BigTrade other) => other.ID == trade.ID && other.Time == trade.Time);
            _pendingTrades?.AddLast(trade);
        }
    }

    /// <summary>
    /// With a null maxCount nothing is trimmed; otherwise trades are removed from the front, which
    /// holds the oldest ones.
    /// </summary>
    private void AddTrades(IEnumerable<BigTrade> trades, int? maxCount)
    {
        lock (_syncRoot)
        {
            foreach (BigTrade trade in trades)
            {
                _pendingTrades?.AddLast(trade);
            }

            if (maxCount == null)
            {
                return;
            }

            while (_pendingTrades?.Count > maxCount)
            {
                _pendingTrades?.RemoveFirst();
            }
        }
    }

    private void OnHistoryBigTrades(List<BigTrade> trades, int requestId)
    {
        // Marshals the work through GuiAsync, because the row collection and IsBusy are bound to
        // the view. requestId is not checked, so any reply on this receiver replaces the rows.
        this.GuiAsync(() =>
        {
            IsBusy = false;
            ClearData();
            ProcessTrades(trades);
        });
    }

    /// <summary>
    /// Converts ticks to a price through TickSize, which gives 0 when no instrument is selected. In
    /// default mode the fractional part is written in truncated 1/320 units; for example 1.5 gives
    /// whole 1 and fraction 160.
    /// </summary>
    private string FormatPrice(int ticks)
    {
        InstrumentFeed instrument = SelectedInstrument;
        double price = (ticks * instrument?.TickSize).GetValueOrDefault();
        if (instrument?.IsDefaultMode() == true)
        {
            double whole = Math.Truncate(price);
            double fraction = Math.Truncate((price - whole) * 320d);
            return whole.ToString(CultureInfo.InvariantCulture) + EmbeddedStringLoader.Lookup(1805322054)
                + fraction.ToString(EmbeddedStringLoader.Lookup(1805322062), CultureInfo.InvariantCulture);
        }

        return string.Format(instrument?.DigitsFormat() ?? EmbeddedStringLoader.Lookup(1805328912), price);
    }

    /// <summary>
    /// Maps each colour setting to one named row-format rule built from the new colour and its
    /// expression.
    /// </summary>
    private void OnCommonSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        string propertyName = e.PropertyName;
        if (propertyName == EmbeddedStringLoader.Lookup(1805382926))
        {
            UpdateFormatCondition(EmbeddedStringLoader.Lookup(1805382926), CommonSettings.BuyColor, EmbeddedStringLoader.Lookup(1805380305));
        }
        else if (propertyName == EmbeddedStringLoader.Lookup(1805382937))
        {
            UpdateFormatCondition(EmbeddedStringLoader.Lookup(1805382937), CommonSettings.SellColor, EmbeddedStringLoader.Lookup(1805380270));
        }
        else if (propertyName == EmbeddedStringLoader.Lookup(1805383145))
        {
            UpdateFormatCondition(EmbeddedStringLoader.Lookup(1805383145), CommonSettings.BetweenColor, EmbeddedStringLoader.Lookup(1805380231));
        }
    }

    private void UpdateFormatCondition(string name, Color color, string expression)
    {
        UpdateFormatCondition(new ConditionalFormatRule {Name = name, Foreground = color, FieldName = EmbeddedStringLoader.Lookup(1805380253), ApplyToRow = true, Expression = expression});
    }

    /// <summary>
    /// Removes any rule with the same name before adding, so the collection holds at most one rule
    /// per name, and a replaced rule moves to the end.
    /// </summary>
    private void UpdateFormatCondition(ConditionalFormatRule condition)
    {
        ConditionalFormatRule existing = FormatConditionsSource.FirstOrDefault(x => x.Name == condition.Name);
        if (existing != null)
        {
            FormatConditionsSource.Remove(existing);
        }

        FormatConditionsSource.Add(condition);
    }

    /// <summary>
    /// Resets the rows and the delta state but keeps _askTick/_bidTick; the empty-list check in
    /// ProcessTrades makes the next trade open a fresh row anyway.
    /// </summary>
    private void ClearData()
    {
        ObservableCollection<MarketDepthViewModel> items = ItemsSource;
        if (items != null)
        {
            items.Clear();
        }

        _currentLevelTrades.Clear();
        _accumulatedDelta = default(decimal);
        _currentDelta = default(decimal);
    }

    #endregion

    #region IGridHost members

    GridControl IGridHost.GridControl { get => _gridControl; set => _gridControl = value; }

    #endregion

    public void GroupOnChanged(int? oldGroup, int? newGroup)
    {
        // When the panel's link group changes, the group's contract is applied to this panel.
        PanelContractExtensions.ApplyContractToGroup(this, newGroup);
    }

    public IDelegateCommand ChangeInstrumentCommand
    {
        get => _changeInstrumentCommand;
    }

    private bool CanChangeInstrument()
    {
        // Both this panel and the replay panel must allow instrument changes.
        return AllowChangeInstrument && _replayViewModel.AllowChangeInstrument;
    }

    private void ChangeInstrument()
    {
        if (ResourceHelpers.SelectContract(this))
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805380763));
        }
    }

    #region Interactivity

    public IReplayPlayer ReplayStateListener => _replayViewModel;

    public void SetEnabled(bool enabled)
    {
        // A non-short-circuit AND of the two flags; the commands are refreshed in every case,
        // while freezing and settings are enabled only when data is visible and the replay state
        // allows it.
        bool canUse = DataVisibleBehavior.IsDataVisible & enabled;
        ResourceHelpers.RefreshCommands(this, new[] { ChangeInstrumentCommand });
        CanFreeze = canUse;
        PanelViewModel.CanSettings = canUse;
    }

    #endregion

    /// <summary>
    /// Requests the 60 minutes up to the instrument's current time, or up to the local time without
    /// an instrument, with live trades accepted afterwards.
    /// </summary>
    public void Start()
    {
        DateTime toTime = SelectedInstrument?.GetCurrentTime() ?? DateTime.Now;
        System.DateTime fromTime = toTime.AddMinutes(-60);

        this.GuiAsync(() =>
        {
            LoadHistory(fromTime, toTime, true);
        });
    }

    /// <summary>
    /// A fresh pending list is created before the events are attached, so early trades are not
    /// dropped into a null list. An initialized instrument is asked for its last 50 big trades;
    /// otherwise the history source subscribes it first. IsBusy is cleared when history arrives.
    /// </summary>
    public void Subscribe(InstrumentFeed instrument)
    {
        if (instrument == null)
        {
            return;
        }

        ClearData();
        _pendingTrades = new LinkedList<BigTrade>();
        SubscribeEvents(instrument);

        this.IsBusy = true;
        if (instrument.IsInitialized())
        {
            Task.Run(() => { instrument.RequestBigTradesHistory(50, _receiver.ID, 0, 0); });
        }
        else
        {
            Task.Run(() => { _historyDataSource.SubscribeInstrument(instrument); });
        }
    }

    public void Unsubscribe(InstrumentFeed instrument)
    {
        // The receiver handler is detached even for a null instrument; the receiver object itself
        // is replaced only in SubscribeEvents.
        if (_receiver != null)
        {
            _receiver.OnHistoryBigTrades -= OnHistoryBigTrades;
        }

        if (instrument == null)
        {
            return;
        }

        instrument.OnNewBigTrades -= OnNewBigTrades;
        instrument.OnUpdateBigTrade -= OnUpdateBigTrade;
        instrument.RemoveCandleListener(OnNewCandle);
    }

    public void SubscribeEvents(InstrumentFeed instrument)
    {
        if (instrument == null)
        {
            return;
        }

        // Each subscription gets a new Receiver with a fresh ID from _idGenerator, and that ID is
        // passed with every history request so the replies reach OnHistoryBigTrades.
        _receiver = new Receiver(instrument, _idGenerator.GetInt());
        _receiver.OnHistoryBigTrades += OnHistoryBigTrades;
        instrument.OnNewBigTrades += OnNewBigTrades;
        instrument.OnUpdateBigTrade += OnUpdateBigTrade;
        instrument.AddCandleListener(OnNewCandle);
    }
}
