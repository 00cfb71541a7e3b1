/*
 * Keeps the state of a chart's trading panel (security, volume, route, time in force, T+ limits,
 * P&L and balance text) and pushes user changes into the ChartTrader2 instance through the
 * property-changed callbacks. Changing the selected security starts a chain: the current volume,
 * route and TIF are saved as pending settings, trading options, routes and T+ limits are reloaded
 * for the new security, and then the saved or loaded settings are applied again. Settings loaded
 * before any security is selected wait in _pendingSettings. A security reported by the trader and
 * a balance change are only recorded, and take effect when ApplyInitialState runs; Dispose
 * detaches this view model from the trader.
 */
#nullable enable
using System;
using System.Linq;
using System.Threading;
using Utils.Common.Collections;

namespace ChartPanels
{
    internal abstract partial class ChartTraderViewModel : DevExpress.Mvvm.ViewModelBase, IDisposable, System.ComponentModel.IDataErrorInfo
    {
        private readonly ChartViewModel _chart;
        private readonly ChartTrader2 _chartTrader;
        private readonly IDataFeedSession _dataFeedSession;
        private decimal _volume = 0.0M;
        private OBVENO.DataFeedsCore.Security? _selectedSecurity = null;
        private string? _bestBid = null;
        private string? _bestAsk = null;
        private decimal? _pnLValue = null;
        private decimal? _flatValue = null;
        private decimal? _entryValue = null;
        private string? _pnLFormat = null;
        private string? _pnLPrefix = null;
        private OBVENO.DataFeedsCore.PositionAveragePriceValueTypes _averagePriceValueType = default;
        private bool _isTradingFormChart = false;
        private string? _selectedRoute = null;
        private bool _hasRoutes = false;
        private bool _hasTPlusLimits = false;
        private OBVENO.DataFeedsCore.TimeInForce _selectedTif = default;
        private OBVENO.DataFeedsCore.ISecurityTradingOptions? _securityTradingOptions = null;
        /// <summary>
        /// Settings waiting to be applied: stored by LoadSettings while no security is selected, or
        /// captured from the current values when the security changes, and cleared once applied to
        /// a non-null security.
        /// </summary>
        private BRARIVIA.Platform.Settings.Charting.ChartTraderSettings? _pendingSettings = null;
        private bool _hasValidationError = false;
        private bool _volumeIsFocused = false;
        private string? _initialBestAsk = null;
        private string? _initialBestBid = null;
        /// <summary>
        /// Security last reported through the trader's SecuritySelected handler; it becomes
        /// SelectedSecurity only when ApplyInitialState runs.
        /// </summary>
        private OBVENO.DataFeedsCore.Security? _traderSecurity = null;
        private bool _isOcoGroup = false;
        private decimal? _balanceAvailable = null;
        private string? _formattedBalanceAvailable;
        private object? _conditionalMarketOrderFlags;
        private object? _conditionalLimitOrderFlags;
        private object? _marketOrderFlags;
        private object? _limitOrderFlags;
        private readonly ChartPanelViewModel2 _parent;
        private readonly System.Windows.Input.ICommand _changePnLModeCommand;
        private readonly System.Windows.Input.ICommand _showConnectorsCommand;
        private readonly System.Windows.Input.ICommand _showInstructionsCommand;
        private readonly System.Windows.Input.ICommand _changeOcoGroupStateCommand;

        protected abstract string GetValidationMessage();
        private static readonly OBVENO.DataFeedsCore.TimeInForce[] DefaultTifs = new OBVENO.DataFeedsCore.TimeInForce[] { OBVENO.DataFeedsCore.TimeInForce.GTC, OBVENO.DataFeedsCore.TimeInForce.Day };
        
        /// <summary>
        /// Starts as GTC and Day; ApplySettings restores a saved TIF only if it appears in this
        /// array.
        /// </summary>
        private OBVENO.DataFeedsCore.TimeInForce[] _tifsSource = DefaultTifs;
        /// <summary>
        /// 1 means the balance changed and the formatted text is stale, 0 means nothing is pending;
        /// MarkInitialized sets it and ApplyInitialState consumes it atomically.
        /// </summary>
        private int _balanceUpdatePending = 0;
        private readonly System.Collections.ObjectModel.ObservableCollection<string> _routesSource = new();
        private readonly System.Collections.ObjectModel.ObservableCollection<OBVENO.DataFeedsCore.TPlusLimits> _tPlusLimitsSource = new();
        private readonly string _error = string.Empty;

