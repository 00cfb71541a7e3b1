/*
 * Builds the main docking window's view model: the constructor rejects null for most injected
 * services, copies them into readonly fields, subscribes handlers to workspace loading,
 * connection, data-update and contract events, creates three timers, and then builds the bound
 * commands in InitializeCommands. The commands pass their work to handler methods on this partial
 * class, and their can-execute predicates decide when each is enabled. Fields assigned in the
 * constructor are then read by those handlers and command actions, so the constructor's order of
 * assignments, subscriptions and command creation is what makes them usable. Culture and theme
 * changes pass through small guards at the end before reaching SelectedCulture and ChangeTheme.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Core;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Connectors;
using BRARIVIA.Platform.ViewModels.AutoUpdates;
using BRARIVIA.SystemStatistics.Amplitude;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Settings;
using Utils.Xaml.Localization;
using LocalizationProvider = Utils.Xaml.Localization.LocalizationProvider;
using Timer = System.Timers.Timer;

namespace ChartPanels;

internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>, IPOCOViewModel
{
	/// <summary>
	/// Four-part version threshold kept under the Windows 8 name; being static readonly, it is
	/// built once per process and shared by every instance.
	/// </summary>
	private static readonly Version Windows8Version = new Version(6, 2, 9200, 0);

	/// <summary>
	/// Backing field for ChangeCultureCommand; the private setter means only this class assigns it,
	/// which InitializeCommands does once.
	/// </summary>
	private DevExpress.Mvvm.ICommand<CultureInfo> changeCultureCommand;

	private ICommand changeThemeCommand;

	private IDelegateCommand showSmartDomCommand;

	private IDelegateCommand chartCommandField;

	private ICommand chartTemplateCommandField;

	private ICommand chartSnapshotCommandField;

	private ICommand aboutCommand;

	private IDelegateCommand showLogsCommand;

	private IDelegateCommand allPricesCommandField;

	private ICommand showAlertsCommand;

	private ICommand changeLayoutCommandField;

	private ICommand hotKeysCommandField;

	private ICommand screenshotCommandField;

	private ICommand platformNewsCommandField;

	private ICommand showPositionsCommand;

	private ICommand aboutCommandField;

	private ICommand logsCommandField;

	private ICommand exchangesSettingsCommand;

	private ICommand alertsCommandField;

	private ICommand connectToServerCommand;

	private ICommand ordersCommandField;

	private ICommand commonSettingsCommand;

	private ICommand commissionsCommand;

	private ICommand bidAskTapeCommand;

	private ICommand portfoliosCommandField;

	private IDelegateCommand statisticsCommandField;

	private ICommand reloadIndicatorsCommand;

	private ICommand exchangesSettingsCommand2;

	private ICommand showChartCommand;

	private ICommand disconnectFromServerCommand;

	private ICommand connectToServerCommand2;

	private ICommand commonSettingsCommand2;

	private IDelegateCommand commissionsCommand2;

	private IDelegateCommand bidAskTapeCommand2;

	private ICommand showPositionsByTemplateCommand;

	private IDelegateCommand requestNewFunctionCommand;

	private ICommand reloadIndicatorsCommand2;

	private ICommand reloadStrategiesCommand;

	private ICommand requestNewFunctionCommand2;

	private ICommand quickStartClickedCommand;

	private ICommand disableAlertNotificationCommand;

	private ICommand disableAlertSoundCommand;

	private ICommand nextLayoutCommand;

	private ICommand disableAlertNotificationCommand2;

	private ICommand disableAlertSoundCommand2;

	private ICommand nextLayoutCommand2;

	private ICommand previousLayoutCommand;

	private ICommand disableEnableMarketReplayCommand;

	private ICommand downSpeedMarketReplayCommand;

	private ICommand smartTapeCommand;

	private ICommand allPricesCommand;

	private ICommand downSpeedMarketReplayCommand2;

	/// <summary>
	/// UI-thread timer whose tick calls ActivePanelsOnAfterActivated; created disabled in the
	/// constructor.
	/// </summary>
	private readonly DispatcherTimer refreshTimer;

	private readonly IMessenger messenger;

	private readonly IAccountInfoProvider accountInfoProvider;

	private readonly IServerConnector serverConnector;

	private readonly IInstrumentsProvider instrumentsProvider;

	private readonly IServerSettingsProvider connectorsProvider;

	private readonly IDataFeedSession sessionStarter;

	/// <summary>
	/// Holds the ISoundPlayer passed in as soundPlayer, not the constructor argument named
	/// notificationService.
	/// </summary>
	private readonly ISoundPlayer notificationService;

	/// <summary>
	/// Holds the IDialogService2 passed in as notificationService.
	/// </summary>
	private readonly IDialogService2 notificationService2;

	private readonly LocalizationProvider localizationProvider;

	private readonly Logger logger;

	private readonly SettingsGroup settingsGroup;

	private readonly IConnectorManager layoutWatcher;

	private readonly IEnumerable<IHotKeyGroup> openPanels;

	private readonly TimeFrameViewModel timeFrameViewModel;

	private readonly IDrawingObjectStore workspaceFactory;

	private readonly OldWorkspaceLoader chartEvents;

	/// <summary>
	/// Thread-pool timer that raises OnRefreshTimerElapsed; any UI work in that handler has to go
	/// through a dispatcher.
	/// </summary>
	private readonly Timer backgroundTimer;

	private readonly PlatformSettings platformSettings;

	private readonly HistoryMarketDataSource contractResolver;

	private readonly MarketDepthGate connectionMonitor;

	private readonly IStrategyCollection layoutProvider;

	private readonly IServerSession connectionWatcher;

	private readonly DataUpdater dataUpdater;

	private readonly ContractWatcher contractWatcher;

	private readonly IDataStorage alertsLinker;

	private readonly IAmplitudeService amplitudeService;

	private readonly VolumeSelectorViewModel2 dialogService;

	private readonly ICurrentDockLayoutManagerService dockLayoutManager;

	private readonly DispatcherTimer notificationTimer;

	/// <summary>
	/// Maps each culture offered by the localization provider to its menu item, keyed by the
	/// CultureInfo instance.
	/// </summary>
	private readonly IDictionary<CultureInfo, CultureMenuItem> cultureItems;

	private ISinglePanelViewModel pendingPanel;

	/// <summary>
	/// Initialised when the instance is constructed, so it records roughly when the view model was
	/// created.
	/// </summary>
	private DateTime createdAt = DateTime.Now;

	private bool hasChangedIndicators;

	private bool hasChangedStrategies;

	private string serverAddress;

	private string serverName;

	private bool isAutoUpdateEnabled;

	private bool isDataFeedConnected;

	private string connectionText;

	private AutoUpdaterViewModel autoUpdater;

	private CultureInfo selectedCulture;

	private string applicationThemeName;

	private bool isWin8Notification;

	private bool availableBalloonNotification;

	private ISinglePanelViewModel layoutsPanel;

	private ISinglePanelViewModel alertsPanel;

	private ISinglePanelViewModel ordersPanel;

	private ISinglePanelViewModel myTradesPanel;

	private ISinglePanelViewModel chartPanel;

	private ISinglePanelViewModel alertsPanel2;

	private ISinglePanelViewModel newsPanel;

	private ISinglePanelViewModel portfoliosPanel;

	private ISinglePanelViewModel portfoliosPanel2;

	private bool isSkipLoadingPanels;

	private bool isReplayMode;

	private int startupStep;

	private bool allowChangeTheme;

	private bool isShowingLogs;

	private CultureMenuItem cultureResource;

	private ISinglePanelViewModel replayPlayerPanel;

	private bool isStatisticsShown;

	private bool allowChangeInstruments = true;

	private string lastSupportText;

	private string lastLayoutName;

	private readonly WorkspaceSession session;

	private readonly HostAppConfig appConfig;

	private readonly LicenseViewModel licenseInfo;

	/// <summary>
	/// Array copied from the connectors provider once in the constructor; servers the provider
	/// gains later are not in it.
	/// </summary>
	private readonly ServerItem[] serverItems;

	private readonly FavoriteChartTemplatesViewModel favoritesChartTemplates;

	private readonly FavoriteTemplatesViewModel activationService;

	private readonly IEnumerable<string> connectionNames;

	private ConnectionMenuViewModel applicationMenu;

	/// <summary>
	/// Computed once in the constructor from the pricing-window date and account state; readonly,
	/// so it does not change for the life of the instance.
	/// </summary>
	private readonly bool showPricingDialog;

	/// <summary>
	/// True only if the account reports the secondary feature at construction time; later account
	/// changes do not update it.
	/// </summary>
	private readonly bool allowReplay;

	private readonly IWorkspaceHotKeys globalHotKeys;

	/// <summary>
	/// Bound command whose action is ChangeCulture; a CultureInfo arrives as the command parameter.
	/// </summary>
	public DevExpress.Mvvm.ICommand<CultureInfo> ChangeCultureCommand
	{
		get
		{
			return changeCultureCommand;
		}
		private set
		{
			changeCultureCommand = value;
		}
	}

	public ICommand ChangeThemeCommand
	{
		get
		{
			return changeThemeCommand;
		}
		private set
		{
			changeThemeCommand = value;
		}
	}

	public IDelegateCommand ShowSmartDOMCommand
	{
		get
		{
			return showSmartDomCommand;
		}
		private set
		{
			showSmartDomCommand = value;
		}
	}

	/// <summary>
	/// The base constructor runs first with the messenger, localization provider, session,
	/// factories and workspace provider. Every null check below then runs before any field is
	/// stored, so a missing dependency throws ArgumentNullException before any handler is
	/// subscribed. messenger, localizationProvider, session, the two factories, logger,
	/// settingsGroup, timeFrameViewModel, workspaceProvider and workspaceHotKeys are not checked
	/// here.
	/// </summary>
	public MainViewModel(IMessenger messenger, IAccountInfoProvider accountInfoProvider, IServerConnector serverConnector, IInstrumentsProvider instrumentsProvider, IServerSettingsProvider connectorsProvider, HostAppConfig appConfig, IDataFeedSession sessionStarter, ISoundPlayer soundPlayer, IDialogService2 notificationService, LocalizationProvider localizationProvider, WorkspaceSession session, IPanelViewModelFactory panelFactory, IWorkspaceViewModelFactory workspaceViewModelFactory, Logger logger, SettingsGroup settingsGroup, IConnectorManager layoutWatcher, IConnectorSettingsCollection connectorSettings, IEnumerable<IHotKeyGroup> hotKeyGroups, TimeFrameViewModel timeFrameViewModel, AutoUpdaterViewModel autoUpdater, IDrawingObjectStore drawingObjectStore, IWorkspaceProvider workspaceProvider, OldWorkspaceLoader workspaceLoader, PlatformSettings platformSettings, HistoryMarketDataSource chartInputHandler, LicenseViewModel licenseInfo, MarketDepthGate marketDepthGate, IStrategyCollection strategies, IServerSession serverSession, DataUpdater dataUpdater, ContractWatcher contractWatcher, ISecurityProvider securityProvider, IDataStorage dataStorage, FavoriteChartTemplatesViewModel favoriteChartTemplates, FavoriteTemplatesViewModel favoriteTemplates, ConnectionMenuViewModel applicationMenu, IAmplitudeService amplitudeService, VolumeSelectorViewModel2 volumeSelector, ICurrentDockLayoutManagerService dockLayoutManager, IWorkspaceHotKeys workspaceHotKeys)
		: base(messenger, localizationProvider, session, panelFactory, workspaceViewModelFactory, workspaceProvider)
	{
		// Each check passes a parameter name fetched through EmbeddedStringLoader.Lookup as the
		// exception argument.
		if (accountInfoProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266698));
		}
		if (serverConnector == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266705));
		}
		if (instrumentsProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266716));
		}
		if (connectorsProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266923));
		}
		if (appConfig == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266934));
		}
		if (sessionStarter == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266941));
		}
		if (soundPlayer == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266888));
		}
		if (notificationService == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266903));
		}
		if (layoutWatcher == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266850));
		}
		if (connectorSettings == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266857));
		}
		if (hotKeyGroups == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266868));
		}
		if (autoUpdater == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266819));
		}
		if (drawingObjectStore == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266830));
		}
		if (workspaceLoader == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266837));
		}
		if (platformSettings == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264992));
		}
		if (chartInputHandler == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805265007));
		}
		if (licenseInfo == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805265018));
		}
		if (marketDepthGate == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264961));
		}
		if (strategies == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264972));
		}
		if (serverSession == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264987));
		}
		if (dataUpdater == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264934));
		}
		if (contractWatcher == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264941));
		}
		if (securityProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264952));
		}
		if (favoriteChartTemplates == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264903));
		}
		if (favoriteTemplates == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264914));
		}
		if (applicationMenu == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805264921));
		}
		if (amplitudeService == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805265124));
		}
		if (volumeSelector == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805265139));
		}
		if (dockLayoutManager == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805265150));
		}
		if (dataStorage == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805265093));
		}
		// Chooses the notification style: if IsWindows8OrHigher returns true,
		// AvailableBalloonNotification becomes false and IsWin8Notification true. If it returns
		// false, balloon notifications are available and IsWin8Notification keeps its default
		// value.
		bool shouldUseSimpleNotification = IsWindows8OrHigher();
		AvailableBalloonNotification = !shouldUseSimpleNotification;
		if (shouldUseSimpleNotification)
		{
			IsWin8Notification = true;
		}
		// Stores the dependencies; several land in fields with different names, for example
		// chartInputHandler in contractResolver and strategies in layoutProvider, so handlers must
		// be read by field, not by parameter name.
		this.messenger = messenger;
		this.accountInfoProvider = accountInfoProvider;
		this.serverConnector = serverConnector;
		this.instrumentsProvider = instrumentsProvider;
		this.connectorsProvider = connectorsProvider;
		this.sessionStarter = sessionStarter;
		this.notificationService = soundPlayer;
		notificationService2 = notificationService;
		this.localizationProvider = localizationProvider;
		this.session = session;
		this.logger = logger;
		this.settingsGroup = settingsGroup;
		this.layoutWatcher = layoutWatcher;
		openPanels = hotKeyGroups;
		this.timeFrameViewModel = timeFrameViewModel;
		workspaceFactory = drawingObjectStore;
		chartEvents = workspaceLoader;
		this.platformSettings = platformSettings;
		contractResolver = chartInputHandler;
		connectionMonitor = marketDepthGate;
		layoutProvider = strategies;
		connectionWatcher = serverSession;
		this.dataUpdater = dataUpdater;
		this.contractWatcher = contractWatcher;
		favoritesChartTemplates = favoriteChartTemplates;
		activationService = favoriteTemplates;
		alertsLinker = dataStorage;
		this.amplitudeService = amplitudeService;
		dialogService = volumeSelector;
		this.dockLayoutManager = dockLayoutManager;
		this.licenseInfo = licenseInfo;
		this.appConfig = appConfig;
		// SetParentViewModel attaches the auto-updater to this view model as its parent, and the
		// returned instance is what the AutoUpdater property keeps.
		AutoUpdater = POCOViewModelExtensions.SetParentViewModel(autoUpdater, this);
		base.LoggerName = EmbeddedStringLoader.Lookup(1805265104);
		// GetServers is enumerated once here, after connectorsProvider is assigned;
		// ConnectToServerCommand later works from this snapshot.
		serverItems = this.connectorsProvider.GetServers().ToArray();
		// ApplicationMenu gets this view model as its parent in the same way as AutoUpdater.
		ApplicationMenu = POCOViewModelExtensions.SetParentViewModel(applicationMenu, this);
		globalHotKeys = workspaceHotKeys;
		// Interval of 10 ms with AutoReset, so once enabled Elapsed fires repeatedly. It starts
		// disabled and does nothing until Enabled is set elsewhere.
		backgroundTimer = new Timer(10.0)
		{
			AutoReset = true,
			Enabled = false
		};
		backgroundTimer.Elapsed += OnRefreshTimerElapsed;
		// Workspace loading brackets services: HandleStopServices runs when a load starts and
		// HandleStartServices when it finishes, while OnLayoutChanged reacts to an applied layout.
		chartEvents.AddLayoutAppliedHandler(OnLayoutChanged);
		chartEvents.AddLoadStartedHandler(HandleStopServices);
		chartEvents.AddLoadFinishedHandler(HandleStartServices);
		((IDataFeedHost)this.sessionStarter).AddConnectionStateListener(OnTradingCoreStateChanged);
		connectionMonitor.AddEnabledChanged(SetDXFeedLogoVisible);
		this.serverConnector.StateChanged += OnServerStateChanged;
		this.serverConnector.NewSystemMessage += OnSystemMessage;
		// LoadReplayContracts runs when the server session reports it has stopped.
		connectionWatcher.AddStoppedHandler(LoadReplayContracts);
		// The Loaded events of the data updater and contract watcher set the changed-indicators
		// and changed-strategies markers; the reload commands are built later in
		// InitializeCommands.
		this.dataUpdater.Loaded += MarkIndicatorsChanged;
		this.contractWatcher.Loaded += MarkStrategiesChanged;
		// PauseUpdates is subscribed to the security provider's NewContract event. The provider
		// itself is not kept in a field, so this subscription is its only use here.
		securityProvider.NewContract += PauseUpdates;
		// Runs after the server connector handlers are attached and serverItems is filled, so the
		// initial server info is read from a fully prepared state.
		UpdateServerInfo();
		// ToDictionary throws ArgumentException if the provider lists the same CultureInfo twice,
		// so cultures must be distinct. An empty culture list yields an empty map.
		cultureItems = this.localizationProvider.Cultures.ToDictionary((CultureInfo culture) => culture, (CultureInfo culture) => new CultureMenuItem(culture));
		// OnConnectionPropertyChanged listens to this object's own PropertyChanged, so any
		// property set after this line also reaches it.
		base.PropertyChanged += OnConnectionPropertyChanged;
		// Runs ActivePanelsOnAfterActivated every 100 ms on the application dispatcher once enabled. It
		// starts disabled, so nothing fires until something sets IsEnabled. Application.Current
		// must exist when this constructor runs.
		refreshTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100.0), DispatcherPriority.Normal, ActivePanelsOnAfterActivated, Application.Current.Dispatcher)
		{
			IsEnabled = false
		};
		// Ticks at ApplicationIdle priority, so DispatchTimerTick waits behind input and
		// rendering work and 500 ms is a lower bound between ticks rather than an exact period.
		notificationTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(500.0), DispatcherPriority.ApplicationIdle, DispatchTimerTick, Application.Current.Dispatcher)
		{
			IsEnabled = false
		};
		// Account names are loaded before InitializeCommands, so the command predicates can rely
		// on this field being set.
		connectionNames = LoadAccountNames(accountInfoProvider);
		// Commands are created here, before allowReplay and showPricingDialog are assigned; a
		// command that reads either field before construction finishes sees false.
		InitializeCommands();
		// True when at least one connector setting has market data enabled; an empty settings
		// collection gives false.
		bool anyConnector = connectorSettings.Settings.Any((IConnectorSettings d) => d.IsMarketDataEnabled);
		allowReplay = AccountInfoExtensions.HasSecondaryFeature(this.accountInfoProvider);
		DateTime now = DateTime.Now;
		DateTime? shownPricingWindowDate = this.platformSettings.ShownPricingWindowDate;
		// All four conditions must hold: more than seven days since the stored date, default
		// account group, expired account, and a market-data connector. With no stored date the
		// fallback is ten days back, so the gap is just over 10 and the first condition passes.
		// With a date three days ago the gap is 3, which fails it.
		showPricingDialog = (now - (shownPricingWindowDate ?? DateTime.Now.AddDays(-10.0))).TotalDays > 7.0 && AccountInfoExtensions.IsDefaultGroup(this.accountInfoProvider) && AccountInfoExtensions.IsExpired(this.accountInfoProvider) && anyConnector;
		// Session handlers are attached last, after commands and timers exist, so a
		// workspace-loaded event can use them.
		Session.ActiveWorkspaceLoaded += HandleWorkspaceChanged;
		Session.PropertyChanged += OnSessionPropertyChanged;
	}

	/// <summary>
	/// Creates every command object once. The asynchronous ones are screenshot, connect and theme;
	/// the rest are delegate commands, and where a predicate is given its result decides whether
	/// the bound control is enabled.
	/// </summary>
	private void InitializeCommands()
	{
		MakeScreenshotCommand = new AsyncCommand(MakeScreenshotAsync);
		PlatformNewsCommand = new DelegateCommand(OpenPlatformNews);
		SupportsCommand = new DelegateCommand(OpenSupport);
		AboutCommand = new DelegateCommand(ShowAbout);
		ShowLogsCommand = new DelegateCommand(ShowLogsPanel);
		ShowNewsCommand = new DelegateCommand(ShowNewsPanel);
		ShowAlertsCommand = new DelegateCommand(ShowAlertsPanel);
		ShowLayoutsCommand = new DelegateCommand(ShowLayoutsPanel);
		ShowOrdersCommand = new DelegateCommand(ShowOrdersPanel);
		ShowMyTradesCommand = new DelegateCommand(ShowMyTradesPanel);
		ShowPortfoliosCommand = new DelegateCommand(ShowPortfoliosPanel);
		ShowPositionsCommand = new DelegateCommand(ShowPositionsPanel);
		ShowStatisticsCommand = new DelegateCommand(ShowStatisticsPanel);
		// Toggles the strategies panel, passing a key fetched through EmbeddedStringLoader.Lookup.
		ShowStrategiesCommand = new DelegateCommand(delegate
		{
			ToggleSinglePanel(StrategiesPanel, EmbeddedStringLoader.Lookup(1805345885));
		});
		ExchangesSettingsCommand = new DelegateCommand(OpenExchangesSettings);
		// Disconnect is only enabled while IsOnline reports the server connector as online.
		DisconnectFromServerCommand = new DelegateCommand(DisconnectFromServer, () => AccountInfoExtensions.IsOnline(serverConnector));
		// Takes the chosen ServerItem as its parameter, and CanConnectToServer decides per item
		// whether connecting is allowed.
		ConnectToServerCommand = new AsyncCommand<ServerItem>(ConnectToServerAsync, CanConnectToServer);
		TimeZoneSettingsCommand = new DelegateCommand(delegate
		{
			// The dialog service is resolved by key each time the command runs, not cached in the
			// constructor.
			DialogExtensions2.ShowTimeZoneSettings(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this);
		});
		CommonSettingsCommand = new DelegateCommand(EditCommonSettings);
		CommissionsCommand = new DelegateCommand(OpenCommissions);
		BidAskTapeCommand = new DelegateCommand(ShowBidAskTapePanel, CanOpenBidAskTape);
		ShowSkipLoadingPanelsCommand = new DelegateCommand(ExecuteSkipLoadingPanels, CanShowSkipLoadingPanels);
		WatchlistCommand = new DelegateCommand(ShowWatchlistPanel, CanOpenWatchlist);
		ReloadIndicatorsCommand = new DelegateCommand(ReloadIndicators);
		ReloadStrategiesCommand = new DelegateCommand(ReloadStrategies);
		ShowChartCommand = new DelegateCommand(OpenChartTemplatePanel, CanShowChartByTemplate);
		ShowChartByTemplateCommand = new DelegateCommand<string>(ApplyChartTemplate);
		ShowChartBySnapshotCommand = new DelegateCommand<string>(ApplyChartSnapshot);
		ChangeThemeCommand = new AsyncCommand<string>(ChangeTheme, CanChangeTheme);
		HotKeysSettingsCommand = new DelegateCommand(ShowHotKeysSettings);
		// A null layout parameter disables the command, so SetCurrentLayout always receives a
		// layout.
		ChangeLayoutCommand = new DelegateCommand<LayoutViewModel>(SetCurrentLayout, (LayoutViewModel layout) => layout != null);
		SoundsSettingsCommand = new DelegateCommand(ShowSoundsSettings);
		ChangeCultureCommand = new DelegateCommand<CultureInfo>(ChangeCulture);
		ShowSmartDOMCommand = new DelegateCommand(OpenChartPanel, CanShowChart);
		ShowConnectionsListCommand = new DelegateCommand(ConnectPlatform);
		SmartTapeCommand = new DelegateCommand(OpenAllPricesPanel, CanSmartTape);
		AllPricesCommand = new DelegateCommand(OpenSoundsPanel, CanShowAllPrices);
		// An empty, null or whitespace template name disables the command before
		// ApplyPositionsTemplate can run.
		ShowPositionsByTemplateCommand = new DelegateCommand<string>(ApplyPositionsTemplate, (string template) => !string.IsNullOrWhiteSpace(template));
		RequestNewFunctionCommand = new DelegateCommand(OpenNewFunctionRequest, CanReloadIndicators);
		WriteToSupportEmailCommand = new DelegateCommand(SendSupportEmail, () => true);
		// TryRegisterProtocol is tried first, and the link opens through NetworkHelper only when
		// it returns false. Any exception is caught and logged, so a failure here does not escape
		// the command.
		WriteToSupportTelegramCommand = new DelegateCommand(delegate
		{
			try
			{
				string link = Strings.SupportTelegram;
				if (!TryRegisterProtocol(link))
				{
					NetworkHelper.OpenLink(link, true);
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805265752), ex, true);
			}
		}, CanWriteToSupportTelegram);
		ShowReplayCommand = new DelegateCommand(ShowReplayPanel, () => true);
		QuickStartClickedCommand = new DelegateCommand(OpenQuickStart, CanQuickStart);
		DisableAlertNotificationCommand = new DelegateCommand(delegate
		{
			// If AlertsPanel's DataContext is not an AlertsListViewModel, nothing happens;
			// otherwise the notification flag flips, true to false and back. AlertsPanel itself
			// must be non-null or the property access throws.
			if (AlertsPanel.DataContext is AlertsListViewModel alerts)
			{
				alerts.IsEnabledNotification = !alerts.IsEnabledNotification;
			}
		}, CanDisableAlertNotification);
		DisableAlertSoundCommand = new DelegateCommand(ToggleAlertSounds, CanDisableAlertSound);
		NextLayoutCommand = new DelegateCommand(SwitchToNextLayout, CanNextLayout);
		PreviousLayoutCommand = new DelegateCommand(delegate
		{
			if (LayoutsPanel.DataContext is LayoutsListViewModel layouts)
			{
				// Runs the layouts list's own PreviousCommand with a null parameter; nothing
				// happens if the panel's DataContext is another type.
				CommandExtensions.TryExecute(layouts.PreviousCommand, null);
			}
		}, CanPreviousLayout);
		DisableEnableMarketReplayCommand = new DelegateCommand(ConnectDisconnectReplay, () => true);
		StopReplayCommand = new DelegateCommand(ExecuteStopReplay, CanExecuteStopReplay);
		StartPauseReplayCommand = new DelegateCommand(delegate
		{
			if (ReplayPlayerPanel.DataContext is ReplayPlayerViewModel player)
			{
				// Passes play/pause to the replay player's own command; a DataContext of any other
				// type makes the command do nothing.
				CommandExtensions.TryExecute(player.PlayPauseCommand, null);
			}
		}, () => true);
		UpSpeedMarketReplayCommand = new DelegateCommand(ExecuteUpSpeedReplay, CanExecuteUpSpeedReplay);
		DownSpeedMarketReplayCommand = new DelegateCommand(ExecuteDownSpeedReplay, () => true);
	}

	/// <summary>
	/// Rejects null instead of ignoring it, so invoking the command without a parameter throws. A
	/// valid culture is only assigned to SelectedCulture, and the property setter carries out the
	/// change.
	/// </summary>
	private void ChangeCulture(CultureInfo culture)
	{
		if (culture == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805265062));
		}
		SelectedCulture = culture;
	}

	/// <summary>
	/// Null, empty and whitespace names such as a single space give false and keep ChangeTheme from
	/// running; any other string enables the command.
	/// </summary>
	private bool CanChangeTheme(string theme)
	{
		return !StringExtensions.IsNullOrWhiteSpace(theme);
	}
}
