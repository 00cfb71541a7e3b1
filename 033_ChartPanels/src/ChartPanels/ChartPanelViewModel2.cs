/*
 * Implements the view model for a chart panel. It connects a ChartViewModel core, a chart trader,
 * data-visibility tracking, hot keys and a title provider, and exposes commands for drawing tools,
 * trading, navigation, templates and layout. The parameterless constructor creates all the command
 * fields and pairs each action with its can-execute predicate where one is given. The public
 * constructor chains to it, checks its dependencies, creates Core and the objects that read it,
 * then subscribes to engine, visibility and hot-key events, and builds the title provider last.
 * Whether the instrument and indicator commands can run depends on IsMenuEnabled,
 * DataVisibleBehavior.IsDataVisible and, for instrument changes, the title provider's
 * AllowChangeInstrument flag.
 */
#nullable enable

namespace ChartPanels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Input;
    using OBVENO.DataFeedsCore;
    using OBVENO.Strategies.Chart;
    using OBVENO.Types;
    using DevExpress.Mvvm;
    using BRARIVIA.Controls.Chart;
    using BRARIVIA.Core.Models;
    using BRARIVIA.Core.Server;
    using BRARIVIA.Docking.ViewModels;
    using BRARIVIA.Docking.ViewModels.Panels;
    using BRARIVIA.Platform.Settings.Charting;
    using BRARIVIA.Platform.Settings.Common;
    using BRARIVIA.SystemStatistics.Amplitude;
    using Utils.Common;
    using Utils.Common.Serialization;
    using Utils.Common.Settings;

    [Guid("CB68DF44-B53A-481C-A451-6357F6DE6932")]
    internal sealed partial class ChartPanelViewModel2 : LazyContentPanelViewModelBase<ChartSettings>,
        IWithDisplayTitle,
        IWithPanelTitle,
        IContractHolder,
        IGroupChangedListener,
        IVisibleChangeListener,
        IPortfolioSelector,
        IEventListener,
        IChangeNotifier,
        IBooleanSetter,
        ISecuritySubscriber,
        IStartable,
        IContentVisibility
    {
        /// <summary>
        /// Command fields typed as IDelegateCommand are all assigned once in the parameterless
        /// constructor and never replaced, so a binding to one of their properties keeps the same
        /// instance for the life of the panel.
        /// </summary>
        private readonly IDelegateCommand changeInstrumentCommand;
        private readonly IDelegateCommand indicatorsCommand;
        private readonly IDelegateCommand chartStrategiesCommand;
        private readonly IDelegateCommand settingsCommand;
        private readonly IDelegateCommand pageUpCommand;
        private readonly IDelegateCommand pageDownCommand;
        private readonly IDelegateCommand sellMarketCommand;
        private readonly IDelegateCommand buyAskCommand;
        private readonly IDelegateCommand buyBidCommand;
        private readonly IDelegateCommand buyMarketCommand;
        private readonly IDelegateCommand sellAskCommand;
        private readonly IDelegateCommand sellBidCommand;
        private readonly IDelegateCommand cancelAsksCommand;
        private readonly IDelegateCommand cancelBidsCommand;
        private readonly IDelegateCommand cancelAllCommand;
        private readonly IDelegateCommand closePositionCommand;
        private readonly IDelegateCommand reverseCommand;
        private readonly IDelegateCommand closeAllCommand;
        private readonly IDelegateCommand pressTradingChartCommand;
        private readonly IDelegateCommand unpressTradingChartCommand;
        private readonly IDelegateCommand exportChartCommand;
        private readonly IDelegateCommand timeFramesSettingsCommand;
        private readonly IDelegateCommand labelCommand;
        private readonly IDelegateCommand globalHorizontalLineCommand;
        private readonly IDelegateCommand trendLineCommand;
        private readonly IDelegateCommand verticalLineCommand;
        private readonly IDelegateCommand horizontalLineCommand;
        private readonly IDelegateCommand horizontalRayCommand;
        private readonly IDelegateCommand fibonacciCommand;
        private readonly IDelegateCommand fibonacciExtensionsCommand;
        private readonly IDelegateCommand fiboFansCommand;
        private readonly IDelegateCommand drawingLongPositionCommand;
        private readonly IDelegateCommand drawingShortPositionCommand;
        private readonly IDelegateCommand angleCommand;
        private readonly IDelegateCommand rulerCommand;
        private readonly IDelegateCommand priceChannelCommand;
        private readonly IDelegateCommand triangleCommand;
        private readonly IDelegateCommand rectangleCommand;
        private readonly IDelegateCommand marketProfileCommand;
        private readonly IDelegateCommand fixedMarketProfileCommand;
        private readonly IDelegateCommand ellipseCommand;
        private readonly IDelegateCommand highlightYCommand;
        private readonly IDelegateCommand highlightXCommand;
        private readonly IDelegateCommand textCommand;
        private readonly IDelegateCommand rightLabelCommand;
        private readonly IDelegateCommand leftLabelCommand;
        private readonly IDelegateCommand dotAddCommandSource;
        private readonly IDelegateCommand diamondAddCommandSource;
        private readonly IDelegateCommand squareAddCommandSource;
        private readonly IDelegateCommand upArrowAddCommandSource;
        private readonly IDelegateCommand downArrowAddCommandSource;
        private readonly IDelegateCommand delSelectedCommandSource;
        private readonly IDelegateCommand deleteAllCommandSource;
        private readonly IDelegateCommand selectAllCommandSource;
        private readonly IDelegateCommand copyAllCommandSource;
        private readonly IDelegateCommand copySelectedCommandSource;
        private readonly IDelegateCommand pasteCommandSource;
        private readonly IDelegateCommand undoCommandSource;
        private readonly IDelegateCommand showObjectListCommandSource;
        private readonly IDelegateCommand screenShotCommandSource;
        private readonly IDelegateCommand chartTraderCommandSource;
        private readonly IDelegateCommand setTemplateCommandSource;
        private readonly IDelegateCommand setSnapshotCommandSource;
        private readonly IDelegateCommand reloadDataCommandSource;
        /// <summary>
        /// These fields are typed only as ICommand. Several of them are built without a can-execute
        /// predicate, which means they report themselves executable at all times. Those that take a
        /// parameter (OrderDraft, BarsType, PaintingMode) receive it straight from the binding.
        /// </summary>
        private readonly ICommand buyLimitCommandSource;
        private readonly ICommand sellLimitCommandSource;
        private readonly ICommand buyStopCommandSource;
        private readonly ICommand sellStopCommand;
        private readonly ICommand openLinkedSmartTapeCommand;
        private readonly ICommand openLinkedBidAskTapeCommand;
        private readonly ICommand setRealTimeLinkedModeCommand;
        private readonly ICommand setHistoricalLinkedModeCommand;
        private readonly ICommand openTemplatesCommand;
        private readonly ICommand showOrHidePanelsCommand;
        private readonly IDelegateCommand accountInfoCommand;
        private readonly ICommand setBarsTypeCommand;
        private readonly ICommand setPaintingModeCommand;
        private readonly IDelegateCommand fullscreenModeCommand;
        private readonly IDelegateCommand clusterZoomModeChangeCommand;
        private readonly IDelegateCommand pressClusterZoomModeCommand;
        private readonly IDelegateCommand unpressClusterZoomModeCommand;
        private readonly ICommand resetLayoutCommand;
        private readonly ICommand selectVolumeCommand;
        private readonly IDelegateCommand hideAllDrawingObjectsCommand;
        private readonly ICommand lockAllDrawingObjectsCommand;
        private readonly IDelegateCommand changeTradingLockCommand;
        private readonly IDelegateCommand cancelLimitOrdersCommand;
        private readonly IDelegateCommand cancelStopOrdersCommand;
        /// <summary>
        /// Holds the securityProvider constructor argument under a different name. It is kept for
        /// use elsewhere in the class and is not passed to Core.
        /// </summary>
        private readonly ISecurityProvider candleTypeProvider;
        /// <summary>
        /// Holds the same historySource instance that is also passed to the ChartViewModel
        /// constructor, so both refer to one data source.
        /// </summary>
        private readonly HistoryMarketDataSource instrumentResolver;
        private readonly IDataFeedSession dataFeedSession;
        private readonly IndicatorSerializationBinder serializationBinder;
        /// <summary>
        /// chartHotKeyService and hotKeyService, declared further down, are both assigned the same
        /// IHotKeyService argument in the public constructor.
        /// </summary>
        private readonly IHotKeyService chartHotKeyService;
        private readonly IChartStrategyManager chartStrategyManager;
        private readonly ContractWatcher contractWatcher;
        private readonly SettingsGroup settingsGroup;
        private readonly IAccountInfoProvider accountInfoProvider;
        private readonly ISerializer serializer;
        private readonly IAmplitudeService amplitudeService;
        private readonly PlatformSettings platformSettings;
        private readonly WorkspaceSession workspaceSession;
        /// <summary>
        /// Stays null until the final step of the public constructor. CanChangeInstrument treats
        /// null as "not allowed", so nothing can change the instrument while construction is still
        /// in progress.
        /// </summary>
        private readonly ReplayPanelViewModel? chartTitleProvider;
        /// <summary>
        /// Set from a fixed seven-entry list in the public constructor. The entries are ordered by
        /// period, not by enum value.
        /// </summary>
        private ObservableCollection<ValueViewModel<AllPriceInterval>> histogramIntervalOptions;
        private ObservableCollection<PortfolioViewModel>? portfolioItems;
        private ObservableCollection<IPanelViewModel> linkedPanels;
        private AllPriceInterval histogramIntervalValue;
        private IEnumerable<SyveFen.ChartPeriod> allowedChartPeriods;
        private ChartTraderViewModel chartTrader;
        private string timeFrameLabelText;
        /// <summary>
        /// Typed as object rather than string, so the panel title can hold any value the title
        /// interfaces accept.
        /// </summary>
        private object panelTitleValue;
        private Portfolio? selectedPortfolioValue;
        private PaintingMode paintingModeValue;
        private string displayTitleText;
        private InstrumentFeed? selectedInstrumentItem;
        private Contract? contractValue;
        private bool panelsHiddenFlag;
        private bool allowReloadDataFlag;
        private SyveFen.BarsType barsTypeValue;
        private bool chartTraderEnabledFlag;
        private TPlusLimits? selectedTPlusLimitValue;
        private bool menuEnabledFlag;
        private bool fullscreenModeFlag;
        private DateTime lastFullscreenChangeTime;
        private int? selectedVolumeIndexValue;
        private VolumeSelectorItemSettings[]? volumeSelectorItems;
        private bool stateFlag1;
        private bool stateFlag2;
        private bool stateFlag3;
        private int stateCounter1;
        private int stateCounter2;
        private int stateCounter3;
        private bool allowOpenLinkedWindowsFlag;
        private bool stateFlag4;
        private bool stateFlag5;
        /// <summary>
        /// Created right after Core because it takes this panel as an argument. Its
        /// VisibilityChanged event is subscribed to further down in the constructor.
        /// </summary>
        private readonly InstrumentDataViewModel dataVisibleBehavior;
        private readonly TimeFrameViewModel timeFrameViewModel;
        private readonly IHotKeys chartingHotKeys;
        private readonly IHotKeyService hotKeyService;
        private bool needLoadInstrument;
        private readonly FavoriteChartTemplatesViewModel chartViewSettings;
        private readonly PanelViewModel panelViewModel;
        private ChartViewModel chartCore;
        private IChartView? chartView;
        /// <summary>
        /// These three flags start out true. A freshly built panel therefore has its time frame,
        /// scale and content enabled or visible until something clears them.
        /// </summary>
        private bool timeFrameEnabledFlag = true;
        private bool scaleEnabledFlag = true;
        private bool contentVisibleState = true;

        /// <summary>
        /// Runs before the body of the public constructor because of the : this() chain. All
        /// commands therefore exist, including ChangeInstrumentCommand, before the title provider
        /// is given them. Only delegates are stored here, and no dependency is touched.
        /// </summary>
        private ChartPanelViewModel2()
        {
            labelCommand = new DelegateCommand(AddLabel, CanAddLabel);
            globalHorizontalLineCommand = new DelegateCommand(AddGlobalHorizontalLine, CanAddGlobalHorizontalLine);
            trendLineCommand = new DelegateCommand(AddTrendLine, CanAddTrendLine);
            verticalLineCommand = new DelegateCommand(AddVerticalLine, CanAddVerticalLine);
            horizontalLineCommand = new DelegateCommand(AddHorizontalLine, CanAddHorizontalLine);
            horizontalRayCommand = new DelegateCommand(AddHorizontalRay, CanAddHorizontalRay);
            fibonacciCommand = new DelegateCommand(AddFibonacci, CanAddFibonacci);
            fibonacciExtensionsCommand = new DelegateCommand(AddFibonacciExtensions, CanAddFibonacciExtensions);
            rulerCommand = new DelegateCommand(AddRuler, CanAddRuler);
            priceChannelCommand = new DelegateCommand(AddPriceChannel, CanAddPriceChannel);
            triangleCommand = new DelegateCommand(AddTriangle, CanAddTriangle);
            rectangleCommand = new DelegateCommand(AddRectangle, CanAddRectangle);
            marketProfileCommand = new DelegateCommand(AddMarketProfile, CanAddMarketProfile);
            fixedMarketProfileCommand = new DelegateCommand(AddFixedMarketProfile, CanAddFixedMarketProfile);
            ellipseCommand = new DelegateCommand(AddEllipse, CanAddEllipse);
            highlightYCommand = new DelegateCommand(AddHighlightY, CanAddHighlightY);
            highlightXCommand = new DelegateCommand(AddHighlightX, CanAddHighlightX);
            textCommand = new DelegateCommand(AddText, CanAddText);
            rightLabelCommand = new DelegateCommand(AddRightLabel, CanAddRightLabel);
            leftLabelCommand = new DelegateCommand(AddLeftLabel, CanAddLeftLabel);
            dotAddCommandSource = new DelegateCommand(AddDot, CanAddDot);
            diamondAddCommandSource = new DelegateCommand(AddDiamond, CanAddDiamond);
            squareAddCommandSource = new DelegateCommand(AddSquare, CanAddSquare);
            upArrowAddCommandSource = new DelegateCommand(AddUpArrow, CanAddUpArrow);
            downArrowAddCommandSource = new DelegateCommand(AddDownArrow, CanAddDownArrow);
            delSelectedCommandSource = new DelegateCommand(DeleteSelected, CanDeleteSelected);
            deleteAllCommandSource = new DelegateCommand(DeleteAll, CanDeleteAll);
            selectAllCommandSource = new DelegateCommand(SelectAll, CanSelectAll);
            copyAllCommandSource = new DelegateCommand(CopyAll, CanCopyAll);
            copySelectedCommandSource = new DelegateCommand(CopySelected, CanCopySelected);
            pasteCommandSource = new DelegateCommand(Paste, CanPaste);
            undoCommandSource = new DelegateCommand(Undo, CanUndo);
            showObjectListCommandSource = new DelegateCommand(ShowObjectList, CanShowObjectList);
            changeInstrumentCommand = new DelegateCommand(ShowSettingsDialog, CanChangeInstrument);
            // The indicators and chart-strategy commands are generic. Indicators take an untyped
            // object parameter, and chart strategies take a ChartStrategy from the command
            // parameter.
            indicatorsCommand = new DelegateCommand<object>(ShowIndicatorsDialog, CanShowIndicators);
            chartStrategiesCommand = new DelegateCommand<ChartStrategy>(ShowChartStrategiesDialog, CanExecuteChartStrategies);
            settingsCommand = new DelegateCommand(OpenSettings, CanExecuteSettings);
            pageUpCommand = new DelegateCommand(PageUp, CanExecutePageUp);
            pageDownCommand = new DelegateCommand(PageDown, CanExecutePageDown);
            sellMarketCommand = new DelegateCommand(SellMarket, CanExecuteSellMarket);
            buyAskCommand = new DelegateCommand(BuyAsk, CanExecuteBuyAsk);
            buyBidCommand = new DelegateCommand(BuyBid, CanExecuteBuyBid);
            buyMarketCommand = new DelegateCommand(BuyMarket, CanExecuteBuyMarket);
            sellAskCommand = new DelegateCommand(SellAsk, CanExecuteSellAsk);
            sellBidCommand = new DelegateCommand(SellBid, CanExecuteSellBid);
            cancelAsksCommand = new DelegateCommand(CancelAsks, CanExecuteCancelAsks);
            cancelBidsCommand = new DelegateCommand(CancelBids, CanExecuteCancelBids);
            cancelAllCommand = new DelegateCommand(CancelAll, CanExecuteCancelAll);
            closePositionCommand = new DelegateCommand(ClosePosition, CanExecuteClosePosition);
            reverseCommand = new DelegateCommand(Reverse, CanExecuteReverse);
            pressTradingChartCommand = new DelegateCommand(PressTradingChart, CanExecutePressTradingChart);
            unpressTradingChartCommand = new DelegateCommand(UnpressTradingChart, CanExecuteUnpressTradingChart);
            exportChartCommand = new DelegateCommand(ExportChart, CanExecuteExportChart);
            timeFramesSettingsCommand = new DelegateCommand(TimeFramesSettings, CanExecuteTimeFramesSettings);
            // Screenshots run through an AsyncCommand so the capture can be awaited. Its
            // availability uses GetMenuEnabled rather than a screenshot-specific check.
            screenShotCommandSource = new AsyncCommand(MakeScreenShotAsync, GetMenuEnabled);
            chartTraderCommandSource = new DelegateCommand(ToggleChartTrader, CanToggleChartTrader);
            // The template and snapshot commands take a string parameter and have no can-execute
            // predicate, so they can be invoked whether or not the menu is enabled.
            setTemplateCommandSource = new DelegateCommand<string>(LoadTemplate);
            setSnapshotCommandSource = new DelegateCommand<string>(LoadSnapshot);
            // Reload data and account info use CanChangeInstrument2 and CanChangeInstrument3, not
            // the CanChangeInstrument predicate used by ChangeInstrumentCommand, so their
            // availability is computed separately.
            reloadDataCommandSource = new DelegateCommand(ReloadData, CanChangeInstrument2);
            buyLimitCommandSource = new DelegateCommand<OrderDraft>(PlaceBuyLimit);
            sellLimitCommandSource = new DelegateCommand<OrderDraft>(PlaceSellLimit);
            buyStopCommandSource = new DelegateCommand<OrderDraft>(PlaceBuyStopOrder);
            sellStopCommand = new DelegateCommand<OrderDraft>(PlaceSellStopOrder);
            openLinkedSmartTapeCommand = new DelegateCommand(OpenLinkedSmartTape);
            openLinkedBidAskTapeCommand = new DelegateCommand(OpenLinkedBidAskTape);
            setRealTimeLinkedModeCommand = new DelegateCommand(SetRealTimeLinkedMode);
            setHistoricalLinkedModeCommand = new DelegateCommand(SetHistoricalLinkedMode);
            openTemplatesCommand = new DelegateCommand(OpenTemplates);
            showOrHidePanelsCommand = new DelegateCommand(TogglePanelsHidden);
            accountInfoCommand = new DelegateCommand(ShowAccountInfoDialog, CanChangeInstrument3);
            setBarsTypeCommand = new DelegateCommand<SyveFen.BarsType>(ApplyBarsType);
            setPaintingModeCommand = new DelegateCommand<PaintingMode>(ApplyPaintingMode);
            fiboFansCommand = new DelegateCommand(AddFiboFans, CanAddFiboFans);
            angleCommand = new DelegateCommand(AddAngle, CanAddAngle);
            drawingLongPositionCommand = new DelegateCommand(AddDrawingLongPosition, CanAddDrawingLongPosition);
            drawingShortPositionCommand = new DelegateCommand(AddDrawingShortPosition, CanAddDrawingShortPosition);
            fullscreenModeCommand = new DelegateCommand(ToggleFullscreenMode, CanChangeFullscreenMode);
            clusterZoomModeChangeCommand = new DelegateCommand(ToggleClusterZoomMode, CanToggleClusterZoomMode);
            pressClusterZoomModeCommand = new DelegateCommand(PressClusterZoomMode, CanPressClusterZoomMode);
            unpressClusterZoomModeCommand = new DelegateCommand(UnpressClusterZoomMode, CanUnpressClusterZoomMode);
            closeAllCommand = new DelegateCommand(CloseAll, CanExecuteCloseAll);
            resetLayoutCommand = new DelegateCommand(ResetLayout, CanResetLayout);
            // The volume selector passes a nullable int index. CanSelectVolume receives the same
            // int? before the action runs.
            selectVolumeCommand = new DelegateCommand<int?>(SelectVolume, CanSelectVolume);
            hideAllDrawingObjectsCommand = new DelegateCommand(ToggleHideAllDrawingObjects, CanHideAllDrawingObjects);
            lockAllDrawingObjectsCommand = new DelegateCommand(ToggleLockAllDrawingObjects, CanLockAllDrawingObjects);
            changeTradingLockCommand = new DelegateCommand(ToggleTradingLock, CanChangeTradingLock);
            cancelLimitOrdersCommand = new DelegateCommand(CancelLimitOrders, CanCancelLimitOrders);
            cancelStopOrdersCommand = new DelegateCommand(CancelStopOrders, CanCancelStopOrders);
        }

        public ChartPanelViewModel2(
            ISecurityProvider securityProvider,
            HistoryMarketDataSource historySource,
            TimeFrameViewModel timeFrameViewModel,
            IDataFeedSession dataFeedSession,
            IDialogService2 dialogService,
            IAlertsSettingsProvider alertsSettingsProvider,
            IndicatorSerializationBinder serializationBinder,
            IHotKeys chartingHotKeys,
            IHotKeyService hotKeyService,
            IdGenerator idGenerator,
            IMessenger messenger,
            IAccountInfoProvider accountInfoProvider,
            PathProvider pathProvider,
            ISerializer serializer,
            IConnectorNameProvider connectorNameProvider,
            MarketDepthGate marketDepthGate,
            IDrawingObjectStore drawingObjectStore,
            FavoriteChartTemplatesViewModel favoriteTemplates,
            IOrderExecutionHandler orderExecutionHandler,
            IChartStrategyManager chartStrategyManager,
            ContractWatcher contractWatcher,
            SettingsGroup settingsGroup,
            PanelViewModel panelViewModel,
            IAmplitudeService amplitudeService,
            IConnectorRegistry connectorRegistry,
            PlatformSettings platformSettings)
            : this()
        {
            // Each check throws ArgumentNullException with a message read through
            // EmbeddedStringLoader. The checks run before any event subscription or object
            // creation in this body, so a null argument aborts construction without hooking into
            // Core, the hot keys or the visibility behavior.
            if (securityProvider == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377798));
            if (historySource == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377805));
            if (timeFrameViewModel == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377816));
            if (dataFeedSession == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378023));
            if (dialogService == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378034));
            if (alertsSettingsProvider == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378041));
            if (serializationBinder == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377988));
            if (chartingHotKeys == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378003));
            if (hotKeyService == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378014));
            if (accountInfoProvider == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377957));
            if (pathProvider == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377968));
            if (serializer == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377983));
            // accountInfoProvider is checked here a second time, with a different message key from
            // the earlier check.
            if (accountInfoProvider == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377930));
            if (drawingObjectStore == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377937));
            if (favoriteTemplates == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805377948));
            if (orderExecutionHandler == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378155));
            if (chartStrategyManager == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378166));
            if (contractWatcher == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378173));
            if (settingsGroup == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378120));
            if (panelViewModel == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378135));
            if (amplitudeService == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378082));
            if (connectorRegistry == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805378089));

            // From here on the order matters. Core is created first because the
            // Refreshed (drawing objects) subscription and the ChartTrader constructed further down both
            // read it.
            chartingHotKeys = chartingHotKeys;
            // The same hot-key service instance is stored here as hotKeyService and again as
            // chartHotKeyService a few lines down.
            this.chartingHotKeys = chartingHotKeys;
            this.hotKeyService = hotKeyService;
            // Core receives this panel along with most of the dependencies. The lines that follow
            // read Core.Engine and Core.tradingContext, so this assignment has to come before
            // them.
            Core = new ChartViewModel(this, idGenerator, alertsSettingsProvider, dataFeedSession, dialogService,
                serializationBinder, messenger, historySource, pathProvider, connectorNameProvider, marketDepthGate,
                drawingObjectStore, chartStrategyManager, orderExecutionHandler, accountInfoProvider);
            // After each Engine.Refreshed event, UpdateDrawingObjectsState is called so the
            // drawing-object state follows the engine. The subscription is made only once, here.
            Core.Engine.Refreshed += UpdateDrawingObjectsState;
            dataVisibleBehavior = new InstrumentDataViewModel(this, connectorRegistry);
            candleTypeProvider = securityProvider;
            instrumentResolver = historySource;
            this.dataFeedSession = dataFeedSession;
            this.timeFrameViewModel = timeFrameViewModel;
            this.serializationBinder = serializationBinder;
            chartHotKeyService = hotKeyService;
            this.accountInfoProvider = accountInfoProvider;
            this.serializer = serializer;
            this.chartStrategyManager = chartStrategyManager;
            this.contractWatcher = contractWatcher;
            this.settingsGroup = settingsGroup;
            this.amplitudeService = amplitudeService;
            this.platformSettings = platformSettings;
            // The chart trader is given this panel, Core and Core's tradingContext. Moving this
            // line above the Core assignment would pass an uninitialized Core.
            ChartTrader = new VolumeValidationRule(this, Core, Core.tradingContext);
            // Both collections start empty, so bindings see an existing, empty collection rather
            // than null before any linked panel or portfolio is added.
            LinkedPanels = new ObservableCollection<IPanelViewModel>();
            PortfoliosSource = new ObservableCollection<PortfolioViewModel>();
            // Subscribed after dataVisibleBehavior is assigned, because DataVisibleBehavior must
            // already refer to a live object when the handler is attached.
            DataVisibleBehavior.VisibilityChanged += OnDataVisibleBehaviorChanged;
            // The histogram interval options are listed in the order shown (current day, last day,
            // current week, last week, current month, last month, contract), not in enum order. This
            // list order is the order the collection holds them in. Each value is paired with a
            // caption read through EmbeddedStringLoader.
            HistogramIntervalsSource = new ObservableCollection<ValueViewModel<AllPriceInterval>>(new[]
            {
                new ValueViewModel<AllPriceInterval>(AllPriceInterval.CurrentDay, EmbeddedStringLoader.Lookup(1805368396)),
                new ValueViewModel<AllPriceInterval>(AllPriceInterval.LastDay, EmbeddedStringLoader.Lookup(1805368354)),
                new ValueViewModel<AllPriceInterval>(AllPriceInterval.CurrentWeek, EmbeddedStringLoader.Lookup(1805368365)),
                new ValueViewModel<AllPriceInterval>(AllPriceInterval.LastWeek, EmbeddedStringLoader.Lookup(1805368320)),
                new ValueViewModel<AllPriceInterval>(AllPriceInterval.CurrentMonth, EmbeddedStringLoader.Lookup(1805368336)),
                new ValueViewModel<AllPriceInterval>(AllPriceInterval.LastMonth, EmbeddedStringLoader.Lookup(1805368548)),
                new ValueViewModel<AllPriceInterval>(AllPriceInterval.Contract, EmbeddedStringLoader.Lookup(1805328655))
            });
            // The favoriteTemplates argument is kept under the name chartViewSettings.
            chartViewSettings = favoriteTemplates;
            // panelViewModel is stored before the next line writes the settings hot-key tip
            // through PanelViewModel.
            this.panelViewModel = panelViewModel;
            // The tip is set once from the current hot-key properties. It is updated later only
            // through the property-changed subscription below.
            PanelViewModel.SettingsHotKeyTip = ChartingHotKeys.Properties.ToString();
            // The subscription is made only when the hot-key object implements
            // INotifyPropertyChanged. Otherwise the tip written above stays as it is.
            if (ChartingHotKeys is INotifyPropertyChanged hotKeysNotifier)
                hotKeysNotifier.PropertyChanged += OnChartingHotKeysChanged;
            // Runs after the settings, serializer, strategy manager and panel model are stored,
            // but before chartTitleProvider exists. Anything it triggers that calls
            // CanChangeInstrument will therefore see a null provider and get false.
            UpdatePanelPermissions();
            // Built last, with the localized chart title, this panel, the panel model, the
            // amplitude service, the messenger and an array of three commands. Its
            // AllowChangeInstrument flag then controls CanChangeInstrument.
            chartTitleProvider = new ReplayPanelViewModel(BRARIVIA.Localization.Strings.ChartTitle, this, panelViewModel,
                amplitudeService, messenger,
                new[] { RefreshCommand, ReloadDataCommand, ChangeInstrumentCommand });
        }

        public IDelegateCommand ChangeInstrumentCommand => changeInstrumentCommand;

        /// <summary>
        /// Can-execute predicate for ChangeInstrumentCommand. It returns false early only when the
        /// menu is disabled while data is visible. In every other case the answer comes from the
        /// title provider. For example, menu disabled with data hidden reaches the provider check,
        /// and with AllowChangeInstrument true the result is true.
        /// </summary>
        private bool CanChangeInstrument()
        {
            // If the menu is disabled but no data is visible, this check does not block, so an
            // empty chart can still be given an instrument.
            if (!IsMenuEnabled && DataVisibleBehavior.IsDataVisible)
                return false;

            // The field is copied to a local first, so the null test and the AllowChangeInstrument
            // read use the same reference.
            var provider = chartTitleProvider;
            return provider != null && provider.AllowChangeInstrument;
        }

        /// <summary>
        /// Opens instrument selection through ResourceHelpers.SelectContract with this panel. A
        /// trace action is recorded only when that call returns true. A false result leaves no
        /// trace and changes nothing here.
        /// </summary>
        private void ShowSettingsDialog()
        {
            if (ResourceHelpers.SelectContract(this))
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805380763));
        }

        public IDelegateCommand IndicatorsCommand => indicatorsCommand;

        /// <summary>
        /// The parameter is ignored. Unlike CanChangeInstrument, hidden data always blocks this
        /// command, and visible data allows it only while the menu is enabled. For example, data
        /// visible with the menu disabled gives false, and data visible with the menu enabled gives
        /// true.
        /// </summary>
        private bool CanShowIndicators(object parameter)
        {
            if (!DataVisibleBehavior.IsDataVisible)
                return false;

            return IsMenuEnabled;
        }
    }
}