        public ChartPanelViewModel2 Parent { get => _parent; }
        
        public OBVENO.DataFeedsCore.Security? SelectedSecurity
        {
            get => _selectedSecurity;
            set
            {
                // Captured before the assignment so the change handler can save the settings of
                // the security being left.
                OBVENO.DataFeedsCore.Security? previous = _selectedSecurity;
                
                if (_selectedSecurity == value)
                    return;

                _selectedSecurity = value;
                // The event names this property, so bindings to SelectedSecurity are notified
                // by this call.
                RaisePropertyChanged(nameof(SelectedSecurity));
                // Runs after the notification, so handlers reading SelectedSecurity already see
                // the new value.
                OnSelectedSecurityChanged(previous, value);
            }
        }

        public decimal Volume
        {
            get => _volume;
            // DevExpress SetValue raises PropertyChanged and runs the callback only when the value
            // actually differs, so the trader's volumes are synced only on real changes; the same
            // holds for every SetValue property below.
            set => SetValue(ref _volume, value, OnVolumeChanged);
        }

        public string? BestBid { get => _bestBid; set => SetValue(ref _bestBid, value); }
        public string? BestAsk { get => _bestAsk; set => SetValue(ref _bestAsk, value); }
        public decimal? PnLValue { get => _pnLValue; set => SetValue(ref _pnLValue, value); }
        public string? PnLFormat { get => _pnLFormat; set => SetValue(ref _pnLFormat, value); }
        public string? PnLPrefix { get => _pnLPrefix; set => SetValue(ref _pnLPrefix, value); }
        public decimal? FlatValue { get => _flatValue; set => SetValue(ref _flatValue, value); }
        public decimal? EntryValue { get => _entryValue; set => SetValue(ref _entryValue, value); }
        public OBVENO.DataFeedsCore.PositionAveragePriceValueTypes AveragePriceValueType { get => _averagePriceValueType; set => SetValue(ref _averagePriceValueType, value); }

        public bool IsTradingFormChart
        {
            get => _isTradingFormChart;
            set => SetValue(ref _isTradingFormChart, value, OnIsTradingFormChartChanged);
        }

        public bool HasRoutes { get => _hasRoutes; set => SetValue(ref _hasRoutes, value); }
        public System.Collections.ObjectModel.ObservableCollection<string> RoutesSource { get => _routesSource; }
        public string? SelectedRoute { get => _selectedRoute; set => SetValue(ref _selectedRoute, value, OnSelectedRouteChanged); }
        public System.Collections.ObjectModel.ObservableCollection<OBVENO.DataFeedsCore.TPlusLimits> TPlusLimitsSource { get => _tPlusLimitsSource; }
        public bool HasTPlusLimits { get => _hasTPlusLimits; set => SetValue(ref _hasTPlusLimits, value); }
        public OBVENO.DataFeedsCore.TimeInForce SelectedTif { get => _selectedTif; set => SetValue(ref _selectedTif, value, OnSelectedTifChanged); }
        public OBVENO.DataFeedsCore.TimeInForce[] TifsSource { get => _tifsSource; set => SetValue(ref _tifsSource, value); }
        public OBVENO.DataFeedsCore.ISecurityTradingOptions? SecurityTradingOptions { get => _securityTradingOptions; set => SetValue(ref _securityTradingOptions, value, OnSecurityTradingOptionsChanged); }
        public bool HasValidationError { get => _hasValidationError; set => SetValue(ref _hasValidationError, value); }
        /// <summary>
        /// Only Volume is validated, through the derived class's GetValidationMessage; every other
        /// column reports an empty string, which means valid.
        /// </summary>
        public string this[string columnName] => columnName switch { nameof(Volume) => GetValidationMessage(), _ => string.Empty };
        /// <summary>
        /// Always the empty string, so no object-level error is ever reported.
        /// </summary>
        public string Error { get => _error; }
        public bool IsOCOGroup { get => _isOcoGroup; set => SetValue(ref _isOcoGroup, value); }
        public bool VolumeIsFocused { get => _volumeIsFocused; set => SetValue(ref _volumeIsFocused, value); }
        public decimal? BalanceAvailable { get => _balanceAvailable; set => SetValue(ref _balanceAvailable, value, OnBalanceChanged); }
        public string? FormattedBalanceAvailable { get => _formattedBalanceAvailable; set => SetValue(ref _formattedBalanceAvailable, value); }

