/*
 * Drives a replay player panel: it connects a replay data feed in place of the live feeds, lets
 * the user pick a period, a market data type, a time zone and instruments taken from the
 * workspace's open panels, and then loads history and plays, pauses or stops the replay. Feed
 * callbacks only record the connection flag, replay state and step index in fields, and
 * OnEventRaised later copies them into IsConnected, Progress and CurrentState and refreshes the
 * instrument list. Each async operation runs under replayCoreCTS, and CurrentState returning to
 * Stopped is what completes a pending disconnect and clears the workspace's replay contracts. The
 * account's access level caps the instrument count and history depth, and validation shows these
 * caps as messages.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

using OBVENO.DataFeedsCore;

using ChartPanels;

using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Grid;

using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.DataFeedManager.Replay;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;
using BRARIVIA.SystemStatistics.Amplitude;

using Utils.Common;
using Utils.Common.Logging;

using Strings = BRARIVIA.Localization.Strings;

#endregion

[Guid("BB6B2B36-76BF-3722-8726-18C9C6693B2C")]
internal sealed class ReplayPlayerViewModel : NotifyDataErrorInfoViewModel, IClosableViewModel, IEventListener, IParameterizedViewModel<ReplayPlayerSettings>, IGridHost, GridControlStoreHost, IWithDisplayTitle, IWithPanelTitle
{
	private readonly IWorkspaceHotKeys globalHotKeys;
	private readonly IReplayDataConnector replayDataFeed;
	private readonly IReplayHistoryProvider replayHistoryProvider;
	private readonly IConnectorManager connectorManager;
	private readonly IInstrumentsProvider instrumentsProvider;
	private readonly WorkspaceSession workspacesManager;
	private readonly IAccountInfoProvider accountInfoProvider;
	private readonly IDataFeedSession dataFeed;
	private readonly IPanelViewModel centeredPanel;
	private readonly Utils.Xaml.Localization.LocalizationProvider localization;
	private readonly IAmplitudeService _amplitudeService;
	private readonly IMessenger messenger;

	/// <summary>
	/// Index into the replay speed lookup table; OnSpeedIndexChanged turns it into the feed's Speed
	/// value.
	/// </summary>
	private int speedIndex;

	private bool isConnected;
	private DateTime fromDate;
	private DateTime toDate;
	private ReplayMarketDataTypes? selectedMarketDataType;
	/// <summary>
	/// Feeds that were connected when replay was switched on; InitializeConnectorsAsync disconnects
	/// them and DisconnectReplayAsync reconnects them.
	/// </summary>
	private IDataFeedConnector[]? otherDataFeeds;

	/// <summary>
	/// isReplayStarted, replayState and replayStepIndex are written by the replay feed's handlers
	/// and read in OnEventRaised, which applies them to the bound properties.
	/// </summary>
	private bool isReplayStarted;
	private ReplayStates replayState;
	private int replayStepIndex;

	private int progress;

	/// <summary>
	/// Cancels the operation currently in progress, whether a start, a data load or a disconnect;
	/// it is replaced each time one of those begins.
	/// </summary>
	private CancellationTokenSource? replayCoreCTS;
	private string? selectedMarketDataTypeDescription;
	private int maxPeriodDays;
	private int defaultPeriodDays;
	private ReplayPlayerStates currentState;
	/// <summary>
	/// Acts as a flag for StartReplayAsync: LoadingModules means history must be loaded before
	/// playing, while LoadingHistory means LoadModulesAsync already finished for the current
	/// settings.
	/// </summary>
	private ReplayPlayerStates previousState;
	/// <summary>
	/// Set while a disconnect waits for a running replay to stop; OnCurrentStateChanged completes
	/// it once the state reaches Stopped.
	/// </summary>
	private TaskCompletionSource<bool>? disconnectTcs;
	private ObservableCollection<IPanelViewModel>? panels;
	private MessageDialogInfo? replayInfoMessage;
	/// <summary>
	/// Time of the latest panel change; RefreshContracts skips its work until at least one second
	/// has passed since then.
	/// </summary>
	private DateTime? lastEventTime;
	private string? gridControlSettings;
	/// <summary>
	/// Contract selection restored from saved settings; RefreshContracts applies it once and then
	/// sets it to null, so later refreshes keep the check state the user has set.
	/// </summary>
	private HashSet<ContractIdentifier>? selectedContractIds;
	private bool? isCheckedAll;
	private string? disabledMessage;
	/// <summary>
	/// Set by order and position events, and read when disconnected to rebuild DisabledMessage with
	/// the current open portfolio.
	/// </summary>
	private bool isPortfolioChanged;
	private bool hasContracts;
	private ContractViewModel? selectedContract;
	private string? displayTitle;
	private object? panelTitle;
	private int maxAvailableInstruments;
	private bool allowSelectInstruments;
	private bool showPlayTaskButton;
	private bool showPauseTaskButton;
	private bool showStopTaskButton;
	private TimeZoneInfo selectedTimeZone;
	/// <summary>
	/// Dirty flag holding 0 or 1; it is set whenever the checked contracts or the connection
	/// change, and UpdateTimeZones clears it atomically and rebuilds the list.
	/// </summary>
	private int timeZonesChangedFlag;
	/// <summary>
	/// Null means no limit on history depth; otherwise it is the number of days back from yesterday
	/// that FromDate may reach.
	/// </summary>
	private int? maxHistoryDepth;
	private readonly int speedValuesCount;
	private readonly DXObservableCollection<ContractViewModel> contractsSource;
	private readonly ObservableCollection<TimeZoneInfo> timeZonesSource;
	private GridControl? gridControl;
	private readonly IAsyncCommand connectDisconnectReplayCommand;
	private readonly IDelegateCommand playPauseCommand;
	private readonly IDelegateCommand stopCommand;
	private readonly IAsyncCommand loadDataCommand;
	private readonly IAsyncCommand? loadDataForModuleCommand;
	private readonly IDelegateCommand setLastToDateCommand;
	private readonly IDelegateCommand setLastPeriodCommand;
	private readonly IDelegateCommand selectAllContractCommand;
	private readonly IDelegateCommand clearAllContractsCommand;
	private readonly IDelegateCommand openChartCommand;
	private readonly IDelegateCommand openSmartDomCommand;
	private readonly IDelegateCommand openSmartTapeCommand;
	private readonly IDelegateCommand openBidAskTapeCommand;
	private readonly IDelegateCommand openAllPriceCommand;
	private readonly IDelegateCommand selectTimeZoneCommand;
	private readonly IDelegateCommand upSpeedCommand;
	private readonly IDelegateCommand downSpeedCommand;

	public IWorkspaceHotKeys GlobalHotKeys => globalHotKeys;

	public int? MaxHistoryDepth
	{
		get => maxHistoryDepth;
		set => maxHistoryDepth = value;
	}

	public ContractViewModel? SelectedContract
	{
		get => selectedContract;
		set => SetValue(ref selectedContract, value, OnSelectedContractChanged);
	}

	public bool HasContracts
	{
		get => hasContracts;
		set => SetValue(ref hasContracts, value, OnHasContractsChanged);
	}

	public bool? IsCheckedAll
	{
		get => isCheckedAll;
		// A tri-state checkbox can cycle from the indeterminate state to true; forcing false at
		// that point makes a click on a partial selection clear every contract instead of checking
		// all of them.
		set
		{
			if (isCheckedAll == value)
				return;

			if (!isCheckedAll.HasValue)
				value = false;

			isCheckedAll = value;
			RaisePropertyChanged(nameof(IsCheckedAll));
			// The new value is applied to each contract, and ApplyCheckedAll may rewrite
			// isCheckedAll if the full set exceeds the instrument limit.
			ApplyCheckedAll();
		}
	}

	public string? DisabledMessage
	{
		get => disabledMessage;
		set => SetValue(ref disabledMessage, value);
	}

	public int MaxAvailableInstruments
	{
		get => maxAvailableInstruments;
		set => SetValue(ref maxAvailableInstruments, value);
	}

	public bool AllowSelectInstruments
	{
		get => allowSelectInstruments;
		set => SetValue(ref allowSelectInstruments, value);
	}

	public int MaxPeriodDays
	{
		get => maxPeriodDays;
		set => SetValue(ref maxPeriodDays, value);
	}

	public int DefaultPeriodDays
	{
		get => defaultPeriodDays;
		set => SetValue(ref defaultPeriodDays, value);
	}

	public int Progress
	{
		get => progress;
		set => SetValue(ref progress, value, OnProgressChanged);
	}

	public DateTime FromDate
	{
		get => fromDate;
		set => SetValue(ref fromDate, value, OnFromDateChanged);
	}

	public DateTime ToDate
	{
		get => toDate;
		set => SetValue(ref toDate, value, OnToDateChanged);
	}

	public int SpeedValuesCount => speedValuesCount;

	public int SpeedIndex
	{
		get => speedIndex;
		set => SetValue(ref speedIndex, value, OnSpeedIndexChanged);
	}

	public ReplayMarketDataTypes? SelectedMarketDataType
	{
		get => selectedMarketDataType;
		set => SetValue(ref selectedMarketDataType, value, () => OnSelectedMarketDataTypeChanged(true));
	}

	public string? SelectedMarketDataTypeDescription
	{
		get => selectedMarketDataTypeDescription;
		set => SetValue(ref selectedMarketDataTypeDescription, value);
	}

	public bool IsConnected
	{
		get => isConnected;
		set => SetValue(ref isConnected, value, OnIsConnectedChanged);
	}

	public ReplayPlayerStates CurrentState
	{
		get => currentState;
		set => SetValue(ref currentState, value, OnCurrentStateChanged);
	}

	public MessageDialogInfo? ReplayInfoMessage
	{
		get => replayInfoMessage;
		set => SetValue(ref replayInfoMessage, value);
	}

	public bool ShowPlayTaskButton
	{
		get => showPlayTaskButton;
		set => SetValue(ref showPlayTaskButton, value);
	}

	public bool ShowPauseTaskButton
	{
		get => showPauseTaskButton;
		set => SetValue(ref showPauseTaskButton, value);
	}

	public bool ShowStopTaskButton
	{
		get => showStopTaskButton;
		set => SetValue(ref showStopTaskButton, value);
	}

	public DXObservableCollection<ContractViewModel> ContractsSource => contractsSource;

	/// <summary>
	/// The checks run in a fixed order: the feature flag grants Full access before expiry is
	/// checked, so an expired account that has the feature still gets Full. A Live account gets
	/// Full only when its expiry date is DateTime.MaxValue; every other case falls back to
	/// ExtendedDemo.
	/// </summary>
	private ReplayAccessLevel GetAccessLevel()
	{
		var accountType = accountInfoProvider.AccountType;

		if (accountInfoProvider.CheckFeature(EmbeddedStringLoader.Lookup(1805261574)))
			return ReplayAccessLevel.Full;

		if (AccountInfoExtensions.IsExpired(accountInfoProvider))
			return ReplayAccessLevel.ExpiredDemo;

		switch (accountType)
		{
			case AccountTypes.Demo:
			case AccountTypes.Trial:
				return ReplayAccessLevel.Demo;
			case AccountTypes.Live:
				if (accountInfoProvider.ExpiryDate == DateTime.MaxValue)
					return ReplayAccessLevel.Full;
				break;
		}

		return ReplayAccessLevel.ExtendedDemo;
	}

	public ITaskbarButtonService? TaskBarButtonService => GetService<ITaskbarButtonService>();

	DateTime GetFromDateUtc()
	{
		return ToUtc(FromDate);
	}

	DateTime GetToDateUtc()
	{
		return ToUtc(ToDate);
	}

	public ObservableCollection<TimeZoneInfo> TimeZonesSource => timeZonesSource;

	public TimeZoneInfo SelectedTimeZone
	{
		get => selectedTimeZone;
		set => SetValue(ref selectedTimeZone, value);
	}

	public void ShowAvailableInstrumentsMessage()
	{
		ReplayInfoMessage = new MessageDialogInfo(MessageBoxImage.Information, GetAvailableInstrumentsMessage(), GridControl);
	}

	/// <summary>
	/// Chooses the text by access level and market data type; any combination that has no text of
	/// its own, Full access included, falls back to the extended demo message.
	/// </summary>
	private string GetHistoryDepthMessage()
	{
		var accessLevel = GetAccessLevel();
		var marketDataType = SelectedMarketDataType;

		switch (accessLevel)
		{
			case ReplayAccessLevel.ExpiredDemo:
				return Strings.ReplayHistoruDepthLimitForExpiredDemoMessage;
			case ReplayAccessLevel.Demo:
				if (marketDataType is ReplayMarketDataTypes.CandlesAndGeneratedBestPrices or ReplayMarketDataTypes.TradesAndGeneratedBestPrices)
					return Strings.ReplayHistoruDepthLimitForDemoMessage;
				if (marketDataType == ReplayMarketDataTypes.TradesAndDepths)
					return Strings.ReplayHistoruDepthLimitForDemoDOMMessage;
				break;
			case ReplayAccessLevel.ExtendedDemo:
				if (marketDataType == ReplayMarketDataTypes.CandlesAndGeneratedBestPrices)
					return Strings.ReplayHistoruDepthLimitForExtendedDemoMessage;
				if (marketDataType == ReplayMarketDataTypes.TradesAndGeneratedBestPrices)
					return Strings.ReplayHistoruDepthLimitForExtendedDemoTradesMessage;
				if (marketDataType == ReplayMarketDataTypes.TradesAndDepths)
					return Strings.ReplayHistoruDepthLimitForExtendedDemoDOMMessage;
				break;
		}

		return Strings.ReplayHistoruDepthLimitForExtendedDemoMessage;
	}

	public void ShowHistoryDepthMessage(object parameter)
	{
		var message = GetHistoryDepthMessage();
		ReplayInfoMessage = new MessageDialogInfo(MessageBoxImage.Information, message, parameter);
	}

	/// <summary>
	/// Maps playback commands onto the player and ignores them while disconnected. Play from
	/// Stopped goes through PlayPauseCommand so that the same start path and cancellation source
	/// are used, while Play from Pause continues the replay directly.
	/// </summary>
	private async void OnPlayerCommand(CommandAccessor accessor)
	{
		if (!IsConnected)
			return;

		switch (accessor.Command)
		{
			case PlaybackCommand.Play:
				if (CurrentState == ReplayPlayerStates.Stopped)
					DevExpress.Xpf.Editors.Helpers.CommandExtensions.TryExecute(PlayPauseCommand, null);
				else if (CurrentState == ReplayPlayerStates.Pause)
					await ContinueReplayAsync();
				break;
			case PlaybackCommand.Pause:
				if (CurrentState == ReplayPlayerStates.Play)
					await PauseReplayAsync();
				break;
			case PlaybackCommand.Stop:
				DevExpress.Xpf.Editors.Helpers.CommandExtensions.TryExecute(StopCommand, null);
				break;
		}
	}

	private DateTime ToUtc(DateTime date)
	{
		// The Kind is cleared so that the clock time is taken as a time in SelectedTimeZone and
		// not as local or UTC time.
		date = DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
		// The offset in effect on that date is used, so daylight saving is taken into account.
		return new DateTimeOffset(date, SelectedTimeZone.GetUtcOffset(date)).UtcDateTime;
	}

	/// <summary>
	/// For each contract this uses the exchange's own zone when its trade times are shown in local
	/// time, and UTC otherwise; duplicates are removed, so two contracts on the same exchange add
	/// one entry.
	/// </summary>
	private IEnumerable<TimeZoneInfo> GetTimeZones(IEnumerable<Contract> contracts)
	{
		return contracts
			.Select(d =>
			{
				var exchange = d.Instrument.Exchange;
				return exchange.ConvertTradeTimeToLocal ? exchange.TimeZoneInfo : TimeZoneInfo.Utc;
			})
			.Distinct()
			.ToArray();
	}

	private void UpdateTimeZones()
	{
		// CompareExchange sets the flag from 1 to 0 and returns the old value; an old value of 0
		// means nothing changed since the last rebuild, so the method returns.
		if (Interlocked.CompareExchange(ref timeZonesChangedFlag, 0, 1) < 1)
			return;

		TimeZonesSource.Clear();

		var timeZones = GetTimeZones(ContractsSource.Where(d => d.IsChecked).Select(d => d.Contract));
		Utils.Common.Collections.CollectionExtensions.AddRange(TimeZonesSource, timeZones);

		// When the selected zone is no longer offered because its contracts were unchecked, the
		// first remaining zone is picked, or UTC if no contracts are checked.
		if (!TimeZonesSource.Contains(SelectedTimeZone))
			SelectedTimeZone = TimeZonesSource.FirstOrDefault() ?? TimeZoneInfo.Utc;
	}

	/// <summary>
	/// Sets the caps per access level: expired demo allows 1 instrument and 1 day, demo allows 1
	/// and 7 days, full allows 20 and no depth limit, and extended demo allows 5 and 90 days.
	/// </summary>
	private void UpdateLimitations()
	{
		switch (GetAccessLevel())
		{
			case ReplayAccessLevel.ExpiredDemo:
				MaxAvailableInstruments = 1;
				MaxHistoryDepth = 1;
				return;
			case ReplayAccessLevel.Demo:
				MaxAvailableInstruments = 1;
				MaxHistoryDepth = 7;
				return;
			case ReplayAccessLevel.Full:
				MaxAvailableInstruments = 20;
				MaxHistoryDepth = null;
				return;
			default:
				MaxAvailableInstruments = 5;
				MaxHistoryDepth = 90;
				return;
		}
	}

	void OnOrderChanged(Order order)
	{
		isPortfolioChanged = true;
	}

	void OnNewOrders(IEnumerable<Order> orders)
	{
		isPortfolioChanged = true;
	}

	private string GetAvailableInstrumentsMessage()
	{
		return GetAccessLevel() switch
		{
			ReplayAccessLevel.ExpiredDemo => Strings.ReplayAvailableInstrumentsForExpiredDemoMessage,
			ReplayAccessLevel.Demo => Strings.ReplayAvailableInstrumentsForDemoMessage,
			ReplayAccessLevel.Full => Strings.ReplayAvailableCountInstrumentsMessage.Put(MaxAvailableInstruments),
			_ => Strings.ReplayAvailableCountInstrumentsForYourAccountMessage
		};
	}

	void OnPositionsChanged(IEnumerable<Position> positions)
	{
		isPortfolioChanged = true;
	}

	/// <summary>
	/// Unchecking always applies to every contract, but checking all is refused when there are more
	/// contracts than MaxAvailableInstruments. In that case the field is written directly, without
	/// going back through the setter, and set to false if nothing is checked or to null for a
	/// partial selection.
	/// </summary>
	private void ApplyCheckedAll()
	{
		var checkedAll = IsCheckedAll;
		if (checkedAll.HasValue)
		{
			if (!checkedAll.Value)
			{
				foreach (var contract in ContractsSource)
					contract.IsChecked = false;
			}
			else if (ContractsSource.Count <= MaxAvailableInstruments)
			{
				foreach (var contract in ContractsSource)
					contract.IsChecked = true;
			}
			else
			{
				ShowAvailableInstrumentsMessage();
				isCheckedAll = ContractsSource.All(d => !d.IsChecked) ? false : null;
				RaisePropertyChanged(nameof(IsCheckedAll));
			}
		}

		// Marks the time zone list for rebuilding and removes the instruments error that
		// validation may have set earlier.
		Interlocked.Exchange(ref timeZonesChangedFlag, 1);
		ClearError(EmbeddedStringLoader.Lookup(1805261814));
	}

	void OnContractPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		var contractViewModel = (ContractViewModel)sender!;
		// Only the check-state property matters here; other contract property changes are ignored.
		if (e.PropertyName == EmbeddedStringLoader.Lookup(1805370590))
		{
			ClearError(EmbeddedStringLoader.Lookup(1805261814));
			OnContractCheckedChanged(contractViewModel);
		}
	}

	/// <summary>
	/// Gives the tri-state value for the select-all box: 0 checked gives false, all checked gives
	/// true, and any count in between gives null.
	/// </summary>
	bool? GetIsCheckAll(int checkedCount)
	{
		if (checkedCount == 0)
			return false;
		if (checkedCount == ContractsSource.Count)
			return true;
		return null;
	}

	void OnContractCheckedChanged(ContractViewModel contractViewModel)
	{
		var checkedCount = ContractsSource.Count(d => d.IsChecked);
		isCheckedAll = GetIsCheckAll(checkedCount);
		RaisePropertiesChanged(nameof(IsCheckedAll));

		Interlocked.Exchange(ref timeZonesChangedFlag, 1);

		// The limit counts as reached at equality; with a demo limit of 1, checking a single
		// contract already blocks further selection and shows the message.
		if (checkedCount >= MaxAvailableInstruments)
		{
			AllowSelectInstruments = false;
			ShowAvailableInstrumentsMessage();
			return;
		}

		AllowSelectInstruments = true;
	}

	private void OnActiveWorkspaceLoaded(object? sender, EventArgs e)
	{
		SubscribePanels(true);
	}

	/// <summary>
	/// Moves the handlers from the previous workspace's panel collection to the active one. With
	/// loadAll true, contracts are read from each panel's saved settings, because the panel data
	/// contexts may not hold a contract yet.
	/// </summary>
	private void SubscribePanels(bool loadAll)
	{
		if (panels != null)
		{
			panels.CollectionChanged -= OnPanelsCollectionChanged;
			foreach (var item in CreatePanelItems(panels, false).Select(d => d.Panel.DataContext).OfType<INotifyPropertyChanged>())
				item.PropertyChanged -= OnPanelDataContextPropertyChanged;
		}

		panels = workspacesManager.ActiveWorkspace?.PanelsSource;
		if (panels == null)
			return;

		panels.CollectionChanged += OnPanelsCollectionChanged;
		foreach (var item in CreatePanelItems(panels, loadAll).Select(d => d.Panel.DataContext).OfType<INotifyPropertyChanged>())
			item.PropertyChanged += OnPanelDataContextPropertyChanged;

		// The restored selection decides the initial select-all state and whether more instruments
		// may be checked, before the contract list is built.
		var checkedCount = selectedContractIds?.Count ?? 0;
		isCheckedAll = GetIsCheckAll(checkedCount);
		AllowSelectInstruments = checkedCount < MaxAvailableInstruments;
		RaisePropertyChanged(nameof(IsCheckedAll));
		// Marks a change so that the next OnEventRaised refreshes the contract list, once the
		// one-second wait has passed.
		lastEventTime = DateTime.Now;
	}

	private void OnPanelDataContextPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == EmbeddedStringLoader.Lookup(1805328655) && sender is IContractHolder holder && holder.Contract != null)
			MarkPanelsChanged();
	}

	/// <summary>
	/// Rebuilds ContractsSource from the open panels, with one row per distinct contract and
	/// WindowsCount set to the number of panels showing it. It runs only when lastEventTime is set
	/// and at least a second old; when lastEventTime is null it is treated as now, so the method
	/// returns.
	/// </summary>
	private void RefreshContracts()
	{
		var now = DateTime.Now;
		var lastTime = lastEventTime ?? DateTime.Now;
		if (now - lastTime < TimeSpan.FromSeconds(1))
			return;

		var panels = this.panels;
		if (panels == null)
			return;

		var contracts = CreatePanelItems(panels, false)
			.GroupBy(d => d.Contract!)
			.ToDictionary(d => d.Key, GetContractState);

		// The saved selection has already been captured in the state dictionary by
		// GetContractState, so clearing it here makes it apply to this pass only.
		selectedContractIds = null;

		using (ResourceHelpers.CreateGridUpdateScope(this, true))
		{
			// The loop works on a copy because rows whose contract is no longer in any panel are
			// removed from the collection during the loop.
			foreach (var contractViewModel in ContractsSource.ToArray())
			{
				if (contracts.TryGetValue(contractViewModel.Contract, out var state))
				{
					contractViewModel.WindowsCount = state.GetFirst();
					var isChecked = state.IsChecked;
					if (isChecked.HasValue)
					{
						// The handler is detached while the check state is restored, so
						// OnContractCheckedChanged does not run, and show the limit message, once
						// per row.
						contractViewModel.PropertyChanged -= OnContractPropertyChanged;
						contractViewModel.IsChecked = isChecked.Value;
						contractViewModel.PropertyChanged += OnContractPropertyChanged;
					}

					// Contracts that are matched are removed from the dictionary, so what remains
					// after the loop are contracts that have no row yet.
					contracts.Remove(contractViewModel.Contract);
				}
				else
				{
					ContractsSource.Remove(contractViewModel);
					contractViewModel.PropertyChanged -= OnContractPropertyChanged;
				}
			}

			foreach (var keyValuePair in contracts)
			{
				var contractViewModel = new ContractViewModel(keyValuePair.Key)
				{
					WindowsCount = keyValuePair.Value.GetFirst(),
					IsChecked = keyValuePair.Value.IsChecked.GetValueOrDefault()
				}.SetParentViewModel(this);
				ContractsSource.Add(contractViewModel);
				contractViewModel.PropertyChanged += OnContractPropertyChanged;
			}

			var checkedCount = ContractsSource.Count(d => d.IsChecked);
			isCheckedAll = GetIsCheckAll(checkedCount);
			RaisePropertyChanged(nameof(IsCheckedAll));
			HasContracts = ContractsSource.Count > 0;
			AllowSelectInstruments = checkedCount < MaxAvailableInstruments;
		}
	}

	/// <summary>
	/// When the last instrument disappears during a replay, the replay is stopped, because there is
	/// nothing left to play.
	/// </summary>
	private void OnHasContractsChanged()
	{
		if (HasContracts || CurrentState == ReplayPlayerStates.Stopped)
			return;

		DevExpress.Xpf.Editors.Helpers.CommandExtensions.TryExecute(StopCommand, null);
	}

	private void MarkPanelsChanged()
	{
		lastEventTime = DateTime.Now;
	}

	private IEnumerable<ContractPanelItem> CreatePanelItems(IEnumerable<IPanelViewModel> panels, bool loadAll)
	{
		return panels
			.Select(d => CreatePanelItem(d, loadAll))
			.Where(d => d.Contract != null);
	}

	/// <summary>
	/// With loadAll true, the contract comes from the panel's saved settings when the panel is not
	/// skipped on load, and it is resolved through the instruments provider. With loadAll false, it
	/// comes from the live data context. Every other case gives a null contract, and
	/// CreatePanelItems filters those out.
	/// </summary>
	private ContractPanelItem CreatePanelItem(IPanelViewModel panel, bool loadAll)
	{
		if (panel != null)
		{
			if (!panel.SkipOnLoad
				&& panel.LastSettings?.Parameter is IContractSettings { ContractIdentifier: { } contractIdentifier }
				&& loadAll)
			{
				return new ContractPanelItem(instrumentsProvider.TryGetContractById(contractIdentifier), panel);
			}

			if (panel.DataContext is IContractHolder holder && !loadAll)
				return new ContractPanelItem(holder.Contract, panel);
		}

		return new ContractPanelItem(null, panel!);
	}

	/// <summary>
	/// Only Add and Remove change the handler subscriptions, but every collection change, Reset
	/// included, marks the contract list for a refresh.
	/// </summary>
	private void OnPanelsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				SubscribeToDataContexts(e.NewItems?.OfType<IPanelViewModel>() ?? Enumerable.Empty<IPanelViewModel>());
				break;
			case NotifyCollectionChangedAction.Remove:
				UnsubscribeFromDataContexts(e.OldItems?.OfType<IPanelViewModel>() ?? Enumerable.Empty<IPanelViewModel>());
				break;
		}

		lastEventTime = DateTime.Now;
	}

	private void UnsubscribeFromDataContexts(IEnumerable<IPanelViewModel> items)
	{
		foreach (var dataContext in items.Select(d => d.DataContext).OfType<INotifyPropertyChanged>())
			dataContext.PropertyChanged -= OnPanelDataContextPropertyChanged;
	}

	private void SubscribeToDataContexts(IEnumerable<IPanelViewModel> items)
	{
		foreach (var dataContext in items.Select(d => d.DataContext).OfType<INotifyPropertyChanged>())
			dataContext.PropertyChanged += OnPanelDataContextPropertyChanged;
	}

	private void OnSpeedIndexChanged()
	{
		replayDataFeed.Speed = ReplayExtensions.LookupValue(SpeedIndex);
	}

	/// <summary>
	/// On disconnect, the cancellation source and any pending disconnect are dropped and the player
	/// is forced to Stopped, so the next connection starts with a history load.
	/// </summary>
	private void OnIsConnectedChanged()
	{
		if (!IsConnected)
		{
			previousState = ReplayPlayerStates.LoadingModules;
			disconnectTcs = null;
			replayCoreCTS?.Dispose();
			replayCoreCTS = null;
			CurrentState = ReplayPlayerStates.Stopped;
		}
		else
		{
			Interlocked.Exchange(ref timeZonesChangedFlag, 1);
		}

		// After a connection change the taskbar shows Play and Stop and hides Pause;
		// UpdateTaskButtons refines this once the state changes.
		ShowPlayTaskButton = ShowStopTaskButton = true;
		ShowPauseTaskButton = false;
		_amplitudeService.ReplayActivated(IsConnected);
		DisplayTitle = GetDisplayTitle();
		workspacesManager.ReplayIsConnected = IsConnected;
		RaiseCommandsCanExecuteChanged();
	}

	private void OnProgressChanged()
	{
		var taskBarButtonService = TaskBarButtonService;
		if (taskBarButtonService != null)
			taskBarButtonService.ProgressValue = Progress / 100d;
	}

	/// <summary>
	/// While connected, Play is offered in Stopped and Pause, and Pause is offered in every other
	/// state, including Starting and the loading states.
	/// </summary>
	private void UpdateTaskButtons()
	{
		if (!IsConnected)
			return;

		var state = CurrentState;
		ShowPlayTaskButton = state == ReplayPlayerStates.Stopped || state == ReplayPlayerStates.Pause;
		ShowPauseTaskButton = state != ReplayPlayerStates.Stopped && state != ReplayPlayerStates.Pause;
	}

	private void OnCurrentStateChanged()
	{
		var taskBarButtonService = TaskBarButtonService;
		if (taskBarButtonService != null)
		{
			taskBarButtonService.ProgressState = CurrentState switch
			{
				ReplayPlayerStates.LoadingModules or ReplayPlayerStates.LoadingHistory => TaskbarItemProgressState.Indeterminate,
				ReplayPlayerStates.Pause => TaskbarItemProgressState.Paused,
				ReplayPlayerStates.Stopped => TaskbarItemProgressState.None,
				_ => TaskbarItemProgressState.Normal
			};
		}

		if (CurrentState == ReplayPlayerStates.Stopped)
		{
			// Reaching Stopped lets a waiting OnConnectDisconnectReplayCommand go on, and it
			// clears the workspace's list of replayed contracts that LoadHistoryAsync filled.
			disconnectTcs?.TrySetResult(true);
			workspacesManager.ReplayContracts.Clear();
			ResetReplayStep();
		}

		UpdateTaskButtons();
		DisplayTitle = GetDisplayTitle();
		workspacesManager.ReplayState = CurrentState;
		RaiseCommandsCanExecuteChanged();
	}

	private string GetDisplayTitle()
	{
		// The state name is added only while the replay feed is connected, so a disconnected
		// player shows just the plain replay title.
		if (((IDataFeedConnector)replayDataFeed).IsConnected)
			return Strings.Replay + EmbeddedStringLoader.Lookup(1805327433) + ReplayExtensions.ToDisplayName(CurrentState);

		return Strings.Replay;
	}

	private void OnCultureChanged()
	{
		DisplayTitle = GetDisplayTitle();
		PanelTitle = Strings.Replay;
		UpdateDisabledMessage();
	}

	private void RaiseCommandsCanExecuteChanged()
	{
		PlayPauseCommand.RaiseCanExecuteChanged();
		StopCommand.RaiseCanExecuteChanged();
		LoadDataCommand.RaiseCanExecuteChanged();
		LoadDataForModuleCommand?.RaiseCanExecuteChanged();
		SetLastToDateCommand.RaiseCanExecuteChanged();
		SetLastPeriodCommand.RaiseCanExecuteChanged();
		SelectAllContractCommand.RaiseCanExecuteChanged();
		ClearAllContractsCommand.RaiseCanExecuteChanged();
		OpenChartCommand.RaiseCanExecuteChanged();
		OpenSmartDomCommand.RaiseCanExecuteChanged();
		OpenSmartTapeCommand.RaiseCanExecuteChanged();
		OpenBidAskTapeCommand.RaiseCanExecuteChanged();
		OpenAllPriceCommand.RaiseCanExecuteChanged();
	}

	/// <summary>
	/// OnDisconnected, OnConnected, OnReplayStateChanged and OnReplayStepChanged only store values;
	/// OnEventRaised applies them to the bound properties.
	/// </summary>
	void OnDisconnected()
	{
		isReplayStarted = false;
	}

	void OnConnected()
	{
		isReplayStarted = true;
	}

	void OnReplayStateChanged(ReplayStates replay)
	{
		replayState = replay;
	}

	void OnReplayStepChanged(ReplaySteps replayStep, int stepIndex)
	{
		replayStepIndex = stepIndex;
	}

	void OnFromDateChanged()
	{
		// A new start date makes any history already loaded out of date, so the next start loads
		// history again.
		previousState = ReplayPlayerStates.LoadingModules;
		ClearError(nameof(FromDate));
		// Changing one date can make the other date valid again, so its error is cleared when it
		// now passes validation.
		var toValidationResult = ValidateToDate(ToDate);
		if (toValidationResult != null && toValidationResult.IsValid)
			ClearError(nameof(ToDate));
	}

	void OnToDateChanged()
	{
		// Keeps the period within MaxPeriodDays by moving FromDate forward. For example, with a
		// limit of 7 days, From on day 1 and To on day 10, days is 9 - 7 = 2, so From becomes day
		// 3.
		var days = (ToDate - FromDate).TotalDays - MaxPeriodDays;
		if (days > 0.0)
			FromDate = FromDate.AddDays(days);

		ClearError(nameof(ToDate));
		var fromValidationResult = ValidateFromDate(FromDate);
		if (fromValidationResult != null && fromValidationResult.IsValid)
			ClearError(nameof(FromDate));
	}

	private async Task InitializeConnectorsAsync()
	{
		// Only feeds connected at this moment are remembered, and these are the ones
		// DisconnectReplayAsync reconnects later.
		otherDataFeeds = connectorManager.GetConnectors().Where(d => d.IsConnected).ToArray();
		await DataFeedConnectorExtensions.DisconnectAllAsync(otherDataFeeds, null);
		await DataFeedConnectorExtensions.ConnectAsync(replayDataFeed, null);
	}

	private async Task DisconnectReplayAsync(CancellationToken cancellationToken)
	{
		// Before disconnecting, modules are reloaded with no replay period for every listed
		// contract; if that fails or is cancelled, the replay feed stays connected.
		if (ContractsSource.Any() && !await LoadModulesAsync(null, null, ContractsSource, cancellationToken))
			return;

		await DataFeedConnectorExtensions.DisconnectAsync(replayDataFeed, null);

		if (otherDataFeeds != null)
			DataFeedConnectorExtensions.DisconnectAndConnectAllAsync(otherDataFeeds, null);
	}

	/// <summary>
	/// Configures the feed's period and market data type and loads history only when from has a
	/// value. A missing to value means now. The module load runs in every case, and success means
	/// replayCoreCTS was not cancelled during it; previousState becomes LoadingHistory to tell
	/// StartReplayAsync that loading is done.
	/// </summary>
	private async Task<bool> LoadModulesAsync(DateTime? from, DateTime? to, IEnumerable<ContractViewModel> contracts, CancellationToken cancellationToken)
	{
		try
		{
			var contractItems = contracts.ToArray();

			if (from.HasValue)
			{
				replayDataFeed.From = from.Value;
				replayDataFeed.To = to ?? DateTime.Now;
				replayDataFeed.MarketDataType = SelectedMarketDataType.GetValueOrDefault();

				if (!await LoadHistoryAsync(contractItems, cancellationToken))
					return false;
			}

			previousState = ReplayPlayerStates.LoadingModules;
			CurrentState = ReplayPlayerStates.LoadingModules;
			RaiseCommandsCanExecuteChanged();

			var contractKeys = contractItems.Select(d => new ContractKey(d.Contract)).ToArray();
			// The from value is passed through as is, so on the disconnect path the module load
			// gets null.
			await replayHistoryProvider.LoadHistoryAsync(from, new ItemSequence(contractKeys), cancellationToken);

			previousState = ReplayPlayerStates.LoadingHistory;
			return replayCoreCTS?.IsCancellationRequested != true;
		}
		catch (OperationCanceledException)
		{
			this.LogInfo(EmbeddedStringLoader.Lookup(1805260941));
			return false;
		}
		catch (Exception exception)
		{
			this.LogError(EmbeddedStringLoader.Lookup(1805261168), exception, true);
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.FailedLoadModulesDataMessage, Strings.Replay, MessageBoxButton.OK, MessageBoxImage.Error, EmbeddedStringLoader.Lookup(1805337803));
			return false;
		}
	}

	private void OnSelectedContractChanged()
	{
		LoadDataForModuleCommand?.RaiseCanExecuteChanged();
	}

	private void ResetReplayStep()
	{
		replayStepIndex = 0;
	}

	/// <summary>
	/// Publishes the checked contracts as the workspace's replay contracts, loads their history,
	/// and stores on each row its inactive periods. A row gets null when its contract has no
	/// inactive period.
	/// </summary>
	private async Task<bool> LoadHistoryAsync(IEnumerable<ContractViewModel> contracts, CancellationToken cancellationToken)
	{
		try
		{
			var contractKeys = contracts.Where(d => d.IsChecked).Select(d => new ContractKey(d.Contract)).ToArray();

			var replayContracts = workspacesManager.ReplayContracts;
			replayContracts.Clear();
			Utils.Common.Collections.CollectionExtensions.AddRange(replayContracts, contractKeys.Select(d => d.Contract));

			CurrentState = ReplayPlayerStates.LoadingHistory;
			var history = await replayDataFeed.LoadHistoryAsync(new ItemSequence(contractKeys), cancellationToken);

			var emptyPeriods = history.GetItems()
				.Select(d => new { d.Contract, EmptyPeriods = d.GetLines().Where(period => !period.IsActive).ToArray() })
				.Where(d => d.EmptyPeriods.Any())
				.ToDictionary(d => d.Contract, d => d.EmptyPeriods);

			foreach (var contractViewModel in ContractsSource)
				contractViewModel.EmptyPeriods = emptyPeriods.TryGetValue(contractViewModel.Contract, out var periods) ? periods : null;

			return true;
		}
		catch (OperationCanceledException)
		{
			return false;
		}
		catch (Exception exception)
		{
			this.LogError(EmbeddedStringLoader.Lookup(1805260978), exception, true);
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.FailedLoadHistoryDataMessage, Strings.Replay, MessageBoxButton.OK, MessageBoxImage.Error, EmbeddedStringLoader.Lookup(1805337803));
			return false;
		}
	}

	/// <summary>
	/// Runs the checks selected by the skip flags, stores each error on its property or on the
	/// instruments key, and shows one dialog: a single message as it is, or several combined by
	/// FormatErrors. Identical messages are merged because errors is a set.
	/// </summary>
	public bool ValidateReplayParameters(object? parameter, bool skipFromDate, bool skipToDate, bool skipModules, bool skipInstruments)
	{
		var errors = new HashSet<object>();

		var historyDepth = MaxHistoryDepth;
		if (historyDepth.HasValue && !skipToDate)
		{
			// Depth is counted from yesterday. For example, with a limit of 7 and today as day 20,
			// From on day 12 gives 19 - 12 = 7 days, which fails, while From on day 13 gives 6
			// days, which passes.
			var depth = DateTime.Now.Date.AddDays(-1) - FromDate.Date;
			if (depth.TotalDays >= historyDepth.Value)
			{
				var message = GetHistoryDepthMessage();
				errors.Add(EmbeddedStringLoader.Lookup(1805261768) + message + EmbeddedStringLoader.Lookup(1805261782));
				AddError(nameof(FromDate), new[] { message });
			}
		}

		if (!skipInstruments && MaxAvailableInstruments < ContractsSource.Count(d => d.IsChecked))
		{
			var message = GetAvailableInstrumentsMessage();
			errors.Add(EmbeddedStringLoader.Lookup(1805261768) + message + EmbeddedStringLoader.Lookup(1805261782));
			AddError(EmbeddedStringLoader.Lookup(1805261814), new[] { message });
		}

		if (!skipFromDate)
		{
			var fromValidationResult = ValidateFromDate(FromDate);
			if (fromValidationResult != null && !fromValidationResult.IsValid && fromValidationResult.ErrorContent is { } errorContent)
			{
				errors.Add(errorContent);
				SetError(nameof(FromDate), new[] { errorContent });
			}
		}

		if (!skipToDate)
		{
			var toValidationResult = ValidateToDate(ToDate);
			if (toValidationResult != null && !toValidationResult.IsValid && toValidationResult.ErrorContent is { } errorContent)
			{
				errors.Add(errorContent);
				AddError(nameof(ToDate), new[] { $"{errorContent}" });
			}
		}

		if (!skipModules && !ContractsSource.Any())
		{
			var message = Strings.NoOpenModulesInWorkspaceMessage;
			errors.Add(message);
			AddError(EmbeddedStringLoader.Lookup(1805261814), new[] { message });
		}

		if (!skipInstruments && ContractsSource.All(d => !d.IsChecked))
		{
			var message = Strings.BeforeReplayStartMustBeSelectInstrumentsMessage;
			errors.Add(message);
			AddError(EmbeddedStringLoader.Lookup(1805261814), new[] { message });
		}

		if (errors.Count == 0)
			return true;

		var text = errors.Count > 1 ? FormatErrors(errors) : errors.First().ToString();
		ReplayInfoMessage = new MessageDialogInfo(MessageBoxImage.Error, text, parameter);
		return false;
	}

	private string FormatErrors(IEnumerable<object> errors)
	{
		var stringBuilder = new StringBuilder(EmbeddedStringLoader.Lookup(1805261789));
		foreach (var error in errors)
			stringBuilder.AppendFormat(EmbeddedStringLoader.Lookup(1805261736), error);

		stringBuilder.Append(EmbeddedStringLoader.Lookup(1805261759));
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Splits the active workspace's panels by whether their contract is checked: true gives the
	/// open list and false gives the closed list. Panels without a contract are filtered out before
	/// grouping, so the null key never occurs.
	/// </summary>
	private (string[] OpenPanels, string[] ClosedPanels) GetPanelsStatistics()
	{
		var selectedContracts = new HashSet<Contract>(ContractsSource.Where(d => d.IsChecked).Select(d => d.Contract));

		var dict = CreatePanelItems(workspacesManager.ActiveWorkspace?.ActualPanelsSource ?? Enumerable.Empty<IPanelViewModel>(), false)
			.GroupBy(d => d.Contract != null ? selectedContracts.Contains(d.Contract) : (bool?)null)
			.ToDictionary(d => d.Key, d => d.Select(item => $"{ResourceHelpers.GetPanelTitle(item.Panel)}{EmbeddedStringLoader.Lookup(1805320608)}{item.Contract}{EmbeddedStringLoader.Lookup(1805320950)}").ToArray());

		if (!dict.TryGetValue(true, out var openPanels))
			openPanels = Array.Empty<string>();

		if (!dict.TryGetValue(false, out var closedPanels))
			closedPanels = Array.Empty<string>();

		return (openPanels, closedPanels);
	}

	/// <summary>
	/// Runs a full replay: validation, a statistics event, a history load when previousState calls
	/// for one, and then play. The finally block returns to Stopped whether the run finishes, is
	/// cancelled through StopCommand or fails, and this also completes any pending disconnect.
	/// </summary>
	private async Task StartReplayAsync(object? parameter, CancellationToken cancellationToken)
	{
		try
		{
			if (!ValidateReplayParameters(parameter, false, false, false, false))
				return;

			ResetReplayStep();

			var (openPanels, closedPanels) = GetPanelsStatistics();
			_amplitudeService.ReplayStartClicked(new ReplayStartClickedData(FromDate, ToDate, openPanels, closedPanels));

			if (previousState == ReplayPlayerStates.LoadingModules
				&& !await LoadModulesAsync(GetFromDateUtc(), GetToDateUtc(), ContractsSource.Where(d => d.IsChecked), cancellationToken))
				return;

			// The flag is reset before playing, so the next start after this run loads history
			// again.
			previousState = ReplayPlayerStates.LoadingModules;
			CurrentState = ReplayPlayerStates.Play;
			await replayDataFeed.StartAsync(cancellationToken);
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception exception)
		{
			this.LogError(EmbeddedStringLoader.Lookup(1805261168), exception, true);
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.FailedStartReplayMessage, Strings.Replay, MessageBoxButton.OK, MessageBoxImage.Error, EmbeddedStringLoader.Lookup(1805337803));
		}
		finally
		{
			CurrentState = ReplayPlayerStates.Stopped;
		}
	}

	private async Task ContinueReplayAsync()
	{
		try
		{
			// Starting and Pausing are transitional states; OnEventRaised replaces them once the
			// feed reports the state it reached.
			CurrentState = ReplayPlayerStates.Starting;
			await replayDataFeed.ContinueAsync();
		}
		catch (Exception exception)
		{
			this.LogError(EmbeddedStringLoader.Lookup(1805261009), exception, true);
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.FailedReplayContinueMessage, Strings.Replay, MessageBoxButton.OK, MessageBoxImage.Error, EmbeddedStringLoader.Lookup(1805337803));
		}
	}

	private async Task PauseReplayAsync()
	{
		try
		{
			CurrentState = ReplayPlayerStates.Pausing;
			await replayDataFeed.PauseAsync();
		}
		catch (Exception exception)
		{
			this.LogError(EmbeddedStringLoader.Lookup(1805261134), exception, true);
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.FailedStopReplayMessage, Strings.Replay, MessageBoxButton.OK, MessageBoxImage.Error, EmbeddedStringLoader.Lookup(1805337803));
		}
	}

	/// <summary>
	/// The market data type sets both the maximum and the default period length, so earlier date
	/// errors no longer apply and are cleared. The statistics event is skipped when the type is
	/// restored from settings.
	/// </summary>
	private void OnSelectedMarketDataTypeChanged(bool trackStatistics)
	{
		var historyWindow = ReplayExtensions.ToHistoryWindow(SelectedMarketDataType.GetValueOrDefault());
		MaxPeriodDays = historyWindow.GetFirst();
		DefaultPeriodDays = historyWindow.GetSecond();
		ClearError(nameof(ToDate));
		ClearError(nameof(FromDate));

		SelectedMarketDataTypeDescription = SelectedMarketDataType switch
		{
			ReplayMarketDataTypes.TradesAndDepths => EmbeddedStringLoader.Lookup(1805261707),
			ReplayMarketDataTypes.TradesAndGeneratedBestPrices => EmbeddedStringLoader.Lookup(1805259850),
			_ => string.Empty
		};

		if (trackStatistics && SelectedMarketDataType is { } marketDataType)
			_amplitudeService.ReplaySetMarketDataType($"{marketDataType}");
	}

	/// <summary>
	/// Expired accounts cannot replay the current day: the limit is the start of yesterday in UTC,
	/// converted to the selected time zone. Every other account gets today.
	/// </summary>
	public DateTime MaxDate
	{
		get
		{
			if (!AccountInfoExtensions.IsExpired(accountInfoProvider))
				return DateTime.Today;

			return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow.Date.AddDays(-1), SelectedTimeZone);
		}
	}

	/// <summary>
	/// Order errors are checked first, then the upper date limit, and the period length last.
	/// </summary>
	private ValidationResult ValidateToDate(DateTime to)
	{
		if (to < FromDate)
			return new ValidationResult(false, Strings.ToDateLessFromDateErrorMesage);

		if (to > MaxDate)
		{
			return new ValidationResult(false, AccountInfoExtensions.IsExpired(accountInfoProvider)
				? Strings.CurrentSessionNotAvailableValidationMessage.Put(MaxDate)
				: Strings.DataOnlyUpToFormat.Put(MaxDate));
		}

		return ValidatePeriod();
	}

	private ValidationResult ValidateFromDate(DateTime from)
	{
		if (from > ToDate)
			return new ValidationResult(false, Strings.FromDateGreaterToDataMessage);

		if (from > MaxDate)
			return new ValidationResult(false, Strings.DataOnlyUpToFormat.Put(MaxDate));

		return ValidatePeriod();
	}

	private ValidationResult ValidatePeriod()
	{
		// The cast to Enum assumes a market data type is selected whenever the period is too long.
		if ((ToDate - FromDate).TotalDays > MaxPeriodDays)
			return new ValidationResult(false, Strings.MaxReplayPeriodErrorMessage.Put(Utils.Common.ReflectionExtensions.GetDisplayName((Enum)SelectedMarketDataType!), MaxPeriodDays));

		return ValidationResult.ValidResult;
	}

	public ClosingResponse RequestClose(CloseReason reason)
	{
		return new ClosingResponse();
	}

	/// <summary>
	/// Handlers are detached only when the panel itself is closed; any other close reason keeps the
	/// subscriptions in place.
	/// </summary>
	public void OnClose(CloseReason reason)
	{
		if (reason != CloseReason.ClosePanel)
			return;

		if (panels != null)
			panels.CollectionChanged -= OnPanelsCollectionChanged;

		workspacesManager.ActiveWorkspaceLoaded -= OnActiveWorkspaceLoaded;
		((IDataFeedConnector)replayDataFeed).Connected -= OnConnected;
		((IDataFeedConnector)replayDataFeed).Disconnected -= OnDisconnected;
		replayDataFeed.RemoveStepHandler(OnReplayStepChanged);
		replayDataFeed.RemoveStateChangedHandler(OnReplayStateChanged);
		((IDataFeedConnector)dataFeed).PositionsChanged -= OnPositionsChanged;
		((IDataFeedConnector)dataFeed).NewOrders -= OnNewOrders;
		((IDataFeedConnector)dataFeed).OrderChanged -= OnOrderChanged;
		localization.CultureChanged -= OnCultureChanged;
	}

	/// <summary>
	/// Periodic sync point that copies the feed state into bound properties. Loading states are
	/// owned by this class's own async flow, so they are not overwritten; Started keeps Pausing
	/// until the feed reports Paused.
	/// </summary>
	public void OnEventRaised(object sender, EventArgs e)
	{
		IsConnected = isReplayStarted;
		Progress = replayStepIndex;

		if (CurrentState is ReplayPlayerStates.LoadingModules or ReplayPlayerStates.LoadingHistory)
			return;

		CurrentState = replayState switch
		{
			ReplayStates.Started => CurrentState == ReplayPlayerStates.Pausing ? ReplayPlayerStates.Pausing : ReplayPlayerStates.Play,
			ReplayStates.Paused => ReplayPlayerStates.Pause,
			_ => ReplayPlayerStates.Stopped
		};

		RefreshContracts();

		// The disabled message lists open positions and orders, so it is rebuilt only while
		// disconnected and after a portfolio event.
		if (!IsConnected && isPortfolioChanged)
		{
			isPortfolioChanged = false;
			UpdateDisabledMessage();
		}

		// Limits and time zones depend on the account and the checked contracts, so they are
		// refreshed on each event while connected.
		if (IsConnected)
		{
			UpdateLimitations();
			UpdateTimeZones();
		}
	}

	/// <summary>
	/// Counts positions with non-zero volume and active orders, and wraps each count in the shared
	/// list format; when neither count is above zero, the message is empty and the method returns
	/// false.
	/// </summary>
	private bool TryGetOpenPortfolioMessage(out string message)
	{
		var hasOpenElements = false;
		var stringBuilder = new StringBuilder(EmbeddedStringLoader.Lookup(1805261789));

		var openPositionsCount = ((IDataFeedConnector)dataFeed).Positions.Count(d => d.Volume != 0);
		if (openPositionsCount > 0)
		{
			stringBuilder.AppendFormat(EmbeddedStringLoader.Lookup(1805261736), Strings.OpenPositionsCountFormat.Put(openPositionsCount));
			hasOpenElements = true;
		}

		var openOrdersCount = ((IDataFeedConnector)dataFeed).Orders.Count(d => d.State == OrderStates.Active);
		if (openOrdersCount > 0)
		{
			stringBuilder.AppendFormat(EmbeddedStringLoader.Lookup(1805261736), Strings.OpenOrdersCountFormat.Put(openOrdersCount));
			hasOpenElements = true;
		}

		message = hasOpenElements ? stringBuilder.Append(EmbeddedStringLoader.Lookup(1805261759)).ToString() : string.Empty;
		return hasOpenElements;
	}

	private void UpdateDisabledMessage()
	{
		var hasOpenElements = TryGetOpenPortfolioMessage(out var message);
		var openData = string.IsNullOrEmpty(message) ? EmbeddedStringLoader.Lookup(1805260007) : message;

		// Demo-type levels get their own text with the portfolio details. Full access gets a
		// detailed message only when something is open, and the plain disconnected message
		// otherwise.
		DisabledMessage = GetAccessLevel() switch
		{
			ReplayAccessLevel.ExpiredDemo => Strings.ReplayDisabledExpiredDemoMesage.Put(openData),
			ReplayAccessLevel.Demo => Strings.ReplayDisabledDemoMesage.Put(openData),
			ReplayAccessLevel.ExtendedDemo => Strings.ReplayDisabledExtendedDemoMessage.Put(openData),
			_ => hasOpenElements
				? Strings.ReplayDisabledWithDetailsMessage.Put(message)
				: Strings.ReplayDisconnectedMessage
		};
	}

	/// <summary>
	/// Restores saved settings. Dates default to yesterday through today, and they are written to
	/// the fields so that the period clamp in OnToDateChanged does not run. The market data type is
	/// set the same way so that no statistics event is sent. FindSystemTimeZoneById throws for an
	/// id unknown to the system.
	/// </summary>
	public void ParameterOnChanged(ParameterSource source, ReplayPlayerSettings settings)
	{
		var yesterday = DateTime.Today.AddDays(-1);
		fromDate = settings.FromDate ?? yesterday;
		toDate = settings.ToDate ?? yesterday.AddDays(1);

		var timeZoneId = settings.SelectedTimeZone;
		SelectedTimeZone = timeZoneId != null ? TimeZoneInfo.FindSystemTimeZoneById(timeZoneId) : TimeZoneInfo.Utc;

		// A saved selection larger than the current instrument limit is dropped entirely instead
		// of being truncated.
		if (settings.SelectedContracts.Length > MaxAvailableInstruments)
			settings.SelectedContracts = Array.Empty<ContractIdentifier>();

		RaisePropertiesChanged(nameof(FromDate), nameof(ToDate));
		SpeedIndex = ReplayExtensions.IndexInLookup(settings.Speed);
		selectedMarketDataType = settings.MarketDataType;
		RaisePropertyChanged(nameof(SelectedMarketDataType));
		OnSelectedMarketDataTypeChanged(false);
		selectedContractIds = new HashSet<ContractIdentifier>(settings.SelectedContracts);
		GridControlStoreSettingsExtensions.RestoreGridControl(this, settings.GridLayout ?? string.Empty);
	}

	public ReplayPlayerSettings GetParameter(ParameterTargets target)
	{
		return GridControlStoreSettingsExtensions.SaveGridControl<ReplayPlayerSettings>(this, CreateSettings);
	}

	public GridControl? GridControl
	{
		get => gridControl;
		set => gridControl = value;
	}

	public string? GridControlSettings
	{
		get => gridControlSettings;
		set => SetValue(ref gridControlSettings, value);
	}

	public string? DisplayTitle
	{
		get => displayTitle;
		set => SetValue(ref displayTitle, value);
	}

	public object? PanelTitle
	{
		get => panelTitle;
		set => SetValue(ref panelTitle, value);
	}

	public IAsyncCommand ConnectDisconnectReplayCommand => connectDisconnectReplayCommand;

	private bool CanOnConnectDisconnectReplayCommand()
	{
		return true;
	}

	/// <summary>
	/// When a replay or load is running, it is cancelled first, and the command waits on
	/// disconnectTcs until CurrentState reaches Stopped. Only then does it adopt the command's own
	/// cancellation source and toggle the connection.
	/// </summary>
	private async Task OnConnectDisconnectReplayCommand()
	{
		if (CurrentState != ReplayPlayerStates.Stopped && replayCoreCTS?.IsCancellationRequested == false)
		{
			disconnectTcs = new TaskCompletionSource<bool>();
			replayCoreCTS.Cancel();
			await disconnectTcs.Task;
		}

		replayCoreCTS = ConnectDisconnectReplayCommand.CancellationTokenSource;

		if (IsConnected)
			await DisconnectReplayAsync(replayCoreCTS.Token);
		else
			await InitializeConnectorsAsync();
	}

	public IDelegateCommand PlayPauseCommand => playPauseCommand;

	private bool CanOnPlayPauseDisconnectReplayCommand(object? parameter)
	{
		if (IsConnected)
			return CurrentState is ReplayPlayerStates.Stopped or ReplayPlayerStates.Pause or ReplayPlayerStates.Play;

		return false;
	}

	/// <summary>
	/// From Stopped, the start is not awaited, so the command returns at once while the replay runs
	/// under a new cancellation source that StopCommand can cancel.
	/// </summary>
	private async Task OnPlayPauseDisconnectReplayCommand(object? parameter)
	{
		switch (CurrentState)
		{
			case ReplayPlayerStates.Stopped:
				replayCoreCTS = new CancellationTokenSource();
				_ = StartReplayAsync(parameter, replayCoreCTS.Token);
				break;
			case ReplayPlayerStates.Pause:
				await ContinueReplayAsync();
				break;
			case ReplayPlayerStates.Play:
				await PauseReplayAsync();
				break;
		}
	}

	public IDelegateCommand StopCommand => stopCommand;

	/// <summary>
	/// Stop stays disabled once cancellation has been requested, until the state returns to
	/// Stopped.
	/// </summary>
	private bool CanOnStopReplayCommand()
	{
		if (IsConnected && CurrentState != ReplayPlayerStates.Stopped)
			return replayCoreCTS?.IsCancellationRequested != true;

		return false;
	}

	private void OnStopReplayCommand()
	{
		replayCoreCTS?.Cancel();
	}

	public IAsyncCommand LoadDataCommand => loadDataCommand;

	private bool CanOnLoadDataCommand(object? parameter)
	{
		return IsConnected && CurrentState == ReplayPlayerStates.Stopped;
	}

	/// <summary>
	/// Loads history and modules for the checked contracts without playing. On success
	/// previousState is LoadingHistory, so the next start skips the load. Portfolio reset runs only
	/// when the feed supports it.
	/// </summary>
	private async Task OnLoadDataCommand(object? parameter)
	{
		if (!ValidateReplayParameters(parameter, false, false, false, false))
			return;

		replayCoreCTS = new CancellationTokenSource();
		await LoadModulesAsync(GetFromDateUtc(), GetToDateUtc(), ContractsSource.Where(d => d.IsChecked), replayCoreCTS.Token);

		if (replayDataFeed is ISupportResetPortfolio resetPortfolio)
			await resetPortfolio.ResetPortfolio(null);

		CurrentState = ReplayPlayerStates.Stopped;
	}

	public IAsyncCommand? LoadDataForModuleCommand => loadDataForModuleCommand;

	private bool CanOnLoadDataForModuleCommand(object? parameter)
	{
		if (SelectedContract != null)
			return CurrentState == ReplayPlayerStates.Stopped;

		return false;
	}

	private async Task OnLoadDataForModuleCommand(object? parameter)
	{
		// The instrument checks are skipped because only the selected row is loaded, whatever its
		// check state.
		if (!ValidateReplayParameters(parameter, false, false, false, true))
			return;

		replayCoreCTS = new CancellationTokenSource();
		await LoadModulesAsync(GetFromDateUtc(), GetToDateUtc(), new[] { SelectedContract! }, replayCoreCTS.Token);

		if (replayDataFeed is ISupportResetPortfolio resetPortfolio)
			await resetPortfolio.ResetPortfolio(null);

		CurrentState = ReplayPlayerStates.Stopped;
	}

	public IDelegateCommand SetLastToDateCommand => setLastToDateCommand;

	private bool CanOnSetLastToDateCommand()
	{
		if (IsConnected)
			return CurrentState == ReplayPlayerStates.Stopped;

		return false;
	}

	/// <summary>
	/// Sets ToDate to the earlier of MaxDate and FromDate plus MaxPeriodDays. For example, with a
	/// limit of 7 and MaxDate 3 days after From, ToDate becomes MaxDate.
	/// </summary>
	private void OnSetLastToDateCommand()
	{
		ClearError(nameof(ToDate));
		ClearError(nameof(FromDate));
		var maxDate = MaxDate;
		var x = FromDate.AddDays(MaxPeriodDays);
		ToDate = maxDate < x ? maxDate : x;
	}

	public IDelegateCommand SetLastPeriodCommand => setLastPeriodCommand;

	private bool CanOnSetLastPeriodCommand()
	{
		if (IsConnected)
			return CurrentState == ReplayPlayerStates.Stopped;

		return false;
	}

	private void OnSetLastPeriodCommand()
	{
		// Selects the last one-day window that ends at MaxDate; FromDate is set first, so the
		// check in OnToDateChanged sees the new start.
		var maxDate = MaxDate;
		FromDate = maxDate.AddDays(-1);
		ToDate = maxDate;
	}

	public IDelegateCommand SelectAllContractCommand => selectAllContractCommand;

	private bool CanOnSelectAllContractCommand()
	{
		return CurrentState == ReplayPlayerStates.Stopped;
	}

	/// <summary>
	/// Goes through the IsCheckedAll setter, so the instrument limit in ApplyCheckedAll still
	/// applies.
	/// </summary>
	private void OnSelectAllContractCommand()
	{
		IsCheckedAll = true;
	}

	public IDelegateCommand ClearAllContractsCommand => clearAllContractsCommand;

	private bool CanOnClearAllContractsCommand()
	{
		return CurrentState == ReplayPlayerStates.Stopped;
	}

	private void OnClearAllContractsCommand()
	{
		IsCheckedAll = false;
	}

	public IDelegateCommand OpenChartCommand => openChartCommand;

	private bool CanOnOpenChartCommand()
	{
		return ReplayExtensions.IsStopped(CurrentState);
	}

	private void OnOpenChartCommand()
	{
		ShowViewModelExtension.ShowPanelViewModel<ChartPanelViewModel2>(this, null, null, new PanelParameter
		{
			CenterByPanel = centeredPanel
		});
	}

	public IDelegateCommand OpenSmartDomCommand => openSmartDomCommand;

	private bool CanOnOpenSmartDomCommand()
	{
		return ReplayExtensions.IsStopped(CurrentState);
	}

	private void OnOpenSmartDomCommand()
	{
		ShowViewModelExtension.ShowPanelViewModel<SmartDomViewModel>(this, null, null, new PanelParameter
		{
			CenterByPanel = centeredPanel
		});
	}

	public IDelegateCommand OpenSmartTapeCommand => openSmartTapeCommand;

	private bool CanOnOpenSmartTapeCommand()
	{
		return ReplayExtensions.IsStopped(CurrentState);
	}

	private void OnOpenSmartTapeCommand()
	{
		ShowViewModelExtension.ShowPanelViewModel<SmartTapeViewModel>(this, null, null, new PanelParameter
		{
			CenterByPanel = centeredPanel
		});
	}

	public IDelegateCommand OpenBidAskTapeCommand => openBidAskTapeCommand;

	private bool CanOnOpenBidAskTapeCommand()
	{
		return ReplayExtensions.IsStopped(CurrentState);
	}

	private void OnOpenBidAskTapeCommand()
	{
		ShowViewModelExtension.ShowPanelViewModel<BidAskTapeViewModel>(this, null, null, new PanelParameter
		{
			CenterByPanel = centeredPanel
		});
	}

	public IDelegateCommand OpenAllPriceCommand => openAllPriceCommand;

	private bool CanOnOpenAllPriceCommand()
	{
		return ReplayExtensions.IsStopped(CurrentState);
	}

	private void OnOpenAllPriceCommand()
	{
		ShowViewModelExtension.ShowPanelViewModel<AllPricesViewModel>(this, null, null, new PanelParameter
		{
			CenterByPanel = centeredPanel
		});
	}

	public IDelegateCommand SelectTimeZoneCommand => selectTimeZoneCommand;

	private void OnSelectTimeZoneCommand(TimeZoneInfo tz)
	{
		SelectedTimeZone = tz;
	}

	public IDelegateCommand UpSpeedCommand => upSpeedCommand;

	private bool CanOnUpSpeedCommand()
	{
		return IsConnected;
	}

	private void OnUpSpeedCommand()
	{
		// The upper bound is the last valid index, SpeedValuesCount - 1.
		SpeedIndex = Math.Min(SpeedIndex + 1, SpeedValuesCount - 1);
	}

	public IDelegateCommand DownSpeedCommand => downSpeedCommand;

	private bool CanOnDownSpeedCommand()
	{
		return IsConnected;
	}

	private void OnDownSpeedCommand()
	{
		// The lower bound is index 0, so pressing down at the slowest speed has no effect.
		SpeedIndex = Math.Max(SpeedIndex - 1, 0);
	}

	/// <summary>
	/// Window count is the number of panels showing the contract. The check state is null when no
	/// saved selection is pending, which tells RefreshContracts to keep the row's current state.
	/// </summary>
	private WindowCountCheckPair<int, bool?> GetContractState(IGrouping<Contract, ContractPanelItem> group)
	{
		var windowsCount = group.Count();
		var selectedContractIds = this.selectedContractIds;
		bool? isChecked = selectedContractIds != null ? selectedContractIds.Contains(group.Key.Identifier) : null;
		return new WindowCountCheckPair<int, bool?>(windowsCount, isChecked);
	}

	/// <summary>
	/// Saves the speed as a value, not as an index, together with the time zone id and the
	/// identifiers of the checked contracts; ParameterOnChanged reverses this.
	/// </summary>
	private ReplayPlayerSettings CreateSettings(string gridLayout)
	{
		return new ReplayPlayerSettings
		{
			Speed = ReplayExtensions.LookupValue(SpeedIndex),
			SelectedTimeZone = SelectedTimeZone.Id,
			FromDate = FromDate,
			ToDate = ToDate,
			MarketDataType = SelectedMarketDataType.GetValueOrDefault(),
			GridLayout = gridLayout,
			SelectedContracts = ContractsSource.Where(d => d.IsChecked).Select(d => d.Contract.Identifier).ToArray()
		};
	}

	/// <summary>
	/// Pairs a panel with the contract it shows; a null contract marks a panel that takes no part
	/// in replay.
	/// </summary>
	private sealed record ContractPanelItem(Contract? Contract, IPanelViewModel Panel);

	/// <summary>
	/// Levels are ordered from most to least restricted.
	/// </summary>
	private enum ReplayAccessLevel
	{
		ExpiredDemo = 0,
		Demo = 1,
		ExtendedDemo = 2,
		Full = 3
	}
}
