/*
 * A trading panel's view model that shows one instrument's market depth, trades and position, and
 * sends one-click orders through a OneClickOrderPanel. Setting Contract resolves an
 * InstrumentFeed, and OnSelectedInstrumentChanged detaches the previous one. Subscribe then
 * attaches handlers, builds a ScaleDomManager for scaled depth rows and loads portfolios,
 * positions and panel data once the panel is visible and the instrument is initialized. Data-feed
 * events for portfolios, positions and security searches all funnel into OnNewPortfolios and
 * UpdatePositionData, which keep SelectedPortfolio, SelectedSecurity, TPlusLimit and
 * CurrentPosition in step. OnClose undoes every subscription made in the constructor and in
 * Subscribe.
 */
using SyveFen.TradingModule;
using SyveFen.TradingModule.Columns;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Controls;
using BRARIVIA.Controls.Designer;
using BRARIVIA.Controls.SmartDom;
using BRARIVIA.Core;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Providers;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.SystemStatistics.Amplitude;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Strings = BRARIVIA.Localization.Strings;

/// <summary>
/// Single view model behind the panel. It carries the docking contracts for closing, saving and
/// restoring settings, group linking and visibility. Most of its state is exposed as bindable
/// properties, and many setters push the new value on to TradingManager. Work from feed callbacks
/// that touches bound collections or titles is posted to the UI thread with GuiAsync.
/// </summary>
[Guid("098EC24B-4A42-4AEA-AF1D-5D2C073D354E")]
internal sealed class SmartDomViewModel :
    LoggerSourceViewModelBase,
    IClosableViewModel,
    IParameterizedViewModel<SmartDOMSettings>,
    IWithDisplayTitle,
    IDomContainer,
    IWithPanelTitle,
    IContractHolder,
    IGroupChangedListener,
    IPortfolioSelector,
    IChangeNotifier,
    IEventListener,
    IBooleanSetter,
    ISecuritySubscriber,
    IStartable,
    IContentVisibility
{
    private readonly string title = Strings.SmartDOMTitle;
    /// <summary>
    /// A single session object that the code casts to IDataFeedHost, IDataFeedConnector and
    /// ISecurityResolver to reach connection, portfolio, position, order and security operations.
    /// </summary>
    private readonly IDataFeedSession instrumentManager;
    /// <summary>
    /// Turns a Contract into its InstrumentFeed and is asked to subscribe an instrument whose data
    /// is not yet initialized.
    /// </summary>
    private readonly HistoryMarketDataSource marketDataSource;
    private readonly IInstrumentsProvider instrumentsProvider;
    private readonly IMessenger messenger;
    private readonly PathProvider pathProvider;
    private readonly ISerializer serializer;
    private readonly IConnectorNameProvider connectorNameProvider;
    /// <summary>
    /// Read only by LoadDataAsyncIfVisible, where its IsEnabled result drives ShowDXFeedLogo.
    /// </summary>
    private readonly MarketDepthGate marketDepthGate;
    /// <summary>
    /// Assigned as the last step of the constructor, so the constructor's command lambdas only read
    /// it when they run, which is after construction.
    /// </summary>
    private readonly ReplayPanelViewModel replayPanelViewModel;
    /// <summary>
    /// Set by Subscribe and cleared whenever SelectedInstrument changes. LoadDataAsyncIfVisible
    /// does nothing while it is false, so a feed or visibility event cannot load data for an
    /// instrument that has not gone through Subscribe.
    /// </summary>
    private bool isLoading;
    private InstrumentFeed? selectedInstrument;
    private Security? selectedSecurity;
    private bool isDesignMode;
    private ObservableCollection<TimeInForce>? tifSource;
    private ObservableCollection<OrderTypeItem>? orderTypesSource;
    private OrderTypeItem? selectedOrderType;
    private ObservableCollection<StrategyItemViewModel>? strategiesSource;
    private string? pnLPrefix;
    private decimal? pnL;
    private decimal? entry;
    private decimal? flat;
    private decimal? limitPrice;
    private decimal limitPriceIncrement;
    private decimal? stopPrice;
    private decimal stopPriceIncrement;
    private decimal tickSize;
    private decimal tickCost;
    private int digits;
    private bool showRithmicLogo;
    private bool showDXFeedLogo;
    private DesigningCanvasSettings? canvasSettings;
    private Size? floatSize;
    private Contract? contract;
    private bool locked;
    private ObservableCollection<PortfolioViewModel>? portfoliosSource;
    private bool isContentVisible = true;
    private string? selectedAccountId;
    private Portfolio? selectedPortfolio;
    private decimal volume;
    private OBVENOMarketDepthEventArgs? bestBid;
    private OBVENOMarketDepthEventArgs? bestAsk;
    /// <summary>
    /// Volume of the last matching position seen. DataFeedsConnector_PositionsChanged compares it
    /// with the new volume to spot a move from non-zero to zero.
    /// </summary>
    private decimal lastPositionVolume;
    private TimeInForce selectedTif;
    private object? panelTitle;
    private IEnumerable<OBVENOMarketDepthEventArgs>? currentMarketDepthSource;
    private Position? currentPosition;
    private IEnumerable<Tick>? newTradesSource;
    private OBVENOMarketDepthEventArgs? bestBidAsk;
    private decimal? centerByPrice;
    private TPlusLimits? tPlusLimit;
    private ObservableCollection<TPlusLimits>? tPlusLimitSource;
    /// <summary>
    /// Created per instrument by InitializeDepth and null until then. GetCurrentMarketDepthSource
    /// returns an empty sequence while it is null.
    /// </summary>
    private ScaleDomManager? scaleDomManager;
    private IPriceScaler? scaleDomPriceScaler;
    /// <summary>
    /// Price-level aggregation factor used for trades in DepthDataChanged and, through
    /// ScalePriceScaler, for depth rows. A value of 1 means no aggregation.
    /// </summary>
    private int scale;
    private bool isMenuEnabled;
    private bool isScaleEnabled;

    /// <summary>
    /// Every dependency is required: each parameter is checked for null before any state is set.
    /// Order matters further down, because property setters and command predicates refer to members
    /// created earlier.
    /// </summary>
    public SmartDomViewModel(
        IDataFeedSession instrumentManager,
        HistoryMarketDataSource marketDataSource,
        IInstrumentsProvider instrumentsProvider,
        IMessenger messenger,
        ITradingHotKeys smartDomHotKeys,
        IHotKeyService tradingHotKeys,
        PathProvider pathProvider,
        IAmplitudeService amplitudeService,
        ISerializer serializer,
        IConnectorNameProvider connectorNameProvider,
        MarketDepthGate marketDepthGate,
        IOrderExecutionHandler orderExecutionHandler,
        IDialogService2 dialogService,
        IConnectorRegistry connectorRegistry,
        IAlertsSettingsProvider alertsSettingsProvider,
        PanelViewModel panelViewModel)
    {
        if (instrumentManager == null)
        {
            throw new ArgumentNullException(nameof(instrumentManager));
        }

        if (marketDataSource == null)
        {
            throw new ArgumentNullException(nameof(marketDataSource));
        }

        if (instrumentsProvider == null)
        {
            throw new ArgumentNullException(nameof(instrumentsProvider));
        }

        if (messenger == null)
        {
            throw new ArgumentNullException(nameof(messenger));
        }

        if (smartDomHotKeys == null)
        {
            throw new ArgumentNullException(nameof(smartDomHotKeys));
        }

        if (tradingHotKeys == null)
        {
            throw new ArgumentNullException(nameof(tradingHotKeys));
        }

        if (pathProvider == null)
        {
            throw new ArgumentNullException(nameof(pathProvider));
        }

        if (amplitudeService == null)
        {
            throw new ArgumentNullException(nameof(amplitudeService));
        }

        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        if (connectorNameProvider == null)
        {
            throw new ArgumentNullException(nameof(connectorNameProvider));
        }

        if (marketDepthGate == null)
        {
            throw new ArgumentNullException(nameof(marketDepthGate));
        }

        if (orderExecutionHandler == null)
        {
            throw new ArgumentNullException(nameof(orderExecutionHandler));
        }

        if (dialogService == null)
        {
            throw new ArgumentNullException(nameof(dialogService));
        }

        if (connectorRegistry == null)
        {
            throw new ArgumentNullException(nameof(connectorRegistry));
        }

        if (alertsSettingsProvider == null)
        {
            throw new ArgumentNullException(nameof(alertsSettingsProvider));
        }

        if (panelViewModel == null)
        {
            throw new ArgumentNullException(nameof(panelViewModel));
        }

        // Setting DisplayTitle also sets LoggerName, so log entries from construction on carry the
        // panel title.
        this.DisplayTitle = this.title;
        this.instrumentManager = instrumentManager;
        this.marketDataSource = marketDataSource;
        this.instrumentsProvider = instrumentsProvider;
        this.messenger = messenger;
        this.pathProvider = pathProvider;
        this.serializer = serializer;
        this.connectorNameProvider = connectorNameProvider;
        this.marketDepthGate = marketDepthGate;
        this.PanelViewModel = panelViewModel;

        // Created before any command, because almost every can-execute predicate reads
        // DataVisibleBehavior.IsDataVisible. Visibility changes re-run UpdateIsMenu.
        this.DataVisibleBehavior = new InstrumentDataViewModel(this, connectorRegistry);
        this.DataVisibleBehavior.VisibilityChanged += this.DataVisibleBehavior_DataVisibleChanged;
        this.SmartDOMHotKeys = smartDomHotKeys;
        this.TradingHotKeys = tradingHotKeys;
        this.TradingSettings = new SmartDomSettingsViewModel();
        this.ColumnsSettings = new ColumnsViewModel(this, panelViewModel, alertsSettingsProvider);
        this.TradingSettings.SetParentViewModel(this);
        this.ColumnsSettings.SetParentViewModel(this);
        // TradingManager must exist before SelectedTif, Volume, SelectedSecurity,
        // SelectedPortfolio and Locked are set, since their setters write through to it.
        this.TradingManager = new OneClickOrderPanel(
            this,
            this.instrumentManager,
            this.TradingSettings,
            orderExecutionHandler,
            dialogService);
        // Goes through the setter, so TradingManager.Tif starts out as GoodTillCancel as well.
        this.SelectedTif = TimeInForce.GoodTillCancel;
        // An empty Position stands in until real positions arrive, so ClosePositionCommand's
        // non-null condition holds from the start.
        this.CurrentPosition = new Position();
        // Six entries: Limit, Stop and StopLimit for Buy, then the same three for Sell.
        // SendOrderCommand reads OrderType and Direction from whichever entry is selected.
        this.OrderTypesSource = new ObservableCollection<OrderTypeItem>(new[]
        {
            new OrderTypeItem { Title = EmbeddedStringLoader.Lookup(1805260478), Direction = OrderDirections.Buy, OrderType = OrderTypes.Limit },
            new OrderTypeItem { Title = EmbeddedStringLoader.Lookup(1805260430), Direction = OrderDirections.Buy, OrderType = OrderTypes.Stop },
            new OrderTypeItem { Title = EmbeddedStringLoader.Lookup(1805260441), Direction = OrderDirections.Buy, OrderType = OrderTypes.StopLimit },
            new OrderTypeItem { Title = EmbeddedStringLoader.Lookup(1805260658), Direction = OrderDirections.Sell, OrderType = OrderTypes.Limit },
            new OrderTypeItem { Title = EmbeddedStringLoader.Lookup(1805260611), Direction = OrderDirections.Sell, OrderType = OrderTypes.Stop },
            new OrderTypeItem { Title = EmbeddedStringLoader.Lookup(1805260627), Direction = OrderDirections.Sell, OrderType = OrderTypes.StopLimit },
        });
        // Defaults to the first entry, the Buy Limit item, so SendOrderCommand's SelectedOrderType
        // check passes before settings are restored.
        this.SelectedOrderType = this.OrderTypesSource.First();
        this.StrategiesSource = new ObservableCollection<StrategyItemViewModel>(new[]
        {
            new StrategyItemViewModel(),
        });
        this.TifSource = new ObservableCollection<TimeInForce>(new[]
        {
            TimeInForce.GoodTillCancel,
            TimeInForce.Day,
        });
        this.TPlusLimitSource = new ObservableCollection<TPlusLimits>();
        // Placeholder tick size, tick cost and digits. Subscribe overwrites them with the
        // instrument's values.
        this.TickSize = 1M;
        this.TickCost = 1M;
        this.Digits = 1;
        this.TradingSettings.RowHeight = 2;
        this.TradingSettings.AutoCenterIntervalSec = 2;
        this.TradingSettings.AutoCenterSpeed = 2;
        // Goes through the setter, so TradingManager starts with 10 as both its buy and its sell
        // volume.
        this.Volume = 10;
        this.canvasSettings = new DesigningCanvasSettings();

        ((IDataFeedHost)this.instrumentManager).AddConnectionStateListener(this.InstrumentManager_ConnectionStateChanged);
        ((IDataFeedConnector)this.instrumentManager).PortfoliosChanged += this.DataFeedsConnector_PortfoliosChanged;
        ((IDataFeedConnector)this.instrumentManager).NewPositions += this.DataFeedsConnector_PositionsChanged;
        ((IDataFeedConnector)this.instrumentManager).PositionsChanged += this.DataFeedsConnector_PositionsChanged;
        ((IDataFeedConnector)this.instrumentManager).SearchSecuritiesResult += this.DataFeedsConnector_SearchSecuritiesResult;
        ((IDataFeedConnector)this.instrumentManager).NewPortfolios += this.DataFeedsConnector_NewPortfolios;
        // Along with the connector events just above, every handler registered here is removed
        // again in OnClose. Each of them ends in OnNewPortfolios, PositionsChanged handling or
        // LoadDataAsyncIfVisible.
        this.instrumentManager.SubscribePortfolioUpdates(this.DataFeedsConnector_PortfolioChanged);
        // Risk information is built on the same session. DataFeedsConnector_PositionsChanged feeds
        // it each matching position, and a null SelectedSecurity disables it.
        this.RiskInfo = new LeverageSettingsViewModel(this.instrumentManager).SetParentViewModel(this);
        this.PortfoliosSource = new ObservableCollection<PortfolioViewModel>();
        // Calls SaveOrLoadTemplateByUser with load and resize both true, so it reads the load
        // template and then restores the panel's current float size.
        this.ShowAllButtonsCommand = new DelegateCommand(
            () => this.SaveOrLoadTemplateByUser(true, true),
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        // CenterAllCommand sends a CenterAllMessage through the messenger, so it reaches any
        // registered recipient. CenterCommand only raises this panel's own CenterRequested event.
        this.CenterAllCommand = new DelegateCommand(
            () =>
            {
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259334));
                this.messenger.Send(new CenterAllMessage());
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        // Flattens CurrentPosition. The action is traced only when TradingManager reports success.
        this.ClosePositionCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.FlattenPosition(this.CurrentPosition))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378550));
                }
            },
            () => !this.IsDesignMode
                && this.SelectedPortfolio != null
                && this.DataVisibleBehavior.IsDataVisible
                && this.CurrentPosition != null);

        this.ReverseCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.ReversePosition(this.CurrentPosition))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378509));
                }
            },
            () => !this.IsDesignMode
                && this.SelectedPortfolio != null
                && this.DataVisibleBehavior.IsDataVisible);

        // Passes true to CancelAllOrders. Like the other order commands, it is traced only on
        // success.
        this.CancelAllCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.CancelAllOrders(true))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378308));
                }
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        this.CenterCommand = new DelegateCommand(
            () =>
            {
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259353));
                this.RaiseCenterRequested();
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        this.ClearAllCurrentTradesCommand = new DelegateCommand(
            () =>
            {
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259309));
                this.RaiseTradesCleared();
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        this.ClearTradesCommand = new DelegateCommand(
            () =>
            {
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259280));
                this.RaiseAskTradesCleared();
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        this.ClearAskCurrentTradesCommand = new DelegateCommand(
            () =>
            {
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259497));
                this.RaiseBidTradesCleared();
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        this.ClearBidCurrentTradesCommand = new DelegateCommand(
            () =>
            {
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259468));
                this.RaiseDepthChangesCleared();
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        this.ClearAllDepthChangesCommand = new DelegateCommand(
            () =>
            {
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259443));
                this.RaiseLockChanged();
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        // Flips Locked, whose setter passes the value to TradingManager.Locked. Unlike most
        // commands, this one is still allowed in design mode.
        this.LockedCommand = new DelegateCommand(
            () => this.Locked = !this.Locked,
            () => this.DataVisibleBehavior.IsDataVisible);

        // Checks the framework's static design-time flag rather than this panel's IsDesignMode,
        // and then toggles OCO mode on TradingManager.
        this.ReceiveOCOOrdersCommand = new DelegateCommand(
            () =>
            {
                if (DevExpress.Mvvm.ViewModelBase.IsInDesignMode)
                {
                    return;
                }

                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259409));
                this.TradingManager.ToggleOcoMode();
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        // Converts the best bid level into a price by multiplying it by the instrument's tick
        // size; for example, a level of 4512 with a tick size of 0.25 gives 1128. The
        // null-forgiving operator assumes an instrument is selected whenever a best quote is
        // present.
        this.BuyBidCommand = new DelegateCommand(
            () =>
            {
                if (this.IsDesignMode
                    || this.BestBid == null)
                {
                    return;
                }

                var newValue = (decimal)(this.BestBid.price * this.SelectedInstrument!.TickSize);

                if (this.TradingManager.BuyByQuantity(newValue))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378296));
                }
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        this.BuyMarketCommand = new DelegateCommand(
            () =>
            {
                if (this.IsDesignMode)
                {
                    return;
                }

                if (this.TradingManager.BuyMarket())
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378252));
                }
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        // Same price derivation as the bid commands, applied to the best ask: level × tick size,
        // with each operand converted to decimal first.
        this.BuyAskCommand = new DelegateCommand(
            () =>
            {
                if (this.IsDesignMode
                    || this.BestAsk == null)
                {
                    return;
                }

                var newValue = (decimal)this.BestAsk.price * (decimal)this.SelectedInstrument!.TickSize;

                if (this.TradingManager.BuyByVolume(newValue))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378276));
                }
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        this.SellMarketCommand = new DelegateCommand(
            () =>
            {
                if (this.IsDesignMode)
                {
                    return;
                }

                if (this.TradingManager.SellMarket())
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378100));
                }
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        // Has no can-execute predicate, so it runs regardless of design mode or visibility. Orders
        // and price come from the ModifyOrderArgs sent by the view.
        this.ModifyOrderCommand = new DelegateCommand<ModifyOrderArgs>(
            d =>
            {
                if (this.TradingManager.ModifyPendingOrders(
                    d.Orders,
                    d.Price))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259579));
                }
            });

        // Allowed only when the replay panel permits changing instruments.
        // ResourceHelpers.SelectContract returns whether a contract was actually chosen, and only
        // then is the action traced.
        this.ChangeInstrumentCommand = new DelegateCommand(
            () =>
            {
                if (ResourceHelpers.SelectContract(this))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805380763));
                }
            },
            () => !this.IsDesignMode
                && this.replayPanelViewModel.AllowChangeInstrument);

        this.SellAskCommand = new DelegateCommand(
            () =>
            {
                if (this.IsDesignMode
                    || this.BestAsk == null)
                {
                    return;
                }

                var newValue = (decimal)this.BestAsk.price * (decimal)this.SelectedInstrument!.TickSize;

                if (this.TradingManager.SellByVolume(newValue))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378238));
                }
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        this.SellBidCommand = new DelegateCommand(
            () =>
            {
                if (this.IsDesignMode
                    || this.BestBid == null)
                {
                    return;
                }

                var newValue = (decimal)(this.BestBid.price * this.SelectedInstrument!.TickSize);

                if (this.TradingManager.SellByQuantity(newValue))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378195));
                }
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        this.CancelAsksCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.CancelAskOrders())
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378404));
                }
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        this.CancelBidsCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.CancelBidOrders())
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378388));
                }
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        // Order type and direction come from SelectedOrderType, and the prices from the StopPrice
        // and LimitPrice fields. The predicate's non-null check backs up the null-forgiving
        // operator in the action.
        this.SendOrderCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.TryPlaceOrder(
                    this.SelectedOrderType!.OrderType,
                    this.SelectedOrderType.Direction,
                    this.StopPrice,
                    this.LimitPrice))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259635));
                }
            },
            () => !this.IsDesignMode
                && this.SelectedOrderType != null
                && this.DataVisibleBehavior.IsDataVisible);

        this.OpenSettingsCommand = new DelegateCommand(
            () => { },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        // Only direction, type, price and volume come from the view. The four optional arguments
        // are passed as null and both flags as false.
        this.OpenOrderCommand = new DelegateCommand<OpenOrderArgs>(
            d =>
            {
                if (this.TradingManager.SubmitOrder(
                    d.Direction,
                    d.OrderType,
                    d.Price,
                    d.Volume,
                    null,
                    null,
                    null,
                    null,
                    false,
                    false))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259552));
                }
            },
            d => this.DataVisibleBehavior.IsDataVisible);

        // Goes through the Volume setter, so the chosen size becomes both the buy and the sell
        // volume on TradingManager.
        this.SetVolumeCommand = new DelegateCommand<decimal>(
            d =>
            {
                this.Volume = d;
                TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259536));
            });

        // A null list makes d?.Count null, and null > 0 is false, so the command is disabled both
        // for null and for an empty list.
        this.CancelOrdersCommand = new DelegateCommand<IList<Order>>(
            d =>
            {
                if (this.TradingManager.CancelOrders(d))
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805259594));
                }
            },
            d => d?.Count > 0
                && this.DataVisibleBehavior.IsDataVisible);

        // The scale is recomputed first, so the depth manager rescales using the new value, which
        // it reads live through ScalePriceScaler.
        this.ChangeScaleCommand = new DelegateCommand(
            () =>
            {
                this.UpdateScaleValue();
                this.scaleDomManager?.Scale();
            },
            () => this.DataVisibleBehavior.IsDataVisible);

        this.CancelLimitOrdersCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.CancelLimitOrders())
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377534));
                }
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);
        this.CancelStopOrdersCommand = new DelegateCommand(
            () =>
            {
                if (this.TradingManager.CancelStopOrders())
                {
                    TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377497));
                }
            },
            () => !this.IsDesignMode
                && this.DataVisibleBehavior.IsDataVisible);

        // Built last because it needs the already created ChangeInstrumentCommand. UpdateIsMenu
        // uses a null-conditional on this field for any call made before this line.
        this.replayPanelViewModel = new ReplayPanelViewModel(
            this.title,
            this,
            panelViewModel,
            amplitudeService,
            messenger,
            new IDelegateCommand[] { this.ChangeInstrumentCommand });
    }

    /// <summary>
    /// Raised at the end of every UpdatePanelData call, including when that call caught and logged
    /// an exception.
    /// </summary>
    public event EventHandler? InstrumentChanged;

    /// <summary>
    /// Raised at the start of UpdatePanelData only when called with raiseChanging true, which is
    /// the path taken by the candle listener.
    /// </summary>
    public event EventHandler? InstrumentChanging;

    /// <summary>
    /// Raised on each candle update from the attached instrument and once by Start.
    /// </summary>
    public event EventHandler? MarketDataRefreshed;

    public event EventHandler? CenterRequested;

    public event EventHandler? TradesCleared;

    public event EventHandler? AskTradesCleared;

    public event EventHandler? BidTradesCleared;

    public event EventHandler? DepthChangesCleared;

    public event EventHandler? LockChanged;

    /// <summary>
    /// Raised as the very last step of OnClose, after all subscriptions are released.
    /// </summary>
    public event EventHandler? CloseRequested;

    public OneClickOrderPanel TradingManager { get; }

    public ITradingHotKeys SmartDOMHotKeys { get; }

    public IHotKeyService TradingHotKeys { get; }

    public SmartDomSettingsViewModel TradingSettings { get; }

    public ColumnsViewModel ColumnsSettings { get; }

    public PanelViewModel PanelViewModel { get; }

    public LeverageSettingsViewModel RiskInfo { get; }

    public InstrumentDataViewModel DataVisibleBehavior { get; }

    /// <summary>
    /// A new size is forwarded to the current layout panel service only when it has a value and the
    /// service is available. Clearing it to null changes nothing in the layout.
    /// </summary>
    public Size? FloatSize
    {
        get => this.floatSize;
        set => this.SetValue(
            ref this.floatSize,
            value,
            () =>
            {
                if (!this.floatSize.HasValue)
                {
                    return;
                }

                var singlePanelLayoutService = this.GetService<ICurrentLayoutPanelService>();

                if (singlePanelLayoutService == null)
                {
                    return;
                }

                singlePanelLayoutService.SetFloatSizeIfSingle(this.floatSize.Value);
            });
    }

    /// <summary>
    /// Setting a contract resolves and assigns SelectedInstrument through ContractChanged, so
    /// changing the contract detaches the old instrument. Subscribing to the new one is left to a
    /// separate Subscribe call.
    /// </summary>
    public Contract? Contract
    {
        get => this.contract;
        set => this.SetValue(
            ref this.contract,
            value,
            () => this.ContractChanged(value));
    }

    /// <summary>
    /// Written out by hand rather than with SetProperty, so the previous instrument can be passed
    /// to OnSelectedInstrumentChanged. Reference equality short-circuits repeated assignments.
    /// </summary>
    public InstrumentFeed? SelectedInstrument
    {
        get => this.selectedInstrument;
        set
        {
            if (this.selectedInstrument == value)
            {
                return;
            }

            var oldValue = this.selectedInstrument;

            this.selectedInstrument = value;
            this.RaisePropertyChanged(nameof(this.SelectedInstrument));
            this.OnSelectedInstrumentChanged(
                oldValue,
                this.selectedInstrument);
        }
    }

    /// <summary>
    /// The new security is always pushed to TradingManager. A null security disables RiskInfo,
    /// while a non-null one leaves RiskInfo.IsEnabled unchanged.
    /// </summary>
    public Security? SelectedSecurity
    {
        get => this.selectedSecurity;
        set => this.SetProperty(
            ref this.selectedSecurity,
            value,
            nameof(this.SelectedSecurity),
            () =>
            {
                if (this.selectedSecurity == null)
                {
                    this.RiskInfo.IsEnabled = false;
                }

                this.TradingManager.Security = this.selectedSecurity;
            });
    }

    public bool IsDesignMode
    {
        get => this.isDesignMode;
        set => this.SetProperty(
            ref this.isDesignMode,
            value,
            nameof(this.IsDesignMode));
    }

    public ObservableCollection<PortfolioViewModel>? PortfoliosSource
    {
        get => this.portfoliosSource;
        set => this.SetProperty(
            ref this.portfoliosSource,
            value,
            nameof(this.PortfoliosSource));
    }

    public string? SelectedAccountID
    {
        get => this.selectedAccountId;
        set => this.SetProperty(
            ref this.selectedAccountId,
            value,
            nameof(this.SelectedAccountID));
    }

    /// <summary>
    /// Every change goes through SelectedPortfolioChanged, which updates TradingManager, may store
    /// the account id and re-resolves security, positions and depth.
    /// </summary>
    public Portfolio? SelectedPortfolio
    {
        get => this.selectedPortfolio;
        set => this.SetValue(
            ref this.selectedPortfolio,
            value,
            () => this.SelectedPortfolioChanged(value));
    }

    /// <summary>
    /// One value drives both order sizes: 5 here sets both SellVolumeValue and BuyVolumeValue to 5.
    /// </summary>
    public decimal Volume
    {
        get => this.volume;
        set => this.SetValue(
            ref this.volume,
            value,
            () =>
            {
                this.TradingManager.SellVolumeValue = value;
                this.TradingManager.BuyVolumeValue = value;
            });
    }

    public bool Locked
    {
        get => this.locked;
        set => this.SetProperty(
            ref this.locked,
            value,
            nameof(this.Locked),
            () => this.TradingManager.Locked = value);
    }

    public OBVENOMarketDepthEventArgs? BestBid
    {
        get => this.bestBid;
        set => this.SetProperty(
            ref this.bestBid,
            value,
            nameof(this.BestBid));
    }

    public OBVENOMarketDepthEventArgs? BestAsk
    {
        get => this.bestAsk;
        set => this.SetProperty(
            ref this.bestAsk,
            value,
            nameof(this.BestAsk));
    }

    /// <summary>
    /// Bound for display and also read by DataFeedsConnector_PositionsChanged to detect a position
    /// going flat.
    /// </summary>
    public decimal LastPositionVolume
    {
        get => this.lastPositionVolume;
        set => this.SetProperty(
            ref this.lastPositionVolume,
            value,
            nameof(this.LastPositionVolume));
    }

    public TimeInForce SelectedTif
    {
        get => this.selectedTif;
        set => this.SetValue(
            ref this.selectedTif,
            value,
            () => this.TradingManager.Tif = value);
    }

    public ObservableCollection<TimeInForce>? TifSource
    {
        get => this.tifSource;
        set => this.SetValue(
            ref this.tifSource,
            value,
            nameof(this.TifSource));
    }

    public decimal? LimitPrice
    {
        get => this.limitPrice;
        set => this.SetProperty(
            ref this.limitPrice,
            value,
            nameof(this.LimitPrice));
    }

    public decimal LimitPriceIncrement
    {
        get => this.limitPriceIncrement;
        set => this.SetProperty(
            ref this.limitPriceIncrement,
            value,
            nameof(this.LimitPriceIncrement));
    }

    public decimal? StopPrice
    {
        get => this.stopPrice;
        set => this.SetProperty(
            ref this.stopPrice,
            value,
            nameof(this.StopPrice));
    }

    public decimal StopPriceIncrement
    {
        get => this.stopPriceIncrement;
        set => this.SetProperty(
            ref this.stopPriceIncrement,
            value,
            nameof(this.StopPriceIncrement));
    }

    public OrderTypeItem? SelectedOrderType
    {
        get => this.selectedOrderType;
        set => this.SetProperty(
            ref this.selectedOrderType,
            value,
            nameof(this.SelectedOrderType));
    }

    public ObservableCollection<OrderTypeItem>? OrderTypesSource
    {
        get => this.orderTypesSource;
        set => this.SetProperty(
            ref this.orderTypesSource,
            value,
            nameof(this.OrderTypesSource));
    }

    public ObservableCollection<StrategyItemViewModel>? StrategiesSource
    {
        get => this.strategiesSource;
        set => this.SetProperty(
            ref this.strategiesSource,
            value,
            nameof(this.StrategiesSource));
    }

    public string? PnLPrefix
    {
        get => this.pnLPrefix;
        set => this.SetProperty(
            ref this.pnLPrefix,
            value,
            nameof(this.PnLPrefix));
    }

    public decimal? PnL
    {
        get => this.pnL;
        set => this.SetProperty(
            ref this.pnL,
            value,
            nameof(this.PnL));
    }

    public decimal? Entry
    {
        get => this.entry;
        set => this.SetProperty(
            ref this.entry,
            value,
            nameof(this.Entry));
    }

    public decimal? Flat
    {
        get => this.flat;
        set => this.SetProperty(
            ref this.flat,
            value,
            nameof(this.Flat));
    }

    public decimal TickSize
    {
        get => this.tickSize;
        set => this.SetProperty(
            ref this.tickSize,
            value,
            nameof(this.TickSize));
    }

    public decimal TickCost
    {
        get => this.tickCost;
        set => this.SetValue(
            ref this.tickCost,
            value,
            nameof(this.TickCost));
    }

    public int Digits
    {
        get => this.digits;
        set => this.SetProperty(
            ref this.digits,
            value,
            nameof(this.Digits));
    }

    public int Scale
    {
        get => this.scale;
        set => this.SetProperty(
            ref this.scale,
            value,
            nameof(this.Scale));
    }

    public bool ShowRithmicLogo
    {
        get => this.showRithmicLogo;
        set => this.SetProperty(
            ref this.showRithmicLogo,
            value,
            nameof(this.ShowRithmicLogo));
    }

    public bool ShowDXFeedLogo
    {
        get => this.showDXFeedLogo;
        set => this.SetProperty(
            ref this.showDXFeedLogo,
            value,
            nameof(this.ShowDXFeedLogo));
    }

    public DesigningCanvasSettings? CanvasSettings
    {
        get => this.canvasSettings;
        set => this.SetProperty(
            ref this.canvasSettings,
            value,
            nameof(this.CanvasSettings));
    }

    public object? PanelTitle
    {
        get => this.panelTitle;
        set => this.SetValue(
            ref this.panelTitle,
            value,
            nameof(this.PanelTitle));
    }

    /// <summary>
    /// Raises PropertyChanged on every assignment, even when the same sequence is assigned again,
    /// so the view redraws on each depth update.
    /// </summary>
    public IEnumerable<OBVENOMarketDepthEventArgs>? CurrentMarketDepthSource
    {
        get => this.currentMarketDepthSource;
        set
        {
            this.currentMarketDepthSource = value;
            this.RaisePropertyChanged(nameof(this.CurrentMarketDepthSource));
        }
    }

    /// <summary>
    /// Raises PropertyChanged unconditionally, like the other hand-written setters in this group.
    /// </summary>
    public Position? CurrentPosition
    {
        get => this.currentPosition;
        set
        {
            this.currentPosition = value;
            this.RaisePropertyChanged(nameof(this.CurrentPosition));
        }
    }

    public IEnumerable<Tick>? NewTradesSource
    {
        get => this.newTradesSource;
        set
        {
            this.newTradesSource = value;
            this.RaisePropertyChanged(nameof(this.NewTradesSource));
        }
    }

    public OBVENOMarketDepthEventArgs? BestBidAsk
    {
        get => this.bestBidAsk;
        set
        {
            this.bestBidAsk = value;
            this.RaisePropertyChanged(nameof(this.BestBidAsk));
        }
    }

    public decimal? CenterByPrice
    {
        get => this.centerByPrice;
        set
        {
            this.centerByPrice = value;
            this.RaisePropertyChanged(nameof(this.CenterByPrice));
        }
    }

    /// <summary>
    /// A new T+ limit is also stored on the selected instrument, and the connector's full position
    /// list is then re-filtered against it. That makes CurrentPosition and PnL follow the chosen
    /// limit straight away.
    /// </summary>
    public TPlusLimits? TPlusLimit
    {
        get => this.tPlusLimit;
        set => this.SetProperty(
            ref this.tPlusLimit,
            value,
            nameof(this.TPlusLimit),
            () =>
            {
                var instrument = this.SelectedInstrument;

                if (instrument != null)
                {
                    instrument.TPlusLimit = value;
                }

                this.DataFeedsConnector_PositionsChanged(((IDataFeedConnector)this.instrumentManager).Positions);
            });
    }

    public ObservableCollection<TPlusLimits>? TPlusLimitSource
    {
        get => this.tPlusLimitSource;
        set => this.SetValue(
            ref this.tPlusLimitSource,
            value,
            nameof(this.TPlusLimitSource));
    }

    /// <summary>
    /// Any change re-runs UpdateIsMenu, which recomputes IsScaleEnabled and the panel's CanSettings
    /// and refreshes the commands.
    /// </summary>
    public bool IsMenuEnabled
    {
        get => this.isMenuEnabled;
        set => this.SetValue(
            ref this.isMenuEnabled,
            value,
            () => this.UpdateIsMenu());
    }

    public bool IsScaleEnabled
    {
        get => this.isScaleEnabled;
        set => this.SetValue(
            ref this.isScaleEnabled,
            value,
            nameof(this.IsScaleEnabled));
    }

    /// <summary>
    /// Besides the title, the logger name follows each change, so log lines name the instrument
    /// once GetTitle has been applied.
    /// </summary>
    public string DisplayTitle
    {
        get => this.GetProperty(() => this.DisplayTitle);
        set => this.SetProperty(() => this.DisplayTitle, value, () => this.LoggerName = value);
    }

    /// <summary>
    /// The replay panel serves as the replay state source. Its IsConnected flag changes how
    /// portfolios and account ids are chosen.
    /// </summary>
    public IReplayPlayer ReplayStateListener => this.replayPanelViewModel;

    public bool IsContentVisible
    {
        get => this.isContentVisible;
        set => this.SetValue(
            ref this.isContentVisible,
            value,
            nameof(this.IsContentVisible));
    }

    public IDelegateCommand ClosePositionCommand { get; }

    public IDelegateCommand ReverseCommand { get; }

    public IDelegateCommand CancelAllCommand { get; }

    public IDelegateCommand CenterAllCommand { get; }

    public IDelegateCommand CenterCommand { get; }

    public IDelegateCommand ClearAllCurrentTradesCommand { get; }

    public IDelegateCommand ClearTradesCommand { get; }

    public IDelegateCommand ClearAskCurrentTradesCommand { get; }

    public IDelegateCommand ClearBidCurrentTradesCommand { get; }

    public IDelegateCommand ClearAllDepthChangesCommand { get; }

    public IDelegateCommand LockedCommand { get; }

    public IDelegateCommand ReceiveOCOOrdersCommand { get; }

    public IDelegateCommand BuyBidCommand { get; }

    public IDelegateCommand BuyMarketCommand { get; }

    public IDelegateCommand BuyAskCommand { get; }

    public IDelegateCommand SellMarketCommand { get; }

    public IDelegateCommand SellAskCommand { get; }

    public IDelegateCommand SellBidCommand { get; }

    public IDelegateCommand CancelAsksCommand { get; }

    public IDelegateCommand CancelBidsCommand { get; }

    public IDelegateCommand SendOrderCommand { get; }

    public IDelegateCommand ChangeInstrumentCommand { get; }

    public IDelegateCommand OpenSettingsCommand { get; }

    public IDelegateCommand CancelOrdersCommand { get; }

    public IDelegateCommand OpenOrderCommand { get; }

    public IDelegateCommand ModifyOrderCommand { get; }

    public IDelegateCommand SetVolumeCommand { get; }

    public IDelegateCommand ShowAllButtonsCommand { get; }

    public IDelegateCommand ChangeScaleCommand { get; }

    public IDelegateCommand CancelLimitOrdersCommand { get; }

    public IDelegateCommand CancelStopOrdersCommand { get; }

    /// <summary>
    /// Returns the Copy() of the instrument candle that matches the interval. With no instrument,
    /// or for an interval not listed, it returns a new Candle(0).
    /// </summary>
    public Candle GetCandle(HistogramInterval interval)
    {
        if (this.SelectedInstrument == null)
        {
            return new Candle(0);
        }

        return interval switch
        {
            HistogramInterval.Contract => this.SelectedInstrument.Contract.Copy(),
            HistogramInterval.CurrentDay => this.SelectedInstrument.CurrDay.Copy(),
            HistogramInterval.CurrentMonth => this.SelectedInstrument.CurrMonth.Copy(),
            HistogramInterval.CurrentWeek => this.SelectedInstrument.CurrWeek.Copy(),
            HistogramInterval.LastDay => this.SelectedInstrument.LastDay.Copy(),
            HistogramInterval.LastMonth => this.SelectedInstrument.LastMonth.Copy(),
            HistogramInterval.LastWeek => this.SelectedInstrument.LastWeek.Copy(),
            _ => new Candle(0)
        };
    }

    /// <summary>
    /// Unlike GetCandle, this returns the instrument's CurrDay candle itself without calling Copy,
    /// or a new Candle(0) when no instrument is selected.
    /// </summary>
    public Candle GetCurrentDay() => this.SelectedInstrument?.CurrDay ?? new Candle(0);

    /// <summary>
    /// A non-zero number of seconds is placed between two looked-up text parts to form the replay
    /// panel title; for example, 5 yields prefix + "5" + suffix. Zero restores the default title.
    /// The assignment is posted to the UI thread.
    /// </summary>
    public void SetTimeToAutoCenter(int autoCenterTimeToSec)
    {
        var newTitle = autoCenterTimeToSec != 0
            ? $"{EmbeddedStringLoader.Lookup(1805259179)}{autoCenterTimeToSec}{EmbeddedStringLoader.Lookup(1805259196)}"
            : this.title;

        this.GuiAsync(() => this.replayPanelViewModel.PanelTitle = newTitle);
    }

    /// <summary>
    /// Shows the note in a dialog with a delete command and a default close/cancel command. The
    /// note's row is removed from the column only when the answer's id matches the delete id, so
    /// closing or cancelling keeps it.
    /// </summary>
    public void OpenNoteSettings(RowNote note, NotesColumn notesColumn)
    {
        var value = new NotesViewModel { Note = note, NotesColumn = notesColumn };
        var answer = this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805348252))
            .ShowDialog(
                new[]
                {
                    new UICommand
                    {
                        Id = EmbeddedStringLoader.Lookup(1805259151),
                        Caption = Strings.DeleteButton,
                    },
                    new UICommand
                    {
                        Id = EmbeddedStringLoader.Lookup(1805330534),
                        Caption = Strings.CloseButton,
                        IsDefault = true,
                        IsCancel = true
                    },
                },
                Strings.NoteSettingsTitle,
                IoCExtension.GetViewKey(typeof(DockedViewHost)),
                value,
                null,
                this);

        if (answer?.Id?.ToString() == EmbeddedStringLoader.Lookup(1805259151))
        {
            notesColumn.DeleteRow(note);
        }
    }

    /// <summary>
    /// Both events are raised on the UI thread, refresh first and then centering, so the view
    /// centers on refreshed data.
    /// </summary>
    public void Start()
    {
        this.GuiAsync(() =>
        {
            this.RaiseMarketDataRefreshed();
            this.RaiseCenterRequested();
        });
    }

    /// <summary>
    /// Every external event only asks DataVisibleBehavior for a throttled refresh rather than
    /// reloading directly.
    /// </summary>
    public void OnEventRaised(object sender, EventArgs e) => this.DataVisibleBehavior.RefreshThrottled();

    /// <summary>
    /// Recomputes menu state from the current flags, and the isEnable argument is not read.
    /// </summary>
    public void SetEnabled(bool isEnable) => this.UpdateIsMenu();

    /// <summary>
    /// The order matters. isLoading is set first so the LoadDataAsyncIfVisible call below can pass
    /// its gate. Handlers are attached and tick settings copied before the scale is computed and
    /// the depth manager built, and the title and portfolios are then refreshed. A null instrument
    /// is ignored.
    /// </summary>
    public void Subscribe(InstrumentFeed? instrument)
    {
        if (instrument == null)
        {
            return;
        }

        this.isLoading = true;
        this.AttachInstrument(instrument);
        this.TickSize = (decimal)instrument.TickSize;
        this.TickCost = instrument.TickCost;
        this.Digits = instrument.Digits;
        this.UpdateScaleValue();
        this.InitializeDepth(instrument);
        this.DisplayTitle = this.GetTitle(instrument.Name);
        this.OnNewPortfolios();
        this.LoadDataAsyncIfVisible();

        // An instrument whose data is not initialized is subscribed with the market data source.
        // Until it is initialized, LoadDataAsyncIfVisible returns early.
        if (!instrument.IsInitialized())
        {
            this.marketDataSource.SubscribeInstrument(instrument);
        }
    }

    /// <summary>
    /// Reverses AttachInstrument, including the WindowsUsedDom count, and also removes the candle
    /// listener that InitializeDepth added. A null instrument is ignored.
    /// </summary>
    public void Unsubscribe(InstrumentFeed? instrument)
    {
        if (instrument == null)
        {
            return;
        }

        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805259160), instrument);
        instrument.WindowsUsedDom--;
        instrument.OnNewTick -= this.DepthDataChanged;
        instrument.RemoveSecurityResultHandler(this.UpdateSelectedSecurity);
        instrument.RemoveCandleUpdated(this.OnCandleUpdated);
        instrument.RemoveTPlusLimitHandler(this.SelectedTPlusLimitChanged);
        instrument.RemoveCandleListener(this.UpdatePanelData);
    }

    /// <summary>
    /// Builds a fresh price scaler and depth manager for the instrument and wires its depth and
    /// best-quote events. OnSelectedInstrumentChanged detaches those handlers from the current
    /// manager when the instrument changes.
    /// </summary>
    public void InitializeDepth(InstrumentFeed? instrument)
    {
        if (instrument == null)
        {
            return;
        }

        this.scaleDomPriceScaler = new ScalePriceScaler(this);
        this.scaleDomManager = new ScaleDomManager((IDomManager)instrument.Dom, this.scaleDomPriceScaler);
        this.scaleDomManager.OnNewDepthData += this.ScaleDomManagerOnNewDepthData;
        this.scaleDomManager.BestBidAskUpdate += this.ScaleDomManager_BestBidAskUpdate;
        instrument.AddCandleListener(this.UpdatePanelData);
    }

    /// <summary>
    /// Captures the panel state to persist: account, trading and column settings, order inputs, T+
    /// limit, float size and canvas settings. The contract identifier is attached only when a
    /// contract is set.
    /// </summary>
    SmartDOMSettings IParameterizedViewModel<SmartDOMSettings>.GetParameter(ParameterTargets target) =>
        new SmartDOMSettings
        {
            SelectedAccountID = this.SelectedAccountID,
            TradingSettings = this.TradingSettings.ToTradingSettings(),
            Columns = this.ColumnsSettings.ColumnsSource.ToArray(),
            Volume = this.Volume,
            LimitPrice = this.LimitPrice,
            StopPrice = this.StopPrice,
            Locked = this.Locked,
            SelectedOrderType = this.SelectedOrderType,
            SelectedTif = this.SelectedTif,
            TPlusLimit = this.TPlusLimit,
            FloatSize = this.FloatSize,
            CanvasSettings = this.CanvasSettings
        }.SetContractIdentifier(this.Contract?.Identifier);

    /// <summary>
    /// Applies saved settings in the same field order as GetParameter.
    /// </summary>
    void IParameterizedViewModel<SmartDOMSettings>.ParameterOnChanged(
        ParameterSource type,
        SmartDOMSettings value)
    {
        this.SelectedAccountID = value.SelectedAccountID;
        this.TradingSettings.Model = value.TradingSettings;
        this.ColumnsSettings.ColumnsSource = new ObservableCollection<IColumn>(value.Columns);
        this.Volume = value.Volume;
        this.LimitPrice = value.LimitPrice;
        this.StopPrice = value.StopPrice;
        this.Locked = value.Locked;
        this.SelectedOrderType = value.SelectedOrderType;
        this.SelectedTif = value.SelectedTif;
        this.TPlusLimit = value.TPlusLimit;

        // On restore the saved width is used with the panel's current float height, or with the
        // saved height if none is known. For example, saved 300x500 with a current size of 420x700
        // gives 300x700. Any other source assigns FloatSize directly through its setter.
        if (type == ParameterSource.Restore
            && value.FloatSize.HasValue)
        {
            var singlePanelLayoutService = this.GetService<ICurrentLayoutPanelService>();
            var newFloatSize = value.FloatSize.Value;
            var floatSize = singlePanelLayoutService.TryGetFloatSize()
                ?? new Size(newFloatSize.Width, newFloatSize.Height);

            singlePanelLayoutService.SetFloatSizeIfSingle(new Size(newFloatSize.Width, floatSize.Height));
            this.CanvasSettings = value.CanvasSettings;
        }
        else
        {
            this.FloatSize = value.FloatSize;
            this.CanvasSettings = value.CanvasSettings;
        }

        // The contract is looked up only for sources other than Restore, so a restore keeps
        // whatever contract the panel already has.
        var id = InstrumentExtensions2.GetContractIdentifier((IContractSettings)value);

        if (id.HasValue)
        {
            var contractId = id.Value;

            if (type != ParameterSource.Restore)
            {
                this.Contract = this.instrumentsProvider.TryGetContractById(contractId);
            }
        }

        TraceExtensions.TraceParameterAction(this, type);

        // Only a restore triggers a load here, and it still passes through the isLoading,
        // visibility and initialization gate.
        if (type == ParameterSource.Restore)
        {
            this.LoadDataAsyncIfVisible();
        }
    }

    /// <summary>
    /// Returns a new default ClosingResponse without checking any panel state.
    /// </summary>
    ClosingResponse IClosableViewModel.RequestClose(CloseReason type) => new ClosingResponse();

    /// <summary>
    /// Releases what the constructor and Subscribe set up: the visibility handler and behavior, the
    /// replay panel, every connector subscription, the selected instrument's handlers and the
    /// messenger registration. CloseRequested is raised only after all of that.
    /// </summary>
    void IClosableViewModel.OnClose(CloseReason type)
    {
        this.DataVisibleBehavior.VisibilityChanged -= this.DataVisibleBehavior_DataVisibleChanged;
        this.DataVisibleBehavior.Dispose();
        this.replayPanelViewModel.HandleClose(type);
        ((IDataFeedHost)this.instrumentManager).RemoveConnectionStateListener(this.InstrumentManager_ConnectionStateChanged);
        ((IDataFeedConnector)this.instrumentManager).NewPortfolios -= this.DataFeedsConnector_NewPortfolios;
        this.instrumentManager.UnsubscribePortfolioUpdates(this.DataFeedsConnector_PortfolioChanged);
        ((IDataFeedConnector)this.instrumentManager).NewPositions -= this.DataFeedsConnector_PositionsChanged;
        ((IDataFeedConnector)this.instrumentManager).PositionsChanged -= this.DataFeedsConnector_PositionsChanged;
        ((IDataFeedConnector)this.instrumentManager).PortfoliosChanged -= this.DataFeedsConnector_PortfoliosChanged;
        ((IDataFeedConnector)this.instrumentManager).SearchSecuritiesResult -= this.DataFeedsConnector_SearchSecuritiesResult;
        this.replayPanelViewModel.Dispose();

        var instrument = this.SelectedInstrument;
        this.Unsubscribe(instrument);
        this.messenger.Unregister(this);
        this.RaiseCloseRequested();
    }

    /// <summary>
    /// A change of link group hands the new group number to ApplyContractToGroup along with this
    /// panel.
    /// </summary>
    void IGroupChangedListener.GroupOnChanged(int? oldValue, int? newValue) =>
        PanelContractExtensions.ApplyContractToGroup(this, newValue);

    private void DataVisibleBehavior_DataVisibleChanged(object? sender, FlagPairEventArgs e) => this.UpdateIsMenu();

    /// <summary>
    /// Hands the listed commands to ResourceHelpers.RefreshCommands. It runs at the end of every
    /// UpdateIsMenu call, so command availability follows menu, visibility and replay state.
    /// </summary>
    private void FillProviders()
    {
        ResourceHelpers.RefreshCommands(
            this,
            new IDelegateCommand[]
            {
                this.ShowAllButtonsCommand,
                this.CenterAllCommand,
                this.ClosePositionCommand,
                this.ReverseCommand,
                this.CancelAllCommand,
                this.CenterCommand,
                this.ClearAllCurrentTradesCommand,
                this.ClearTradesCommand,
                this.ClearAskCurrentTradesCommand,
                this.ClearBidCurrentTradesCommand,
                this.ClearAllDepthChangesCommand,
                this.LockedCommand,
                this.ReceiveOCOOrdersCommand,
                this.BuyBidCommand,
                this.BuyMarketCommand,
                this.BuyAskCommand,
                this.SellMarketCommand,
                this.ModifyOrderCommand,
                this.ChangeInstrumentCommand,
                this.SellAskCommand,
                this.SellBidCommand,
                this.CancelAsksCommand,
                this.CancelBidsCommand,
                this.SendOrderCommand,
                this.OpenSettingsCommand,
                this.OpenOrderCommand,
                this.SetVolumeCommand,
                this.CancelOrdersCommand,
                this.ChangeScaleCommand,
            });
    }

    /// <summary>
    /// load picks which of two template names is read, and both paths read and deserialize that
    /// file. Only the float width and the canvas settings are applied from the template. Any
    /// failure, such as a missing file or a payload that is not SmartDOMSettings, is logged and
    /// leaves the panel unchanged.
    /// </summary>
    private void SaveOrLoadTemplateByUser(bool load, bool resize)
    {
        try
        {
            var templateFileName = load
                ? EmbeddedStringLoader.Lookup(1805258904)
                : EmbeddedStringLoader.Lookup(1805258940);

            var templateFilePath = ((IAppDataPathProvider<PlatformPaths>)this.pathProvider).GetPath(
                PlatformPaths.SmartDOMLocalTemplates,
                templateFileName,
                true);

            var bytes = File.ReadAllBytes(templateFilePath);
            var data = this.serializer.Deserialize<ParameterTemplateSettings>(bytes, null, null);
            var smartDomSettings = data?.Value as SmartDOMSettings;

            if (smartDomSettings == null)
            {
                return;
            }

            // GetValueOrDefault yields a 0x0 size when either value is absent. With a current size
            // of 420x700 and a template size of 300x500, the panel first becomes 300x700, and with
            // resize true it is then set back to 420x700.
            var singlePanelLayoutService = this.GetService<ICurrentLayoutPanelService>();
            var floatSize = singlePanelLayoutService.TryGetFloatSize().GetValueOrDefault();
            var newFloatSize = smartDomSettings.FloatSize.GetValueOrDefault();

            singlePanelLayoutService.SetFloatSizeIfSingle(new Size(newFloatSize.Width, floatSize.Height));
            this.CanvasSettings = smartDomSettings.CanvasSettings;

            if (resize)
            {
                singlePanelLayoutService.SetFloatSizeIfSingle(floatSize);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805259120), ex, true);
        }
    }

    /// <summary>
    /// Updates only PortfolioViewModels that already exist, matching them to the changed portfolios
    /// by equality. Portfolios not yet in the list are added only when OnNewPortfolios rebuilds it.
    /// </summary>
    private void DataFeedsConnector_PortfoliosChanged(IEnumerable<Portfolio> portfolios)
    {
        this.GuiAsync(() =>
        {
            var changedPortfolios = portfolios.CastToArray();

            foreach (var item in this.PortfoliosSource ?? Enumerable.Empty<PortfolioViewModel>())
            {
                var portfolio = changedPortfolios.FirstOrDefault(d => d == item.Model);

                if (portfolio != null)
                {
                    item.SetPortfolio(portfolio);
                }
            }
        });
    }

    /// <summary>
    /// A null contract clears the instrument. Otherwise the market data source supplies the
    /// matching feed.
    /// </summary>
    private void ContractChanged(Contract? value)
    {
        this.SelectedInstrument = value is null ?
            null :
            this.marketDataSource.FindInstrument(value);
    }

    private void DataFeedsConnector_NewPortfolios(IEnumerable<Portfolio> newPortfolios) =>
        this.OnNewPortfolios();

    private void DataFeedsConnector_PortfolioChanged(Portfolio portfolio) => this.OnNewPortfolios();

    /// <summary>
    /// During replay the account id is not overwritten, so the saved live account survives. Without
    /// an instrument, only TradingManager is updated. Exceptions are logged instead of propagating
    /// into the property setter.
    /// </summary>
    private void SelectedPortfolioChanged(Portfolio? portfolio)
    {
        try
        {
            this.TradingManager.Portfolio = portfolio;

            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805375551));

            if (portfolio != null
                && !this.ReplayStateListener.IsConnected)
            {
                this.SelectedAccountID = portfolio.AccountID;
            }

            if (this.SelectedInstrument == null)
            {
                return;
            }

            this.SelectedSecurity = ((ISecurityResolver)this.instrumentManager).FindSecurity(this.SelectedInstrument, portfolio);
            this.UpdatePositionData();
            this.CurrentMarketDepthSource = this.GetCurrentMarketDepthSource();
        }
        catch (Exception exception)
        {
            LoggerHelper.LogError(this, this.GetType().Name, exception, true);
        }
    }

    /// <summary>
    /// Bid rows come first, then ask rows, and the result is materialized into an array so the
    /// bound value does not change while the view enumerates it.
    /// </summary>
    private IEnumerable<OBVENOMarketDepthEventArgs> GetCurrentMarketDepthSource()
    {
        if (this.scaleDomManager == null)
        {
            return Enumerable.Empty<OBVENOMarketDepthEventArgs>();
        }

        return this.scaleDomManager.GetBidRow.Concat(this.scaleDomManager.GetAskRow).ToArray();
    }

    private void DataFeedsConnector_SearchSecuritiesResult(
        SecurityFilter filter,
        Exception error,
        IEnumerable<Security> securities) => this.OnNewPortfolios();

    private void InstrumentManager_ConnectionStateChanged(TradingCoreConnectionState state, string message) =>
        this.LoadDataAsyncIfVisible();

    /// <summary>
    /// Runs only after Subscribe (isLoading), while data is visible and once the instrument reports
    /// it is initialized. It refreshes the logo flags, portfolios, positions and panel data without
    /// raising InstrumentChanging.
    /// </summary>
    private void LoadDataAsyncIfVisible()
    {
        if (!this.isLoading
            || !this.DataVisibleBehavior.IsDataVisible
            || this.SelectedInstrument?.IsInitialized() != true)
        {
            return;
        }

        this.ShowRithmicLogo = this.connectorNameProvider.IsEnabled();
        this.ShowDXFeedLogo = this.marketDepthGate.IsEnabled();
        this.OnNewPortfolios();
        this.DataFeedsConnector_PositionsChanged(((IDataFeedConnector)this.instrumentManager).Positions);
        this.UpdatePanelData(false);
    }

    /// <summary>
    /// Detaches the old instrument and the current depth manager's handlers, resets the loading
    /// gate and disables the menu until ApplyInstrumentHeader runs for the new data.
    /// </summary>
    private void OnSelectedInstrumentChanged(InstrumentFeed? oldValue, InstrumentFeed? newValue)
    {
        this.Unsubscribe(oldValue);

        if (this.scaleDomManager != null)
        {
            this.scaleDomManager.OnNewDepthData -= this.ScaleDomManagerOnNewDepthData;
            this.scaleDomManager.BestBidAskUpdate -= this.ScaleDomManager_BestBidAskUpdate;
        }

        this.isLoading = false;
        this.DataVisibleBehavior.SelectedInstrument = newValue;
        this.IsMenuEnabled = false;
    }

    /// <summary>
    /// With auto scale on, the factor comes from ControlExtensions.GetAutoScale for the selected
    /// instrument. Otherwise the custom scale from trading settings is used.
    /// </summary>
    private void UpdateScaleValue()
    {
        this.Scale = this.TradingSettings.UseAutoScale
            ? ControlExtensions.GetAutoScale(this.SelectedInstrument, true)
            : this.TradingSettings.CustomScale;
    }

    private string GetTitle(string instrumentName) =>
        EmbeddedStringLoader.Lookup(1805259080) + instrumentName + EmbeddedStringLoader.Lookup(1805338434);

    /// <summary>
    /// A null quote is ignored. A bid or ask quote updates its own side, and BestBidAsk always
    /// holds the latest quote of either side.
    /// </summary>
    private void ScaleDomManager_BestBidAskUpdate(OBVENOMarketDepthEventArgs? bestQuote)
    {
        if (bestQuote == null)
        {
            return;
        }

        if (bestQuote.type == OBVENO.Types.MarketDataType.Bid)
        {
            this.BestBid = bestQuote;
        }

        if (bestQuote.type == OBVENO.Types.MarketDataType.Ask)
        {
            this.BestAsk = bestQuote;
        }

        this.BestBidAsk = bestQuote;
    }

    private void OnCandleUpdated() => this.RaiseMarketDataRefreshed();

    /// <summary>
    /// Panel data is reloaded only while no security is selected yet. Position data is refreshed
    /// only when the callback concerns the selected instrument.
    /// </summary>
    private void UpdateSelectedSecurity(InstrumentFeed instrument, Security security, IDataFeedConnector dataFeedsConnector)
    {
        if (this.SelectedSecurity == null)
        {
            this.UpdatePanelData(false);
        }

        if (instrument == this.SelectedInstrument)
        {
            this.UpdatePositionData();
        }
    }

    private void SelectedTPlusLimitChanged(InstrumentFeed sender, TPlusLimits? value)
    {
        this.TPlusLimit = value;
    }

    /// <summary>
    /// The candle listener goes through this overload, so listeners receive InstrumentChanging
    /// before the refresh.
    /// </summary>
    private void UpdatePanelData()
    {
        this.UpdatePanelData(true);
    }

    /// <summary>
    /// Position, portfolio and depth refresh run inside the try, while column notification and
    /// InstrumentChanged run after it, so they happen even when the refresh throws.
    /// </summary>
    private void UpdatePanelData(bool raiseChanging)
    {
        if (raiseChanging)
        {
            this.RaiseInstrumentChanging();
        }

        try
        {
            this.UpdatePositionData();
            this.OnNewPortfolios();
            this.CurrentMarketDepthSource = this.GetCurrentMarketDepthSource();

            // With no bid, or a bid level of 0, the view is centered on the instrument's last
            // price instead.
            if (this.BestBid == null
                || this.BestBid.price == 0)
            {
                this.CenterByPrice = this.SelectedInstrument?.LastPrice;
            }

            this.GuiAsync(this.ApplyInstrumentHeader);
        }
        catch (Exception exception)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805259102), exception, true);
        }

        foreach (var column in this.ColumnsSettings.ColumnsSource ?? Enumerable.Empty<IColumn>())
        {
            column.OnChangeInstrument();
        }

        this.RaiseInstrumentChanged();
    }

    /// <summary>
    /// Runs on the UI thread. With a security known, stop and limit prices are reset to 0 and their
    /// step is set to the security's tick size, for example 0.25.
    /// </summary>
    private void ApplyInstrumentHeader()
    {
        this.DisplayTitle = this.GetTitle(this.SelectedInstrument?.Name ?? string.Empty);
        this.IsMenuEnabled = true;

        if (this.SelectedSecurity != null)
        {
            this.StopPrice = 0M;
            this.LimitPrice = 0M;
            this.StopPriceIncrement = this.SelectedSecurity.TickSize;
            this.LimitPriceIncrement = this.SelectedSecurity.TickSize;
        }
    }

    /// <summary>
    /// Rebuilds the portfolio list on the UI thread from the portfolios available for the selected
    /// instrument; the list is empty without one. In replay the first portfolio is taken. Otherwise
    /// the stored account id is matched: with accounts A and B, a saved B selects B, a saved C
    /// selects null, and no saved id selects A.
    /// </summary>
    private void OnNewPortfolios()
    {
        this.GuiAsync(() =>
        {
            var instrument = this.SelectedInstrument;
            var portfolios = instrument == null
                ? Enumerable.Empty<PortfolioViewModel>()
                : this.instrumentManager.GetPortfolios2(instrument).Select(this.CreatePortfolioViewModel);

            this.PortfoliosSource = new ObservableCollection<PortfolioViewModel>(portfolios);

            if (this.ReplayStateListener.IsConnected)
            {
                this.SelectedPortfolio = this.PortfoliosSource.FirstOrDefault()?.Model;
                return;
            }

            this.SelectedPortfolio = string.IsNullOrWhiteSpace(this.SelectedAccountID)
                ? this.PortfoliosSource.FirstOrDefault()?.Model
                : this.PortfoliosSource.FirstOrDefault(d => d.AccountID == this.SelectedAccountID)?.Model;
        });
    }

    private PortfolioViewModel CreatePortfolioViewModel(Portfolio portfolio)
    {
        var item = new PortfolioViewModel(portfolio);
        item.SetParentViewModel(this);
        return item;
    }

    /// <summary>
    /// With a scale of 1 the tick list is passed through unchanged. Otherwise each tick's price is
    /// aggregated by the scale, using its direction to decide between bid-side and ask-side
    /// rounding.
    /// </summary>
    private void DepthDataChanged(List<Tick> ticks)
    {
        var values = this.Scale == 1
            ? ticks
            : ticks
                .Select(d => d.ScaleIt(this.Scale, d.Direction == TradeDirection.Buy, true))
                .ToList();

        this.NewTradesSource = values;
    }

    private void ScaleDomManagerOnNewDepthData(List<OBVENOMarketDepthEventArgs> newDepthDatas)
    {
        try
        {
            this.CurrentMarketDepthSource = newDepthDatas;
        }
        catch (Exception exception)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805259069), exception, true);
        }
    }

    /// <summary>
    /// Re-resolves the security for the current instrument and portfolio, and returns early when
    /// none is found. It then refreshes orders and depth, updates T+ limits and collects this
    /// portfolio's positions for the instrument and limit.
    /// </summary>
    private void UpdatePositionData()
    {
        try
        {
            if (this.SelectedInstrument != null)
            {
                this.SelectedSecurity = ((ISecurityResolver)this.instrumentManager).FindSecurity(this.SelectedInstrument, this.SelectedPortfolio);

                if (this.SelectedSecurity == null)
                {
                    return;
                }

                this.TradingManager.RefreshOrders();

                var source = this.GetCurrentMarketDepthSource();

                this.CurrentMarketDepthSource = source;
            }

            this.UpdateTPlusLimits();

            var securityPositions = new List<Position>();

            if (this.SelectedPortfolio != null)
            {
                securityPositions = ((IDataFeedConnector)this.instrumentManager).Positions
                    .Where(d => d.Portfolio.AccountID == this.SelectedPortfolio.AccountID
                        && d.Security.Instrument == this.SelectedSecurity!.Instrument
                        && d.TPlusLimit == this.TPlusLimit)
                    .ToList();
            }

            // With no matching position, a placeholder for the current security, portfolio and
            // limit is added, so CurrentPosition is never left null here.
            if (!securityPositions.Any())
            {
                securityPositions.Add(new Position
                {
                    Security = this.SelectedSecurity,
                    Portfolio = this.SelectedPortfolio,
                    TPlusLimit = this.TPlusLimit,
                });
            }

            this.CurrentPosition = securityPositions.LastOrDefault();
            // The collected positions, or the placeholder, are replayed through the positions
            // handler so PnL, entry and risk info update the same way as for feed events.
            this.DataFeedsConnector_PositionsChanged(securityPositions);
        }
        catch (Exception exception)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805259020), exception, true);
        }
    }

    /// <summary>
    /// When limits exist and none is chosen, the instrument's stored limit is preferred over the
    /// session's default. When there are no limits and both security and portfolio are known, the
    /// choice is cleared. The selectable list is then refreshed.
    /// </summary>
    private void UpdateTPlusLimits()
    {
        var tPlusLimits = this.instrumentManager
            .GetTPlusLimits(this.SelectedSecurity, this.SelectedPortfolio)
            .CastToArray();

        if (tPlusLimits.Length != 0)
        {
            if (!this.TPlusLimit.HasValue)
            {
                this.TPlusLimit = this.SelectedInstrument!.TPlusLimit
                    ?? this.instrumentManager.GetTPlusLimit(this.SelectedSecurity, this.SelectedPortfolio);
            }
        }
        else if (this.SelectedSecurity != null
            && this.SelectedPortfolio != null)
        {
            this.TPlusLimit = null;
        }

        this.UpdateTPlusPortfolios();
    }

    /// <summary>
    /// Replaces the contents of the existing collection on the UI thread rather than assigning a
    /// new one. The collection is created in the constructor, which the null-forgiving operator
    /// relies on.
    /// </summary>
    private void UpdateTPlusPortfolios()
    {
        this.GuiAsync(() =>
        {
            var limits = this.instrumentManager.GetTPlusLimits(this.SelectedSecurity, this.SelectedPortfolio);
            this.TPlusLimitSource!.Clear();
            this.TPlusLimitSource.AddRange(limits);
        });
    }

    /// <summary>
    /// Without a security and portfolio the PnL fields are cleared. Otherwise only positions with
    /// the same account and instrument are used. RiskInfo sees all of them, but only the one with
    /// the current T+ limit becomes CurrentPosition. When several match, the last one wins.
    /// </summary>
    private void DataFeedsConnector_PositionsChanged(IEnumerable<Position> positions)
    {
        if (this.SelectedSecurity == null
            || this.SelectedPortfolio == null)
        {
            this.UpdateNetPnLFor(null);
            return;
        }

        foreach (var position in positions)
        {
            if (position.Portfolio.AccountID != this.SelectedPortfolio?.AccountID
                || position.Security.Instrument != this.SelectedSecurity?.Instrument)
            {
                continue;
            }

            this.RiskInfo.SetPosition(position);

            if (position.TPlusLimit != this.TPlusLimit)
            {
                continue;
            }

            // Detects a position going flat: if the previous volume was 3 and this update for the
            // same portfolio and security reports 0, and CloseOutstandingOrders is on, every
            // active order in TradingManager for the portfolio is cancelled.
            if (this.LastPositionVolume != 0M
                && this.CurrentPosition!.Portfolio == position.Portfolio
                && this.CurrentPosition.Security == position.Security
                && position.Volume == 0M
                && this.TradingSettings.CloseOutstandingOrders)
            {
                var portfolio = this.SelectedPortfolio;
                var ordersForClose = this.TradingManager.Orders
                    .Where(d => d.Portfolio == portfolio
                        && d.State == OrderStates.Active)
                    .ToArray();

                if (ordersForClose.Any())
                {
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805259235));

                    foreach (var order in ordersForClose)
                    {
                        ((IDataFeedConnector)this.instrumentManager).CancelOrder(order);
                    }
                }
            }

            // Recorded after the check above, so the next update compares against this volume.
            this.LastPositionVolume = position.Volume;
            this.CurrentPosition = position;
            this.UpdateNetPnLFor(position);
        }
    }

    /// <summary>
    /// Runs on the UI thread. A null or flat position clears PnL, entry and Flat to null. Otherwise
    /// they take the unrealized PnL, average price and volume. The currency prefix is set in both
    /// cases.
    /// </summary>
    private void UpdateNetPnLFor(Position? position)
    {
        this.GuiAsync(() =>
        {
            this.PnLPrefix = position.GetCurrencyString();

            if (position == null || position.Volume == 0)
            {
                this.PnL = default;
                this.Entry = default;
                this.Flat = default;
            }
            else
            {
                this.PnL = position.UnrealizedPnL;
                this.Entry = position.AveragePrice;
                this.Flat = position.Volume;
            }
        });
    }

    /// <summary>
    /// WindowsUsedDom counts attachments, one per Subscribe call. Unsubscribe decrements it and
    /// removes these same handlers.
    /// </summary>
    private void AttachInstrument(InstrumentFeed instrument)
    {
        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805259201), instrument);
        instrument.WindowsUsedDom++;
        instrument.OnNewTick += this.DepthDataChanged;
        instrument.AddSecurityResultHandler(this.UpdateSelectedSecurity);
        instrument.AddCandleUpdated(this.OnCandleUpdated);
        instrument.AddTPlusLimitHandler(this.SelectedTPlusLimitChanged);
    }

    private void RaiseInstrumentChanged()
    {
        this.InstrumentChanged?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseInstrumentChanging()
    {
        this.InstrumentChanging?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseMarketDataRefreshed()
    {
        this.MarketDataRefreshed?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseCenterRequested()
    {
        this.CenterRequested?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseTradesCleared()
    {
        this.TradesCleared?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseAskTradesCleared()
    {
        this.AskTradesCleared?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseBidTradesCleared()
    {
        this.BidTradesCleared?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseDepthChangesCleared()
    {
        this.DepthChangesCleared?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseLockChanged()
    {
        this.LockChanged?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseCloseRequested()
    {
        this.CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Menu items and scaling are enabled only when the header has been applied, the replay panel
    /// allows instrument changes and data is visible. The result also sets the panel's CanSettings
    /// and triggers a command refresh.
    /// </summary>
    private void UpdateIsMenu()
    {
        var allowChangeInstrument = this.replayPanelViewModel?.AllowChangeInstrument ?? false;
        var isEnabled = this.IsMenuEnabled & allowChangeInstrument
            && this.DataVisibleBehavior.IsDataVisible;

        this.IsScaleEnabled = isEnabled;
        ((PanelViewModelBase)this.PanelViewModel).CanSettings = isEnabled;
        this.FillProviders();
    }

    /// <summary>
    /// Lets the depth manager read the owner's current Scale on every call, so ChangeScaleCommand
    /// takes effect without rebuilding the manager. ScaleToLower and Scale(int) throw
    /// NotSupportedException, so only ScaleValue and Scale(int, bool) can be used.
    /// </summary>
    private sealed class ScalePriceScaler : IPriceScaler
    {
        private readonly SmartDomViewModel owner;

        public ScalePriceScaler(SmartDomViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            this.owner = owner;
        }

        public int ScaleValue => this.owner.Scale;

        public bool ScaleToLower => throw new NotSupportedException();

        /// <summary>
        /// Aggregates a price level by the owner's current scale, with isBid deciding the direction
        /// in which PriceExtensions.Scale rounds.
        /// </summary>
        public int Scale(int price, bool isBid) => PriceExtensions.Scale(price, this.owner.Scale, isBid, true);

        public decimal Scale(int price) => throw new NotSupportedException();
    }
}