        public System.Windows.Input.ICommand ChangePnLModeCommand { get => _changePnLModeCommand; }
        public System.Windows.Input.ICommand ShowConnectorsCommand { get => _showConnectorsCommand; }
        public System.Windows.Input.ICommand ShowInstructionsCommand { get => _showInstructionsCommand; }
        public System.Windows.Input.ICommand ChangeOCOGroupStateCommand { get => _changeOcoGroupStateCommand; }
        public object? ConditionalMarketOrderFlags { get => _conditionalMarketOrderFlags; set => SetValue(ref _conditionalMarketOrderFlags, value); }
        public object? ConditionalLimitOrderFlags { get => _conditionalLimitOrderFlags; set => SetValue(ref _conditionalLimitOrderFlags, value); }
        public object? MarketOrderFlags { get => _marketOrderFlags; set => SetValue(ref _marketOrderFlags, value); }
        public object? LimitOrderFlags { get => _limitOrderFlags; set => SetValue(ref _limitOrderFlags, value); }

        public void SetInitialBestPrices(string? bestAsk, string? bestBid)
        {
            _initialBestAsk = bestAsk;
            _initialBestBid = bestBid;
        }

        /// <summary>
        /// Applies state that was only recorded earlier: the trader's security goes through the
        /// SelectedSecurity setter, with its full settings and options chain, before the balance
        /// and the initial quotes are applied.
        /// </summary>
        public virtual void ApplyInitialState()
        {
            SelectedSecurity = _traderSecurity;

            // If the flag is 1 it is reset to 0 and the old value 1 is returned, so the text is
            // reformatted once; if it is 0 nothing changes and the result 0 skips the update.
            if (Interlocked.CompareExchange(ref _balanceUpdatePending, 0, 1) > 0)
                UpdateFormattedBalance(Parent.SelectedPortfolio);

            // Null or blank initial quotes are ignored, so they never overwrite the current
            // BestAsk or BestBid.
            if (!string.IsNullOrWhiteSpace(_initialBestAsk))
                BestAsk = _initialBestAsk;

            if (!string.IsNullOrWhiteSpace(_initialBestBid))
                BestBid = _initialBestBid;
        }

        public virtual void WriteToSettings(BRARIVIA.Platform.Settings.Charting.ChartTraderSettings settings)
        {
            settings.Volume = Volume;
            settings.SelectedRoute = SelectedRoute;
            settings.SelectedTIF = SelectedTif;
        }

        /// <summary>
        /// With no security selected the settings are stored and applied later by
        /// OnSelectedSecurityChanged; otherwise any older pending settings are dropped and these
        /// are applied at once.
        /// </summary>
        public void LoadSettings(BRARIVIA.Platform.Settings.Charting.ChartTraderSettings settings)
        {
            if (SelectedSecurity == null)
            {
                _pendingSettings = settings;
                return;
            }

            _pendingSettings = null;
            ApplySettings(settings);
        }

        /// <summary>
        /// A balance change only marks the formatted text as stale; the text is rebuilt in
        /// ApplyInitialState.
        /// </summary>
        protected virtual void OnBalanceChanged()
            => MarkInitialized();

        protected void MarkInitialized()
        {
            Interlocked.Exchange(ref _balanceUpdatePending, 1);
        }

        protected virtual void UpdateFormattedBalance(OBVENO.DataFeedsCore.Portfolio? portfolio)
        {
            // A missing portfolio or an unknown balance shows the localized "not available" text
            // instead of a number.
            if (portfolio == null || BalanceAvailable == null)
            {
                FormattedBalanceAvailable = BRARIVIA.Localization.Strings.NotAvailableValue;
                return;
            }
            
            // The currency text follows the balance directly, with no separator.
            FormattedBalanceAvailable = $"{BalanceAvailable}{portfolio.Currency}";
        }

