/*
 * Holds the connection state, the order, trade, position and security collections, the
 * per-account, per-connector and per-security lookup tables, and the private delegates behind the
 * public events of a connector that implements many feed, portfolio and order interfaces. The
 * constructor checks that every dependency is non-null, stores each one in a readonly field, names
 * the logger after the type and assigns Factory. Callers subscribe through the event accessors or
 * the Add/Remove and Subscribe/Unsubscribe methods. Each of these combines or removes a handler on
 * one of the private delegate fields, so code that raises events invokes those fields.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Providers;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Queue;

[Level(1)]
[ByteValues(0)]
internal sealed partial class TradingFeedConnector : BaseLoggerSource, IDataFeedSession, IDataFeedHost, IDataFeedConnector, ILoggerSource, IPortfolioSymbols, IFeedResolver, ISecurityResolver, IPortfolioLinker, ITradeHandler, IOrderProcessor, ISupportChangePosition
{
    #region Fields

    #region private fields

    private bool isConnected;
    private bool isDisposed;
    private bool isLoggedIn;
    private bool isConnecting;
    private IEntityFactory entityFactory;
    private bool isSynchronized;
    private string dataPath;
    /// <summary>
    /// Starts true so that it agrees with connectionState, which starts as Disconnected on the next
    /// line, before any connect attempt.
    /// </summary>
    private bool allDisconnected = true;
    private TradingCoreConnectionState connectionState = TradingCoreConnectionState.Disconnected;
    /// <summary>
    /// Being a HashSet, it holds each security at most once, so adding the same security twice
    /// leaves one entry.
    /// </summary>
    private HashSet<Security> subscribedSecurities = new();

    #endregion

    #region private readonly fields

    /// <summary>
    /// Several readonly field names differ from the constructor parameters they hold: orderBook2 is
    /// the tradeStore, clock is the positionCollection, headlessMode is the session and feedLogger
    /// is the commissionStore. Go by the types when tracing uses.
    /// </summary>
    private readonly IPortfolioRepository portfolioManager;
    private readonly ITradeStore orderBook2;
    private readonly IPositionCollection clock;
    private readonly IAmplitudeService amplitudeService;
    private readonly PlatformSettings platformSettings;
    private readonly IdGenerator idGenerator;
    private readonly TradingSession headlessMode;
    private readonly IConnectorManager connectorRegistry;
    private readonly IReplayDataConnector primaryConnector;
    private readonly HistoryMarketDataSource instrumentProvider;
    private readonly IConnectorNameProvider connectorNamer;
    private readonly ISoundPlayer notificationService;
    private readonly ICommissionStore feedLogger;
    private readonly IAccountInfoProvider accountInfoProvider;
    /// <summary>
    /// Neither flag has an initializer or is set by the constructor shown, so an instance built
    /// through it reads false for both.
    /// </summary>
    private readonly bool allowSimulation;
    private readonly bool allowReconnect;

    private readonly SerialThreadPool orderWorkQueue = new();
    private readonly List<Order> pendingOrders = new();
    /// <summary>
    /// Keyed by account string. Uses the synchronized dictionary type, unlike the plain List and
    /// Dictionary fields around it.
    /// </summary>
    private readonly SyncDictionary<string, IDataFeedConnector> accountConnectors = new();
    private readonly SyncDictionary<Security, IDataFeedConnector> connectorsBySecurity = new();
    private readonly Dictionary<SpreadSeries, HedgeFlattener> subscriptionStates = new();
    /// <summary>
    /// Tuple&lt;string, string&gt; compares its two strings by value, so a fresh tuple built from
    /// the same pair of strings finds an existing tracker.
    /// </summary>
    private readonly Dictionary<Tuple<string, string>, PositionTracker2> accountSecurityTrackers = new();
    private readonly List<MyTrade> myTrades = new();
    private readonly List<Order> orderBook = new();
    private readonly List<Order> cancelledOrders = new();
    private readonly List<Portfolio> portfolios = new();
    private readonly List<Position> positions = new();
    private readonly List<Security> securities = new();
    private readonly List<Order> activeOrders = new();
    /// <summary>
    /// Unlike the activeOrders list above, this set ignores a second add of the same Order, as
    /// judged by Order's equality.
    /// </summary>
    private readonly HashSet<Order> activeOrders2 = new();
    private readonly List<HedgeFlattener> instrumentRecords = new();
    private readonly object syncLock = new();
    private readonly List<IDataFeedConnector> connectors = new();
    /// <summary>
    /// The relay each subscribed connector's handlers were attached through, so ReleaseConnector
    /// can detach the same handlers.
    /// </summary>
    private readonly SyncDictionary<IDataFeedConnector, ConnectorEventRelay> connectorRelays = new();
    private readonly SyncDictionary<string, PositionTracker> accountStates = new();
    private readonly List<Order> ocoOrders = new();
    private readonly List<Pair<Order, Order>> ocoPairs = new();
    /// <summary>
    /// Maps each connector to the securities recorded for it. The list holds its own entries,
    /// separate from the securities field.
    /// </summary>
    private readonly Dictionary<IDataFeedConnector, List<Security>> securitiesByConnector = new();
    private readonly List<Order> orderBacklog = new();
    private readonly List<OrderTradeAggregator> orderGroups = new();
    private readonly List<Position> knownPositions = new();
    private readonly List<Order> activeStopOrders = new();
    /// <summary>
    /// For each security, a synchronized list of InstrumentFeed entries. The list stays
    /// synchronized when it is reached through this dictionary.
    /// </summary>
    private readonly SyncDictionary<Security, SyncList<InstrumentFeed>> depthListeners = new();
    private readonly List<Order> cancelingOrders = new();
    /// <summary>
    /// Three levels: security, then decimal price, then string key, then the MarketDepth. Decimal
    /// keys match by numeric value whatever their scale, so a lookup at 1.5m finds an entry stored
    /// at 1.50m.
    /// </summary>
    private readonly SyncDictionary<Security, SyncDictionary<decimal, SyncDictionary<string, MarketDepth>>> depthBooks = new();

    #endregion

    #region Private events

    /// <summary>
    /// These delegate fields are null until the first handler is added. Adding with += to null
    /// creates a single-handler delegate, and removing the last handler sets the field back to
    /// null, so code that raises events must check for null.
    /// </summary>
    private Action<bool> connectedChanged;
    private Action<IEnumerable<Portfolio>> portfoliosAdded;
    private Action<IEnumerable<Security>> securitiesHandlers;
    private Action<IEnumerable<Portfolio>> portfoliosChangedHandlers;
    private Action<IEnumerable<Position>> positionsChangedHandlers;
    private Action<Order> orderChangedHandlers;
    private Action<IEnumerable<Order>> newOrdersHandlers;
    private Action<IEnumerable<Position>> positionsAdded;
    private Action<IEnumerable<Position>> positionBatchHandlers;
    private Action<IEnumerable<MyTrade>> newMyTradesHandlers;
    private Action<string, Order> orderRejected;
    private Action<string, Order> orderCanceled;
    private Action<Order, Order, string> orderModifyFailed;
    private Action<IDataFeedConnector> connectorAddedHandlers;
    private Action<IDataFeedConnector> connectorDisconnected;
    private Action<Security> securityChanged;
    private Action<IDataFeedConnector, string> connectorError;
    private Action<TradingCoreConnectionState, string> connectionStateChanged;
    private Action<SecurityFilter, Exception, IEnumerable<Security>> searchSecuritiesResult;
    private Action<Security, Exception> registerSecurityResult;
    private Action<News> newNews;
    private Action<MarketDepth> bestBidAsk;
    private Action<IEnumerable<MarketDepth>> marketDepthBatchHandlers;
    private Action<IEnumerable<Trade>> newTrades;
    private Action<Portfolio> portfolioAddedHandlers;
    private Action<Portfolio> portfolioRemovedHandlers;

    #endregion

    #endregion

    /// <summary>
    /// Takes fifteen dependencies, all required. Parameter names and field names often differ, for
    /// example replayConnector goes to primaryConnector and historySource to instrumentProvider.
    /// </summary>
    public TradingFeedConnector(
        IEntityFactory factory,
        IdGenerator idGenerator,
        TradingSession session,
        IConnectorManager connectorManager,
        IReplayDataConnector replayConnector,
        HistoryMarketDataSource historySource,
        IConnectorNameProvider connectorNameProvider,
        ISoundPlayer soundPlayer,
        ICommissionStore commissionStore,
        IAccountInfoProvider accountInfoProvider,
        IPortfolioRepository portfolioRepository,
        ITradeStore tradeStore,
        IPositionCollection positionCollection,
        IAmplitudeService amplitudeService,
        PlatformSettings platformSettings)
    {
        // Every null check runs before any assignment, so a null argument throws
        // ArgumentNullException naming that parameter without touching any field.
        if (factory == null) throw new ArgumentNullException(nameof(factory));
        if (idGenerator == null) throw new ArgumentNullException(nameof(idGenerator));
        if (session == null) throw new ArgumentNullException(nameof(session));
        if (connectorManager == null) throw new ArgumentNullException(nameof(connectorManager));
        if (replayConnector == null) throw new ArgumentNullException(nameof(replayConnector));
        if (historySource == null) throw new ArgumentNullException(nameof(historySource));
        if (connectorNameProvider == null) throw new ArgumentNullException(nameof(connectorNameProvider));
        if (soundPlayer == null) throw new ArgumentNullException(nameof(soundPlayer));
        if (commissionStore == null) throw new ArgumentNullException(nameof(commissionStore));
        if (accountInfoProvider == null) throw new ArgumentNullException(nameof(accountInfoProvider));
        if (portfolioRepository == null) throw new ArgumentNullException(nameof(portfolioRepository));
        if (tradeStore == null) throw new ArgumentNullException(nameof(tradeStore));
        if (positionCollection == null) throw new ArgumentNullException(nameof(positionCollection));
        if (amplitudeService == null) throw new ArgumentNullException(nameof(amplitudeService));
        if (platformSettings == null) throw new ArgumentNullException(nameof(platformSettings));

        // Set to the plain type name "TradingFeedConnector", not the namespace-qualified name,
        // before any other setup.
        LoggerName = typeof(TradingFeedConnector).Name;
        this.idGenerator = idGenerator;
        headlessMode = session;
        connectorRegistry = connectorManager;
        primaryConnector = replayConnector;
        instrumentProvider = historySource;
        connectorNamer = connectorNameProvider;
        notificationService = soundPlayer;
        feedLogger = commissionStore;
        this.accountInfoProvider = accountInfoProvider;
        portfolioManager = portfolioRepository;
        orderBook2 = tradeStore;
        clock = positionCollection;
        this.amplitudeService = amplitudeService;
        this.platformSettings = platformSettings;

        // Assigned through the Factory property rather than a field, and done last, after every
        // injected service is stored.
        Factory = factory;
    }

    /// <summary>
    /// Method pair used instead of an event. Adding the same handler twice makes it run twice per
    /// raise.
    /// </summary>
    public void AddConnectedListener(Action<bool> handler)
    {
        connectedChanged += handler;
    }

    /// <summary>
    /// Removes the last matching registration. Removing a handler that was never added leaves the
    /// delegate unchanged.
    /// </summary>
    public void RemoveConnectedListener(Action<bool> handler)
    {
        connectedChanged -= handler;
    }

    /// <summary>
    /// Each custom accessor pair forwards to its private delegate field. Handlers added here are
    /// what the class invokes when it raises the event.
    /// </summary>
    public event Action<IEnumerable<Portfolio>> NewPortfolios
    {
        add => portfoliosAdded += value;
        remove => portfoliosAdded -= value;
    }
    public event Action<IEnumerable<Security>> NewSecurities
    {
        add => securitiesHandlers += value;
        remove => securitiesHandlers -= value;
    }
    public event Action<IEnumerable<Portfolio>> PortfoliosChanged
    {
        add => portfoliosChangedHandlers += value;
        remove => portfoliosChangedHandlers -= value;
    }
    public event Action<IEnumerable<Position>> PositionsChanged
    {
        add => positionsChangedHandlers += value;
        remove => positionsChangedHandlers -= value;
    }
    public event Action<Order> OrderChanged
    {
        add => orderChangedHandlers += value;
        remove => orderChangedHandlers -= value;
    }
    public event Action<IEnumerable<Order>> NewOrders
    {
        add => newOrdersHandlers += value;
        remove => newOrdersHandlers -= value;
    }
    /// <summary>
    /// NewPositions is backed by positionsAdded. That is separate from PositionsChanged
    /// (positionsChangedHandlers) and from SubscribePositions (positionBatchHandlers), although all
    /// three take IEnumerable&lt;Position&gt;.
    /// </summary>
    public event Action<IEnumerable<Position>> NewPositions
    {
        add => positionsAdded += value;
        remove => positionsAdded -= value;
    }

    /// <summary>
    /// Adds to positionBatchHandlers, a third position delegate that has no event wrapper. A
    /// handler added here is not reached through NewPositions or PositionsChanged.
    /// </summary>
    public void SubscribePositions(Action<IEnumerable<Position>> handler)
    {
        positionBatchHandlers += handler;
    }

    public void UnsubscribePositions(Action<IEnumerable<Position>> handler)
    {
        positionBatchHandlers -= handler;
    }

    public event Action<IEnumerable<MyTrade>> NewMyTrades
    {
        add => newMyTradesHandlers += value;
        remove => newMyTradesHandlers -= value;
    }
    /// <summary>
    /// Backed by orderRejected. Handlers receive a string first, then the Order.
    /// </summary>
    public event Action<string,Order> OrdersRegisterFailed
    {
        add => orderRejected += value;
        remove => orderRejected -= value;
    }
}