        protected virtual void OnVolumeChanged()
        {
            // Buy and sell sides always share the one Volume value.
            _chartTrader.SellVolumeValue = Volume;
            _chartTrader.BuyVolumeValue = Volume;
        }

        protected virtual void ApplySettings(BRARIVIA.Platform.Settings.Charting.ChartTraderSettings settings)
        {
            // A null saved volume keeps the current volume, but a null saved route becomes the
            // empty string, which replaces the route UpdateRoutes chose.
            Volume = settings.Volume ?? Volume;
            SelectedRoute = settings.SelectedRoute ?? string.Empty;

            var selectedTif = settings.SelectedTIF;

            // A saved TIF is used only when it is present and listed in TifsSource; with the
            // default sources, a saved value other than GTC or Day is ignored and SelectedTif
            // stays as it was.
            if (selectedTif is { } tif && TifsSource.Contains(tif))
                SelectedTif = tif;
        }

        protected virtual void RefreshSecurityOptions(OBVENO.DataFeedsCore.Security? security)
        {
            var selected = SelectedSecurity;

            // Reads SelectedSecurity, which the setter has already assigned; the session must also
            // implement IDataFeedConnector, otherwise the cast throws InvalidCastException.
            SecurityTradingOptions = selected is not null ? ((OBVENO.DataFeedsCore.IDataFeedConnector)_dataFeedSession).GetSecurityTradingOptions(selected) : null;
            // Routes are reloaded before T+ limits, and both run after the trading options are
            // set.
            UpdateRoutes(selected);
            UpdateTPlusLimits(selected);
        }

        private void OnSelectedSecurityChanged(OBVENO.DataFeedsCore.Security? oldSecurity, OBVENO.DataFeedsCore.Security? newSecurity)
        {
            // When leaving a real security with nothing pending, the current volume, route and TIF
            // are captured so the same values carry over to the new security.
            if (_pendingSettings is null && oldSecurity is not null)
            {
                _pendingSettings = new BRARIVIA.Platform.Settings.Charting.ChartTraderSettings();
                WriteToSettings(_pendingSettings);
            }

            RefreshSecurityOptions(newSecurity);

            var settings = _pendingSettings;

            // Pending settings stay stored while no security is selected and are cleared once a
            // security is set.
            _pendingSettings = newSecurity is null ? _pendingSettings : null;

            // Applied even when the new security is null, in which case they also stay pending for
            // the next security.
            if (settings is not null)
                ApplySettings(settings);
        }

        private void OnSelectedTifChanged()
            => _chartTrader.Tif = SelectedTif;

        private void UpdateTPlusLimits(OBVENO.DataFeedsCore.Security? security)
        {
            try
            {
                // Cleared first so an early return or an exception leaves no limits from the
                // previous security.
                TPlusLimitsSource.Clear();

                if (security is null)
                    return;

                var session = _chart.GetChartStorage();
                var limits = session.GetTPlusLimits(security, _chartTrader.Portfolio).CastToArray();

                TPlusLimitsSource.AddRange(limits);

                // An empty result also clears the parent's selected limit, so no limit from the
                // previous security stays selected.
                if (limits.Length == 0)
                {
                    Parent.SelectedTPlusLimit = null;
                    return;
                }

                // If the trader's current limit is not in the list, the parent instrument's limit
                // is used, or else the storage's own choice for this security and portfolio;
                // otherwise the trader's limit is kept.
                if (limits.All(IsDifferentTPlusLimit))
                    Parent.SelectedTPlusLimit = Parent.SelectedInstrument?.TPlusLimit ??
                                                session.GetTPlusLimit(security, _chartTrader.Portfolio);
                else
                    Parent.SelectedTPlusLimit = _chartTrader.TPlusLimit;
            }
            finally
            {
                // Runs on every exit path, so HasTPlusLimits always matches the collection,
                // including false after a null security.
                HasTPlusLimits = TPlusLimitsSource.Any();
            }
        }

        private void UpdateRoutes(OBVENO.DataFeedsCore.Security? security)
        {
            try
            {
                RoutesSource.Clear();

                var portfolio = _chartTrader.Portfolio;

                // Routes need both a security and the trader's portfolio; without either the list
                // stays empty and HasRoutes becomes false.
                if (security is null || portfolio is null)
                    return;

                var routes = ((IPortfolioSymbols)_chart.GetChartStorage()).GetSymbolsFor(security, portfolio);

                RoutesSource.AddRange(routes);

                // Keeps the trader's current route if it is still offered, else picks the first
                // one (null if none); through OnSelectedRouteChanged this value is written back to
                // the trader.
                SelectedRoute = RoutesSource.Contains(_chartTrader.Route) ? _chartTrader.Route : RoutesSource.FirstOrDefault();
            }
            finally
            {
                HasRoutes = RoutesSource.Any();
            }
        }

        private void OnSelectedRouteChanged()
            => _chartTrader.Route = SelectedRoute;

        private void OnSecuritySelected(OBVENO.DataFeedsCore.Security security)
            => _traderSecurity = security;

        private void OnIsTradingFormChartChanged()
        {
            // Enables or disables order placement on the chart, then redraws it with the
            // TradingChanged reason so the change is visible at once.
            _chartTrader.OrderPlacer.IsEnabled = IsTradingFormChart;
            _chart.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.TradingChanged);
        }

        private void OnOcoStateChanged(bool isOcoGroup)
            => IsOCOGroup = isOcoGroup;

        /// <summary>
        /// With disposing false nothing happens; with true this view model's SecuritySelected
        /// handler and OCO listener are removed from the trader.
        /// </summary>
        protected virtual void OnDisposing(bool disposing)
        {
            if (!disposing)
                return;

            _chartTrader.SecuritySelected -= OnSecuritySelected;
            _chartTrader.RemoveOcoStateListener(OnOcoStateChanged);
        }

        public void Dispose() 
        {
            OnDisposing(true);
            GC.SuppressFinalize(this);
        }

        private bool CanChangePnLMode() => true;

        private void ChangePnLMode()
        {
            // The P&L mode cycles through values 0 to 3 and then wraps, for example 3 becomes 4
            // and is reset to 0.
            var mode = (int)_chartTrader.TradingSettings.PnLMode;

            mode++;

            if (mode > 3)
                mode = 0;

            _chartTrader.TradingSettings.PnLMode = (SyveFen.ChartTradingSettings.PnlType)mode;
            // The position is refreshed and the chart redrawn so the new P&L mode is shown at
            // once.
            _chartTrader.RefreshPosition();
            _chart.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.PnLChanged);
        }

        private bool CanShowConnectors() => true;

        private void ShowConnectors()
            => DialogExtensions2.ShowConnectionsList(this.GetService<DevExpress.Mvvm.IDialogService>(""), this, null);

        private bool CanShowInstructions() => true;

        private void ShowInstructions()
            => NetworkHelper.OpenLink(BRARIVIA.Localization.Strings.InstructionUri, false);

        private bool CanChangeOcoGroupState(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The command is enabled only for a left-button mouse event; null arguments disable
            // it.
            if (e is null)
                return false;

            return e.ChangedButton is System.Windows.Input.MouseButton.Left;
        }

        private void ChangeOcoGroupState(System.Windows.Input.MouseButtonEventArgs e)
            => _chartTrader.ToggleOcoMode();

        /// <summary>
        /// Used with All in UpdateTPlusLimits: true for every limit other than the trader's current
        /// one.
        /// </summary>
        private bool IsDifferentTPlusLimit(OBVENO.DataFeedsCore.TPlusLimits limit)
            => limit != _chartTrader.TPlusLimit;

        /// <summary>
        /// Tests a TIF against the time-in-force flags of a security's trading options; Options
        /// must be set before MatchesTif is called.
        /// </summary>
        private sealed class TifFilter
        {
            public OBVENO.DataFeedsCore.ISecurityTradingOptions Options;

            internal bool MatchesTif(OBVENO.DataFeedsCore.TimeInForce tif)
                => tif != default && (Options.TimeInForce & tif) == tif;
        }
    }
}
