/*
 * Connects a trading application to a Rithmic session for market data and order routing, and turns
 * the session's callbacks into the framework's securities, quotes, trades, orders, positions and
 * portfolios. OnConnect builds connection parameters on a shared single-thread processor, creates
 * the session, and then logs in. It either logs in directly through StartEngine, or first checks
 * each login one at a time through CreateConnects and LogIn, with the next check driven by
 * CheckLoginComplete messages. Every session callback is enqueued and dispatched by OnProcess;
 * messages that arrive before the connection is ready are buffered and replayed by
 * OnConnectReport. Disconnection goes from OnDisconnect to CloseConnection, then through an
 * asynchronous logout whose EngineDisposedMessage finally reaches CloseEngine and OnDisconnected.
 */
namespace BRARIVIA.Rithmic
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using OBVENO.DataFeedsCore;

    using com.omnesys.omne.om;
    using com.omnesys.rapi;

    using Utils.Common;
    using Utils.Common.Logging;

    #endregion

    /// <summary>
    /// Connector whose queued messages are RithmicMessage objects. The connection-state tracker's
    /// ready and connectivity callbacks decide when the connection counts as connected or lost.
    /// </summary>
    public class RithmicConnector : BaseConnector<RithmicMessage, string, string>
    {
        #region Static and constants

        /// <summary>
        /// Static, so every connector instance shares one processor. Parameter creation in
        /// OnConnect and the session objects built in CreateEngine both run their work through it.
        /// </summary>
        private static readonly AsyncOneThreadProcessor _asyncOneThreadProcessor = new AsyncOneThreadProcessor();

        #endregion

        #region Fields

        /// <summary>
        /// Per-security subscription counts. Add and Remove return the flags whose state changed,
        /// and SubscriptionType.None means no session call is needed.
        /// </summary>
        private readonly SubscriptionCounter<Security> _subscribedSecurities = new SubscriptionCounter<Security>();
        /// <summary>
        /// Runs OnTimer. OnConnect sets its period to 60 seconds, CheckOBVENOTime shortens it to 1
        /// second inside the session-open window, and CloseConnection disposes it.
        /// </summary>
        private readonly ResettableTimer _timer = new ResettableTimer();
        /// <summary>
        /// Holds messages that OnProcess receives while not connected. OnConnectReport re-enqueues
        /// them in arrival order after a successful connect, and CloseEngine discards them.
        /// </summary>
        private readonly List<RithmicMessage> _messageBeforeLoginComplete = new List<RithmicMessage>();
        /// <summary>
        /// Sessions still waiting for a login check. Access is always under a lock on this list,
        /// because tracker callbacks and queued messages both touch it.
        /// </summary>
        private readonly List<SessionParams> _connections = new List<SessionParams>();

        /// <summary>
        /// Reports readiness to OnConnectReport and connectivity to OnCheckLoginReport through the
        /// subscriptions made in the constructor.
        /// </summary>
        private readonly ConnectionStateTracker _manager;
        /// <summary>
        /// When both servers are the same, both elements refer to one parameter object, built once.
        /// </summary>
        private (RithmicConnectionParams connectionParams1, RithmicConnectionParams connectionParams2) _connectionsParams;
        /// <summary>
        /// Connection names built from the server name and the login's hash code. They are used as
        /// the environment and connection identifiers for the session.
        /// </summary>
        private (string tickerPlant, string orderPlant) _logins;

        private RithmicCallbackHandler _callbackHandler;
        private TradeRouteListInfo _tradeRouteListInfo;
        private RithmicSession _engine;
        private string _marketDataLogin;
        private string _ordersLogin;
        private TimeZoneInfo _serverTimeZone;
        private bool _allowMarketData = true;
        private bool _allowTrading = true;
        /// <summary>
        /// True from OnConnect until the first connect report or the first timer tick. While it is
        /// set, CloseEngine never passes true to OnDisconnected.
        /// </summary>
        private bool _firstConnect;
        /// <summary>
        /// Set only by the public disconnect path. It suppresses error raising, retry handling and
        /// the recovery flag for that shutdown.
        /// </summary>
        private bool _isInternalDisconnect;
        /// <summary>
        /// Set by the first valid trade tick and checked by OnTimer when
        /// DisconnectOnEmptyMarketData is on.
        /// </summary>
        private bool _marketDataReceived;
        /// <summary>
        /// Set when a disconnect carries an exception and cleared on a successful connect.
        /// OnConnect hands it to CreateParams, so the next attempt knows the previous one failed.
        /// </summary>
        private bool _internalCompleteLoginReceived;
        /// <summary>
        /// Guards CloseConnection against running twice for one shutdown. CloseEngine clears it.
        /// </summary>
        private bool _isClosingEngine;

        private readonly object _disposeLocker = new object();
        /// <summary>
        /// Re-entry guard for OnDisconnect. It is cleared only at the start of OnConnect, so later
        /// disconnect requests in the same session are ignored.
        /// </summary>
        private bool _isDiconnecting;
        private bool _checkLoginOnConnect = true;
        private string _marketDataPassword;
        private RithmicServerType _marketDataServer = RithmicServerType.RithmicPaperChicago;
        private string _ordersPassword;
        private RithmicServerType _ordersServer = RithmicServerType.RithmicPaperChicago;
        private bool _usePluginConnection;

        private string _serverTimeZoneName;
        private TimeSpan _serverOpenSessionTime;
        private TimeSpan _serverBeforeOpenSesionOffset;
        private TimeSpan _serverAfterOpenSesionOffset;

        #endregion

        #region Properties

        /// <summary>
        /// Hooks the timer and the tracker callbacks before any connect happens. The defaults give
        /// a session-open check window of 16:56:00 to 17:00:02 in the local time zone.
        /// </summary>
        public RithmicConnector()
            : base(true)
        {
            _timer.Activated += OnTimer;

            _manager = new ConnectionStateTracker(this);
            _manager.SubscribeReadyChanged(OnConnectReport);
            _manager.SubscribeConnectivityChanged(OnCheckLoginReport);

            // Stores a time-zone Id; OnConnect resolves it with FindSystemTimeZoneById.
            ServerTimeZone = TimeZoneInfo.Local.Id;
            ServerOpenSessionTime = new TimeSpan(17, 0, 0);
            ServerBeforeOpenSesionOffset = TimeSpan.FromMinutes(4);
            ServerAfterOpenSesionOffset = TimeSpan.FromSeconds(2);
        }

        /// <summary>
        /// When true, OnTimer disconnects a connected session that has not delivered any trade
        /// tick, unless the server clock is inside the session-open window.
        /// </summary>
        public bool DisconnectOnEmptyMarketData { get; set; }

        public bool AllowMarketData
        {
            get => _allowMarketData;
            set => _allowMarketData = value;
        }

        public bool AllowTrading
        {
            get => _allowTrading;
            set => _allowTrading = value;
        }

        /// <summary>
        /// Chooses the aggregated market-data connect point instead of the plain one in
        /// StartEngine.
        /// </summary>
        public bool AggregatedQuotes { get; set; }

        /// <summary>
        /// Selects the login path in OnConnect: true checks each login first through
        /// CreateConnects, false logs in at once through StartEngine.
        /// </summary>
        public bool CheckLoginOnConnect
        {
            get => _checkLoginOnConnect;
            set => _checkLoginOnConnect = value;
        }

        /// <summary>
        /// The setter refreshes LoggerName through OnChangedLogin. OrdersLogin does the same.
        /// </summary>
        public string MarketDataLogin
        {
            get => _marketDataLogin;
            set
            {
                _marketDataLogin = value;
                OnChangedLogin();
            }
        }

        public string MarketDataPassword
        {
            get => _marketDataPassword;
            set => _marketDataPassword = value;
        }

        public RithmicServerType MarketDataServer
        {
            get => _marketDataServer;
            set => _marketDataServer = value;
        }

        public string OrdersLogin
        {
            get => _ordersLogin;
            set
            {
                _ordersLogin = value;
                OnChangedLogin();
            }
        }

        public string OrdersPassword
        {
            get => _ordersPassword;
            set => _ordersPassword = value;
        }

        public RithmicServerType OrdersServer
        {
            get => _ordersServer;
            set => _ordersServer = value;
        }

        /// <summary>
        /// When set, OnConnect requires a running R|Trader Pro process, and the flag is passed to
        /// every SetEnvironment call.
        /// </summary>
        public bool UsePluginConnection
        {
            get => _usePluginConnection;
            set => _usePluginConnection = value;
        }

        public string ServerTimeZone
        {
            get => _serverTimeZoneName;
            set => _serverTimeZoneName = value;
        }

        /// <summary>
        /// Time of day added to the current UTC date to form the session-open moment in
        /// CheckOBVENOTime.
        /// </summary>
        public TimeSpan ServerOpenSessionTime
        {
            get => _serverOpenSessionTime;
            set => _serverOpenSessionTime = value;
        }

        /// <summary>
        /// Subtracted from the open moment to start the window in which a missing market data feed
        /// is tolerated.
        /// </summary>
        public TimeSpan ServerBeforeOpenSesionOffset
        {
            get => _serverBeforeOpenSesionOffset;
            set => _serverBeforeOpenSesionOffset = value;
        }

        /// <summary>
        /// Added to the open moment to end that window.
        /// </summary>
        public TimeSpan ServerAfterOpenSesionOffset
        {
            get => _serverAfterOpenSesionOffset;
            set => _serverAfterOpenSesionOffset = value;
        }
        #endregion

        #region Overrides

        public override bool IsSupportedServerOCO => false;
        public override bool IsSupportedStopOrders => true;
        /// <summary>
        /// Trading functions are reported as available only when the trading connection is enabled.
        /// </summary>
        public override bool IsSupportedTradingFunctions => AllowTrading;

        public override bool IsSupportedRussianMarket => false;
        public override bool IsSupportedAmericanFutures => true;
        public override bool IsSupportedAmericanStocks => false;
        
        /// <summary>
        /// Async void, so callers cannot await it. Failures inside the try block reach OnError,
        /// which starts a disconnect instead of throwing.
        /// </summary>
        protected override async void OnConnect()
        {
            // Resets every per-attempt flag, so a reconnect does not inherit the guards set by the
            // previous shutdown.
            _isDiconnecting = false;
            _firstConnect = true;
            _isInternalDisconnect = false;
            _marketDataReceived = false;
            _isClosingEngine = false;

            base.OnConnect();

            // With both connection types disabled there is nothing to log into, so the attempt
            // ends with an error.
            if (AllowMarketData == false && AllowTrading == false)
            {
                OnError(new Exception("Choose at least one connection type."));
                return;
            }


            if (AllowMarketData)
            {
                LoggerHelper.LogInfo(this,
                                     $"Integration: Enable market data connection. Login: {MarketDataLogin}, Server: {MarketDataServer}, UsePlugin: {UsePluginConnection}");
            }

            if (AllowTrading)
            {
                LoggerHelper.LogInfo(this, $"Integration: Enable trading connection. Login: {OrdersLogin}, Server: {OrdersServer}");
            }

            // The plug-in connection depends on an R|Trader Pro process already being logged in,
            // so the process is checked before any session is created.
            if (UsePluginConnection && !IsRTraderProRunning())
            {
                OnError(new Exception("Launch R|Trader Pro and log in to your account to use plug-in connection"));
                return;
            }

            try
            {
                // An unknown zone Id throws here and is reported through OnError.
                _serverTimeZone = TimeZoneInfo.FindSystemTimeZoneById(ServerTimeZone);

                // Builds the connection names and parameters on the shared processor before
                // CreateEngine reads them.
                await _asyncOneThreadProcessor.Run(() =>
                {
                    // With one server, a single name and a single parameter set serve both plants.
                    // If the market-data login's hash code were 123 on RithmicPaperChicago, the
                    // name would be RithmicPaperChicago123; with a null login the name is the
                    // server name alone.
                    if (MarketDataServer == OrdersServer)
                    {
                        var logins = $"{MarketDataServer}{MarketDataLogin?.GetHashCode()}";
                        _logins.tickerPlant = _logins.orderPlant = logins;
                        // The data folder name is a day stamp followed by the connection name,
                        // under DataPath.
                        var cp = RithmicHelpers.CreateParams(this, MarketDataServer, Path.Combine(DataPath, $"{DateTime.Now:yyyMMdd}_{logins}"), _internalCompleteLoginReceived);
                        _connectionsParams = (cp, cp);
                        return;
                    }

                    _logins.tickerPlant = $"{MarketDataServer}{MarketDataLogin?.GetHashCode()}";
                    _logins.orderPlant = $"{OrdersServer}{OrdersLogin.GetHashCode()}";

                    // Separate servers get separate parameter sets and separate data folders, each
                    // named after its own connection.
                    var CP1 = RithmicHelpers.CreateParams(this, MarketDataServer, Path.Combine(DataPath, $"{DateTime.Now:yyyMMdd}_{_logins.tickerPlant}"), _internalCompleteLoginReceived);
                    var CP2 = RithmicHelpers.CreateParams(this, OrdersServer, Path.Combine(DataPath, $"{DateTime.Now:yyyMMdd}_{_logins.orderPlant}"), _internalCompleteLoginReceived);
                    _connectionsParams = (CP1, CP2);
                });

                // Must run after the parameters exist, because CreateEngine reads
                // _connectionsParams and _logins.
                CreateEngine();

                // The first tick, 60 seconds on, either enforces DisconnectOnEmptyMarketData or,
                // if no connect report has cleared _firstConnect, treats the connect as timed out.
                _timer.Period = TimeSpan.FromSeconds(60);
                _timer.Reset();

                if (CheckLoginOnConnect)
                    CreateConnects();
                else
                    StartEngine();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }


        /// <summary>
        /// A disconnect requested by the user. Marking it internal keeps CloseEngine from raising
        /// an error or asking for recovery, and no exception is passed on.
        /// </summary>
        protected override void OnDisconnect()
        {
            _isInternalDisconnect = true;
            
            OnDisconnect(null, true);
        }

        /// <summary>
        /// Each connect gets a new callback handler whose messages go straight into Enqueue. The
        /// tracker watches market-data readiness only when market data is enabled, and trade alerts
        /// only when trading is enabled.
        /// </summary>
        private void CreateEngine()
        {
            _callbackHandler = new RithmicCallbackHandler();
            _callbackHandler.AddMessageHandler(Enqueue);

            _manager.SetMonitorEnabled(AllowMarketData);
            _manager.SetAlertsEnabled(AllowTrading);
            _manager.Reset();

            var CP1 = _connectionsParams.connectionParams1;
            var CP2 = _connectionsParams.connectionParams2;

            // The session is created from the first parameter set. SetEnvironment then runs once
            // per distinct server, so two servers register two environments under their own names.
            _engine = new RithmicSession(this, _asyncOneThreadProcessor, CP1.ConnectionParams);
            _engine.CreateEngine(OnError);

            if (MarketDataServer == OrdersServer)
            {
                _engine.SetEnvironment(_logins.tickerPlant, CP1, UsePluginConnection, OnError);
            }
            else
            {
                _engine.SetEnvironment(_logins.tickerPlant, CP1, UsePluginConnection, OnError);
                _engine.SetEnvironment(_logins.orderPlant, CP2, UsePluginConnection, OnError);
            }
        }

        /// <summary>
        /// Fills the list of sessions to check and starts the first check. Up to two entries are
        /// added: one per enabled side, or a single entry when both sides share server, login and
        /// password.
        /// </summary>
        private void CreateConnects()
        {
            var CP1 = _connectionsParams.connectionParams1;
            var CP2 = _connectionsParams.connectionParams2;

            lock (_connections)
            {
                _connections.Clear();

                // If the logins match but the passwords differ, two separate checks are queued
                // even on the same server.
                if (AllowMarketData && AllowTrading && MarketDataServer == OrdersServer
                    && MarketDataLogin == OrdersLogin
                    && MarketDataPassword == OrdersPassword)
                {
                    // both connections on 1 socket
                    _connections.Add(new SessionParams() { ConnectionName = _logins.tickerPlant, Login = MarketDataLogin, Password = MarketDataPassword, ConnectPoint = CP1.ConnectPoint });
                }
                else
                {
                    if (AllowMarketData)
                        _connections.Add(new SessionParams() { ConnectionName = _logins.tickerPlant, Login = MarketDataLogin, Password = MarketDataPassword, ConnectPoint = CP1.ConnectPoint });

                    if (AllowTrading)
                        _connections.Add(new SessionParams() { ConnectionName = _logins.orderPlant, Login = OrdersLogin, Password = OrdersPassword, ConnectPoint = CP2.ConnectPoint });
                }
            }

            LogIn();
        }

        /// <summary>
        /// The real login that follows every successful check, or that runs at once when checks are
        /// off. Each disabled side receives empty strings; the market-data side picks the
        /// aggregated or plain connect point, and the trading side uses the second parameter set's
        /// time-sales and PnL connect points.
        /// </summary>
        private void StartEngine()
        {
            var CP1 = _connectionsParams.connectionParams1;
            var CP2 = _connectionsParams.connectionParams2;


            _engine.Login(
                _callbackHandler,
                AllowMarketData ? _logins.tickerPlant : string.Empty,
                AllowMarketData ? MarketDataLogin : string.Empty,
                AllowMarketData ? MarketDataPassword : string.Empty,
                AllowMarketData ? AggregatedQuotes ? CP1.AggregatedMarketDataConnectPoint : CP1.MarketDataConnectPoint : string.Empty,
                AllowTrading ? _logins.orderPlant : string.Empty,
                AllowTrading ? OrdersLogin : string.Empty,
                AllowTrading ? OrdersPassword : string.Empty,
                AllowTrading ? CP2.TimeSalesConnectPoint : string.Empty,
                AllowTrading ? CP2.PnLConnectPoint : string.Empty,
                AllowTrading ? _logins.orderPlant : string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                OnError);
        }

        /// <summary>
        /// Checks one pending session at a time. It marks the first entry as started so
        /// OnCheckLoginReport can find it, and when the list is empty it does the full login. For
        /// two sessions the order is: check one, success removes it, the next LogIn checks two,
        /// success removes it, and the next LogIn calls StartEngine.
        /// </summary>
        private void LogIn()
        {
            lock (_connections)
            {
                var param = _connections.FirstOrDefault();
                if (param != null)
                {
                    param.IsStarted = true;
                    _engine.LoginRepository(_callbackHandler, param.ConnectionName, param.Login, param.Password, param.ConnectPoint, OnError);
                }
                else
                    StartEngine();
            }
        }

        /// <summary>
        /// Runs at most once per connect attempt. Only a disconnect that is not user-initiated and
        /// carries an exception marks the next attempt as following a failure, and logs the
        /// exception when asked to.
        /// </summary>
        private void OnDisconnect(Exception exception, bool logIOException)
        {
            if (_isDiconnecting)
                return;

            _isDiconnecting = true;

            if (!_isInternalDisconnect)
            {
                if (exception != null)
                {
                    _internalCompleteLoginReceived = true;

                    if (logIOException)
                        LoggerHelper.LogError(this, "OnDisconnect", exception, true);
                }

            }
            CloseConnection(exception);
        }

        #endregion

        #region Plugin process
        /// <summary>
        /// Looks the process up under two name spellings.
        /// </summary>
        private bool IsRTraderProRunning() => Process.GetProcessesByName("rtraderpro").Any() || Process.GetProcessesByName("RTraderPro").Any();
        #endregion

        #region Connection 

        /// <summary>
        /// The flag is tested and set under a lock, so concurrent error paths start only one
        /// shutdown. With a live session, the shutdown finishes asynchronously: the logout callback
        /// enqueues an EngineDisposedMessage, which OnProcess lets through even when not connected
        /// and which then calls CloseEngine.
        /// </summary>
        private void CloseConnection(Exception exception)
        {
            lock (_disposeLocker)
            {
                if (_isClosingEngine)
                    return;

                _isClosingEngine = true;
            }

            LoggerHelper.LogInfo(this, "RithmicConnector::CloseConnection");
            // Stops further timer ticks from starting another disconnect during shutdown.
            _timer.Dispose();

            if (_engine != null)
            {
                _engine.Logout(() => Enqueue(new EngineDisposedMessage(exception)));
                return;
            }

            CloseEngine(exception);
        }

        /// <summary>
        /// Handles two cases. First, a connected session with no trade ticks while
        /// DisconnectOnEmptyMarketData is on: inside the open window the timer switches to 1-second
        /// polling, and outside it the connection is dropped. Second, if the first tick arrives
        /// before any connect report, the connect is treated as timed out.
        /// </summary>
        private void OnTimer()
        {
            if (IsConnected && !_marketDataReceived && DisconnectOnEmptyMarketData)
            {
                if (CheckOBVENOTime())
                {
                    // Polling each second keeps the session alive until the window closes or a
                    // tick sets _marketDataReceived; the first poll after the window closes
                    // disconnects if no data came.
                    _timer.Period = TimeSpan.FromSeconds(1);
                    _timer.Reset();
                    return;
                }

                OnDisconnect(new FatalConnectionErrorEcxeption("ApplicationTimerError"), true);
                return;
            }

            if (_firstConnect) 
            {
                _firstConnect = false;  
                OnDisconnect(new FatalConnectionErrorEcxeption("TimeoutMarketDataAfterConnection"), true);
            }
        }

        /// <summary>
        /// Returns true when the server-zone clock lies within the window around the session open.
        /// The window is anchored on the current UTC calendar date. With open 17:00, 4 minutes
        /// before and 2 seconds after, the window is 16:56:00 to 17:00:02, and a server time of
        /// 16:58:00 returns true.
        /// </summary>
        private bool CheckOBVENOTime()
        {
            var localTime = DateTime.UtcNow;
            var serverTime = TimeZoneInfo.ConvertTimeFromUtc(localTime, _serverTimeZone);

            var marketOpenDateTime = localTime.Date.Add(ServerOpenSessionTime);
            var startChecking = marketOpenDateTime.Subtract(ServerBeforeOpenSesionOffset);
            var endChecking = marketOpenDateTime.Add(ServerAfterOpenSesionOffset);

            LoggerHelper.LogInfo(this, "OnTimer: {0}, checking time {2} -> {3}. OBVENO opened in {1}.", serverTime, marketOpenDateTime, startChecking, endChecking);

            if (serverTime >= startChecking && serverTime <= endChecking)
                return true;

            return false;
        }

        /// <summary>
        /// Every session error callback ends in a logged disconnect.
        /// </summary>
        private void OnError(Exception exception)
        {
            OnDisconnect(exception, true);
        }

        /// <summary>
        /// Order request failures go through the queue, so OnOrderActionError handles them on the
        /// message-processing path.
        /// </summary>
        private void OnRegisterOrderError(OBVENO.DataFeedsCore.Order order, Exception exception)
        {
            Enqueue(new OrderErrorMessage(order, exception));
        }
        #endregion

        #region Requests

        /// <summary>
        /// Resolves the route first, then builds the request that matches the order type. Send
        /// failures arrive later through the callback as OrderErrorMessage. Orders of type Unknown
        /// are silently skipped, and any other unlisted type throws.
        /// </summary>
        protected override void OnRegisterOrder(OBVENO.DataFeedsCore.Order order)
        {
            var route = GetRoute(order);
            switch (order.Type)
            {
                case OrderTypes.Limit:
                    _engine.SendOrder(RithmicHelpers.CreateNew(order, route), ex => OnRegisterOrderError(order, ex));
                    break;
                case OrderTypes.Market:
                    _engine.SendOrder(RithmicHelpers.CreateMarket(order, route), ex => OnRegisterOrderError(order, ex));
                    break;
                case OrderTypes.Stop:
                    _engine.SendOrder(RithmicHelpers.CreateStop(order, route), ex => OnRegisterOrderError(order, ex));
                    break;
                case OrderTypes.StopLimit:
                    _engine.SendOrder(RithmicHelpers.CreateStopLimit(order, route), ex => OnRegisterOrderError(order, ex));
                    break;

                case OrderTypes.Unknown:

                    break;
                default:
                    throw new ArgumentOutOfRangeException("order");
            }
        }

        /// <summary>
        /// Requires that the order has received at least one server update, because
        /// OnOrderUpdateMessage stores its LineInfo in Parent. That info supplies the account,
        /// order number and entry type for the cancel.
        /// </summary>
        protected override void OnCancelOrder(OBVENO.DataFeedsCore.Order order, long extId)
        {
            var info = (LineInfo)order.Parent;
            _engine.CancelOrder(info.Account, info.OrderNum, info.EntryType, string.Empty, string.Empty, null, ex => OnRegisterOrderError(order, ex));
        }

        /// <summary>
        /// Without a code, the Id is parsed as symbol@exchange, the form ProcessRefDataMessage
        /// gives security codes; "ESZ4@CME" yields symbol ESZ4 and exchange CME. An Id with no '@'
        /// makes items[1] throw.
        /// </summary>
        protected override void OnSearchSecurities(SecurityFilter filter)
        {
            string symbol;
            string exchange;

            if (filter.Code == null)
            {
                var items = filter.Id.Split('@');

                symbol = items[0];
                exchange = items[1];
            }
            else
            {
                symbol = RithmicHelpers.ConvertSymbol(filter);
                exchange = RithmicHelpers.ConvertExchange(filter.Exchange);
            }

            // The lookup object travels as context with both requests and collects the two replies
            // that OnPriceIncrMessage and OnRefDataMessage complete.
            var tag = new SecurityLookup(filter)
            {
                Symbol = symbol,
                Exchange = exchange,
                ContractCacheKey = RithmicHelpers.GetContractCacheKey(symbol, exchange)
            };

            // Price increments are always requested, but reference data only with market data
            // enabled. OnPriceIncrMessage uses the same rule to decide when a lookup is complete.
            _engine.GetPriceIncrInfo(exchange, symbol, tag);

            if (AllowMarketData)
                _engine.GetRefData(exchange, symbol, tag);
        }

        protected override void OnSearchSecurities(string securityId)
        {
            OnSearchSecurities(new SecurityFilter { Id = securityId });
        }

        #region Subscriptions

        protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            OnMarketDataSubscriptionChanged(security, subscriptionTypes, true);
        }

        protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            OnMarketDataSubscriptionChanged(security, subscriptionTypes, false);
        }

        /// <summary>
        /// Updates the counter and queues a change only when some flag actually changed. The
        /// message carries the full current set of types first and the changed flags second.
        /// </summary>
        private void OnMarketDataSubscriptionChanged(Security security, SubscriptionType subscriptionTypes, bool registration)
        {
            var subsctibedTypesFlags = registration
                                       ? _subscribedSecurities.Add(security, subscriptionTypes)
                                       : _subscribedSecurities.Remove(security, subscriptionTypes);

            if (subsctibedTypesFlags == SubscriptionType.None)
                return;

            var acceptedTypes = _subscribedSecurities.Get(security);
            Enqueue(new ChangeSubscriptionMessage(security, acceptedTypes, subsctibedTypesFlags));
        }
        #endregion

        protected override ISecurityPositionManager CreatePositionManager(Position position)
        {
            return new SecurityPositionManager(this, position);
        }

        protected override void OnClosePosition(Position position)
        {
            // The portfolio's Data holds the AccountInfo stored by OnAccountListResponse.
            var account = (AccountInfo)position.Portfolio.Data;
            var symbolSpec = RithmicHelpers.GetSymbolSpec(position.Security);
            _engine.ExitPosition(account, symbolSpec.GetExchange(), symbolSpec.GetSymbol(), Constants.ORDER_ENTRY_TYPE_MANUAL, null, null);
        }

        protected override void OnClosePositions(Portfolio portfolio)
        {
            var account = (AccountInfo)portfolio.Data;
            // Passes null exchange and symbol, so the exit request names only the account.
            _engine.ExitPosition(account, null, null, Constants.ORDER_ENTRY_TYPE_MANUAL, null, null);
        }
        #endregion


        #region Message processing

        /// <summary>
        /// While not connected, everything except connection alerts, check-login completions and
        /// session disposal is buffered. Those three types drive the connection itself and must get
        /// through. Unlisted message types throw.
        /// </summary>
        protected override void OnProcess(RithmicMessage message)
        {
            if (!IsConnected && message.MessageType != MessageTypes.Alert  // connections alerts
                     && message.MessageType != MessageTypes.CheckLoginComplete
                     && message.MessageType != MessageTypes.REngineDisposed
            )
            {
                _messageBeforeLoginComplete.Add(message);
                return;
            }


            switch (message.MessageType)
            {

                case MessageTypes.Alert:
                    OnAlert((AlertMessage)message);
                    break;
                case MessageTypes.CheckConnection:
                    OnCheckConnection();
                    break;
                case MessageTypes.OrderFill:
                    OnOrderFillMessage((FillMessage)message);
                    break;
                case MessageTypes.OrderUpdate:
                    OnOrderUpdateMessage((LineMessage)message);
                    break;
                case MessageTypes.PnlUpdate:
                    OnPnlUpdateMessage((PnlMessage)message);
                    break;
                case MessageTypes.Error:
                    RaiseError(new Exception(((ErrorTextMessage)message).GetPayload()));
                    break;
                case MessageTypes.OrderFailure:
                    OnOrderFailureMessage(((OrderFailureMessage)message).GetPayload());
                    break;
                case MessageTypes.OrderNotCancelled:
                    OnOrderNotCancelledMessage(((NotCancelledMessage)message).GetPayload());
                    break;
                case MessageTypes.OrderReject:
                    OnOrderRejectMessage(((OrderRejectMessage)message).GetPayload());
                    break;
                case MessageTypes.OrderActionError:
                    OnOrderActionError((OrderErrorMessage)message);
                    break;
                case MessageTypes.ChangeSubscription:
                    OnChangeSubscription((ChangeSubscriptionMessage)message);
                    break;
                case MessageTypes.SubscribeError:
                    OnSubscribeError((SubscribeFailure)message);
                    break;
                case MessageTypes.AccountListInfo:
                    OnAccountListResponse((AccountListMessage)message);
                    break;
                case MessageTypes.OrderReplay:
                    // Each replayed order goes through the same path as a live order update.
                    foreach (LineInfo lineInfo in ((OrderReplayMessage)message).GetPayload().Orders)
                    {
                        var msg = new LineMessage(lineInfo);
                        OnOrderUpdateMessage(msg);
                    }
                    break;
                case MessageTypes.PnLReplay:
                    foreach (PnlInfo pnlInfo in ((PnlReplayMessage)message).GetPayload().PnlInfoList)
                    {
                        var msg = new PnlMessage(pnlInfo, MessageTypes.PnlUpdate);
                        OnPnlUpdateMessage(msg);
                    }
                    break;
                case MessageTypes.ExecutionsReplay:
                    var replay = (ExecutionReplayMessage)message;
                    // A replay with a non-zero response code is dropped whole.
                    if (replay.GetPayload().RpCode != 0)
                        break;
                    foreach (OrderFillReport orderFillReport in replay.GetPayload().Executions)
                    {
                        var msg = new FillMessage(orderFillReport);
                        OnOrderFillMessage(msg);
                    }
                    break;
                case MessageTypes.TradeRoutes:
                    {
                        var msg = (TradeRouteListMessage)message;
                        // Kept for GetRoute, which needs it before any order can be routed
                        // automatically.
                        _tradeRouteListInfo = msg.GetPayload();
                        break;
                    }
                case MessageTypes.RefDataInfo:
                    {
                        var msg = (RefDataMessage)message;
                        OnRefDataMessage(msg);
                        break;
                    }
                case MessageTypes.PriceIncrInfo:
                    {
                        var msg = (PriceIncrMessage)message;
                        OnPriceIncrMessage(msg);
                        break;
                    }
                case MessageTypes.AskInfo:
                    OnAskInfoMessage((AskMessage)message);
                    break;
                case MessageTypes.BidInfo:
                    OnBidInfoMessage((BidMessage)message);
                    break;
                case MessageTypes.BestAskInfo:
                    OnBestAskInfoMessage((AskMessage)message);
                    break;
                case MessageTypes.BestBidInfo:
                    OnBestBidInfoMessage((BidMessage)message);
                    break;
                case MessageTypes.TradeInfo:
                    OnTradeInfoMessage((TradeMessage)message);
                    break;
                case MessageTypes.OrderBookInfo:
                    OnOrderBookMessage((OrderBookMessage)message);
                    break;
                case MessageTypes.CheckLoginComplete:
                    // Moves on to the next login check, or to the full login once none remain.
                    LogIn();
                    break;
                case MessageTypes.PositionExitInfo:
                    OnPositionExitMessage((PositionExitMessage)message);
                    break;
                case MessageTypes.REngineDisposed:
                    OnEngineDisposeMessage((EngineDisposedMessage)message);
                    break;
                case MessageTypes.ReplayPnL:
                case MessageTypes.OrderCancel:
                case MessageTypes.ModifyReport:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(message.MessageType), message.MessageType, null);
            }
        }

        /// <summary>
        /// Quiet-heartbeat alerts on the history and trading-system connections become error
        /// messages that are raised through the Error case; other quiet heartbeats are only logged.
        /// Every other alert type goes to the tracker, which may fire the ready or connectivity
        /// callbacks.
        /// </summary>
        private void OnAlert(AlertMessage message)
        {
            var report = message.GetPayload();
            if (report.AlertType == AlertType.QuietHeartbeat)
            {
                if (report.ConnectionId == ConnectionId.History || report.ConnectionId == ConnectionId.TradingSystem)
                    Enqueue(new ErrorTextMessage(report.Message));
                else
                    LoggerHelper.LogInfo(this, report.Message);
            }
            else
            {
                _manager.HandleAlert(message);
            }
        }

        /// <summary>
        /// Tracker callback for the login check in progress. First throws if no session is marked
        /// as started. Success removes the checked session and queues a message; failure ends the
        /// connection.
        /// </summary>
        private void OnCheckLoginReport(bool success)
        {
            lock (_connections)
            {
                var started = _connections.First(p => p.IsStarted);

                if (success)
                {
                    LoggerHelper.LogInfo(this, "Integration: Login check completed");
                    _connections.Remove(started);
                    Enqueue(new SessionLoggedOutMessage());
                    return;
                }

                OnDisconnect(new FatalConnectionErrorEcxeption("TimeoutMarketDataAfterConnection"), true);
            }
        }

        /// <summary>
        /// Maps requested types to session flags (Ticks to Prints, Level1 to Best, Depth to
        /// Quotes). The message's first type set is the full current set, and the second is the
        /// changed flags.
        /// </summary>
        private void OnChangeSubscription(ChangeSubscriptionMessage message)
        {
            if (!IsConnected)
                return;

            var security = message.GetSecurity();
            var newSubscribedTypes = message.GetSubscriptionType();
            var oldSubscribedTypes = message.GetSecondarySubscriptionType();
            LoggerHelper.LogInfo(this, "Changed subscription {0} {1}", security.Code, newSubscribedTypes);

            try
            {
                var subscriptionFlags = default(SubscriptionFlags);
                if ((newSubscribedTypes & SubscriptionType.Ticks) == SubscriptionType.Ticks)
                    subscriptionFlags |= SubscriptionFlags.Prints;
                if ((newSubscribedTypes & SubscriptionType.Level1) == SubscriptionType.Level1)
                    subscriptionFlags |= SubscriptionFlags.Best;
                if ((newSubscribedTypes & SubscriptionType.Depth) == SubscriptionType.Depth)
                    subscriptionFlags |= SubscriptionFlags.Quotes;

                var symbolSpec = RithmicHelpers.GetSymbolSpec(security);

                // The XOR is None only when the changed flags equal the full set, as on a first
                // subscription. Otherwise the old subscription is dropped and rebuilt from the
                // full set. Adding Depth to an existing Ticks subscription, with Depth as the
                // change, gives Ticks, so the feed resubscribes with Prints and Quotes.
                if ((newSubscribedTypes ^ oldSubscribedTypes) != SubscriptionType.None)
                {
                    _engine.Unsubscribe(symbolSpec.GetExchange(), symbolSpec.GetSymbol());
                }

                // An empty flag set means nothing remains to subscribe after the unsubscribe.
                if (subscriptionFlags == default(SubscriptionFlags))
                    return;

                _engine.Subscribe(symbolSpec.GetExchange(), symbolSpec.GetSymbol(), subscriptionFlags, security, error => Enqueue(new SubscribeFailure(message, error)));

                // Depth needs an initial book snapshot besides the incremental updates.
                if ((subscriptionFlags & SubscriptionFlags.Quotes) == SubscriptionFlags.Quotes)
                    _engine.RebuildBook(symbolSpec.GetExchange(), symbolSpec.GetSymbol(), security, error => Enqueue(new SubscribeFailure(message, error)));

            }
            catch (Exception ex)
            {
                Enqueue(new SubscribeFailure(message, ex));
            }
        }

        /// <summary>
        /// Unknown-instrument errors are logged and not reported further. Other errors report the
        /// failure for the flags that changed.
        /// </summary>
        private void OnSubscribeError(SubscribeFailure message)
        {
            var request = message.GetPayload();
            var error = message.GetException();

            LoggerHelper.LogError(this, "OnSubscribeError: " + request.GetSecurity().Code + " (" + error.Message + ")");

            if (error.Message.Contains("No such instrument"))
                return;

            RaiseRegisterSecurityResult(request.GetSecurity(), request.GetSecondarySubscriptionType(), error);
        }

        /// <summary>
        /// Reference-data half of a security lookup. A NaN point value or response code 7 marks the
        /// lookup as failed. Otherwise expiration comes from ExpirationTime as Unix seconds, or
        /// else from Expiration read as four year, two month and two day digits; a parse failure is
        /// logged and the expiration stays unset.
        /// </summary>
        private void OnRefDataMessage(RefDataMessage message)
        {
            var report = message.GetPayload();
            var tag = (SecurityLookup)report.Context;

            if (tag.IsError)
                return;

            if (double.IsNaN(report.SinglePointValue))
            {
                LoggerHelper.LogWarn(this, $"RefData single point value return NaN reject. Security code {tag.ContractCacheKey}");
                tag.IsError = true;
            }
            else if (report.RpCode == 7)
            {
                LoggerHelper.LogWarn(this, $"RefData single point value return 7 reject. Security code {tag.ContractCacheKey}");
                tag.IsError = true;
            }
            else
            {
                try
                {
                    if (report.ExpirationTime != null)
                    {
                        var expirationTimestamp = DateTimeExtensions.FromUnixTimestamp(Convert.ToInt32(report.ExpirationTime));
                        tag.Expiration = expirationTimestamp;
                    }
                    else
                    {
                        var year = Convert.ToInt32(report.Expiration.Substring(0, 4));
                        var month = Convert.ToInt32(report.Expiration.Substring(4, 2));
                        var day = Convert.ToInt32(report.Expiration.Substring(6, 2));
                        tag.Expiration = new DateTime(year, month, day);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.LogWarn(this, "RefData parse expiration date failed", ex);
                }

                tag.TickCost = (decimal)report.SinglePointValue;
                // Full tick cost is the point value times tick size: a point value of 50 with tick
                // size 0.25 gives 12.5. If the price increment has not arrived yet,
                // OnPriceIncrMessage recomputes it.
                tag.TickCostFullSize = tag.TickCost * tag.TickSize;
                tag.Instrument = report.Description;
            }

            tag.RefDataReceived = true;

            // The lookup is published once both replies are in, or as soon as it has failed.
            if (tag.IsError || (tag.PriceIncrReceived && tag.RefDataReceived))
            {
                ProcessRefDataMessage(tag);
            }
        }

        /// <summary>
        /// Price-increment half of the lookup. The first row's increment becomes the tick size, and
        /// an empty row list leaves it unchanged. Without market data no reference data was
        /// requested, so this reply alone completes the lookup.
        /// </summary>
        private void OnPriceIncrMessage(PriceIncrMessage message)
        {
            var report = message.GetPayload();
            var tag = (SecurityLookup)report.Context;

            if (tag.IsError)
                return;

            if (report.RpCode == 7)
            {
                LoggerHelper.LogError(this, $"RefData single point value return reject. Security code {tag.ContractCacheKey}");
                tag.IsError = true;
            }
            else if (report.Rows.Count > 0)
            {
                var priceIncr = report.Rows[0];
                tag.TickSize = (decimal)priceIncr.PriceIncr;

                // Covers the order in which reference data arrived first and computed the full
                // cost with a zero tick size.
                if (tag.TickCostFullSize == 0 && tag.TickCost != 0)
                {
                    tag.TickCostFullSize = tag.TickCost * tag.TickSize;
                }

            }
            else
            {
                LoggerHelper.LogWarn(this, "PriceIncr message empty rows list");
            }

            tag.PriceIncrReceived = true;

            if (tag.IsError)
            {
                ProcessRefDataMessage(tag);
            }

            if (AllowMarketData) 
            {
                if (tag.PriceIncrReceived && tag.RefDataReceived)
                    ProcessRefDataMessage(tag);
            }
            else
            {
                ProcessRefDataMessage(tag);
            }
        }


        /// <summary>
        /// Ignored unless trading is enabled. Each account becomes a portfolio keyed by its Id,
        /// with the AccountInfo stored in Data. Trade routes are requested once, after all accounts
        /// have been processed.
        /// </summary>
        private void OnAccountListResponse(AccountListMessage message)
        {
            if (!AllowTrading)
                return;

            AccountInfo account = null;
            foreach (AccountInfo acc in message.GetPayload().Accounts)
            {
                account = acc;
                ProcessPortfolio(account.AccountId, account.AccountId, account,
                    (ac, p) =>
                    {
                        p.Data = ac;
                        p.FcmId = ac.FcmId;
                        p.IbId = ac.IbId;
                    });

                // request initial data
                _engine.ReplayAllOrders(account, 0, 0, null);
                _engine.ReplayPnl(account, null);
                _engine.ReplayExecutions(account, 0, 0, null);
                _engine.SubscribePnl(account);
                _engine.SubscribeOrder(account);

            }

            _engine.ListTradeRoutes(null);
        }

        /// <summary>
        /// Fills whose exchange order id does not parse as a long are dumped on one line to the log
        /// and dropped. The others are matched to a trade by account, security, exchange order id,
        /// order number and report id.
        /// </summary>
        private void OnOrderFillMessage(FillMessage message)
        {
            var info = message.GetPayload();
            var symbol = RithmicHelpers.GetSecurityCode(info.Symbol, info.Exchange);

            if (!long.TryParse(info.ExchOrdId, out long traderOrderId))
            {
                var builder = new StringBuilder();
                message.GetPayload().Dump(builder);
                builder.Replace("\n", " ");
                builder.AppendFormat("\n");
                LoggerHelper.LogWarn(this, "Integration: Rithmic trade with empty orderId: {0}", builder.ToString());
                return;
            }

            ProcessMyTrade(info.Account.AccountId, symbol, traderOrderId, info.OrderNum, info.ReportId, message, (msg, trade) =>
            {
                trade.Id = info.ReportId;
                trade.Price = RithmicHelpers.CorrectPrice(info.FillPrice);
                trade.Volume = info.FillSize;
                trade.OrderDirection = RithmicHelpers.GetTradeDirection(info.BuySellType);
                trade.Time = RithmicHelpers.GetTimeFromEpoch(info.Ssboe, info.Usecs);
                trade.Parent = info;
            });
        }

        /// <summary>
        /// Updates without an order type, a symbol or a known status are skipped. Quantity is the
        /// larger of QuantityToFill and ReleasePendingSize, and Unfilled subtracts Filled: 0, 3 and
        /// 1 give quantity 3 and unfilled 2.
        /// </summary>
        private void OnOrderUpdateMessage(LineMessage message)
        {
            var info = message.GetPayload();

            if (info.OrderType == null)
            {
                LoggerHelper.LogDebug(this, "Integration: Order update message without OrderType: OrderNum -> " + info.OrderNum);
                return;
            }

            if (info.Symbol == null)
            {
                LoggerHelper.LogDebug(this, "Integration: Order update message without Symbol: OrderNum -> " + info.OrderNum);
                return;
            }

            var orderStatus = RithmicHelpers.GetOrderState(info.Status);
            if (orderStatus == OrderStates.None)
            {
                LoggerHelper.LogInfo(this, $"Integration: Trying to update order without status: OrderNum -> {info.OrderNum}, Tag -> {info.Tag}, Status -> {info.Status}");
                return;
            }

            var orderId = RithmicHelpers.GetOrderId(info);
            var portfolioName = info.Account.AccountId;
            var security = RithmicHelpers.GetSecurityCode(info.Symbol, info.Exchange);

            ProcessOrder(portfolioName, security, orderId, message, (msg, saved, order) =>
            {
                order.Id = info.OrderNum;
                // Storing the LineInfo here is what lets OnCancelOrder build a cancel request
                // later.
                order.Parent = info;
                order.Comment = info.UserMsg;
                order.Direction = RithmicHelpers.GetTradeDirection(info.BuySellType);
                order.ExpiryDate = RithmicHelpers.GetDateTime(info.OrderDuration);
                order.Price = RithmicHelpers.CorrectPrice(info.PriceToFill);
                order.TriggerPrice = RithmicHelpers.CorrectPrice(info.TriggerPrice);
                order.QuantityToFill = Math.Max(info.QuantityToFill, info.ReleasePendingSize);
                order.Unfilled = order.QuantityToFill - info.Filled;
                order.Time = RithmicHelpers.GetTimeFromEpoch(info.Ssboe, info.Usecs);
                order.Type = RithmicHelpers.GetOrderType(info.OrderType);
                order.State = orderStatus;
            });
        }

        /// <summary>
        /// An empty reason still routes the order through ProcessOrder with a no-op update. A
        /// reason showing the order has already completed is only logged; any other reason becomes
        /// an order error.
        /// </summary>
        private void OnOrderNotCancelledMessage(OrderNotCancelledReport report)
        {
            var orderId = RithmicHelpers.GetOrderId(report);

            if (report.Text.IsNullOrEmpty())
            {
                ProcessOrder<RithmicMessage>(orderId, null, (rithmicMessage, order) =>
                {
                    // throw away
                });

                return;
            }

            if (report.Text.Contains("Has status: 'complet'"))
            {
                LoggerHelper.LogWarn(this, "Integration: Trying to cancel already competed order. OrderId -> {0}, Message {1}", orderId, report.Text);
                return;
            }

            ProcessOrderError(orderId, report.Text, false);
        }

        private void OnOrderFailureMessage(OrderFailureReport report)
        {
            // Failures and rejects pass true as the last argument, while not-cancelled reports and
            // action errors pass false.
            ProcessOrderError(RithmicHelpers.GetOrderId(report), report.Text, true);
        }

        private void OnPositionExitMessage(PositionExitMessage message)
        {
            var info = message.GetPayload();
            // Only failed exit requests are reported, with the response code and its library
            // description.
            if (info.RpCode != 0)
            {
                LoggerHelper.LogError(this, "Can't close position for {accountId}/{symbol}/{exchange} with code {rpCode} {errorDesc}", info.Account.AccountId, info.Symbol, info.Exchange, info.RpCode, OMErrors.OMgetErrorDesc(info.RpCode));
            }
        }

        private void OnOrderRejectMessage(OrderRejectReport report)
        {
            var orderId = RithmicHelpers.GetOrderId(report);
            // An id of 0 means the reject cannot be tied to a known order, so it is only logged.
            if (orderId == 0)
            {
                LoggerHelper.LogError(this, $"Integration: Undefined reject of order [{report.Account.AccountId}/{report.Symbol}] with message : {report.Text}");
                return;
            }
            ProcessOrderError(orderId, report.Text, true);
        }

        private void OnOrderActionError(OrderErrorMessage message) 
        {
            var order = message.GetPayload();
            var exception = message.GetError();
            ProcessOrderError(order, exception.Message, false);
        }

        /// <summary>
        /// Last step of the asynchronous shutdown begun in CloseConnection.
        /// </summary>
        private void OnEngineDisposeMessage(EngineDisposedMessage message)
        {
            CloseEngine(message.GetException());
        }

        /// <summary>
        /// Updates portfolio values that the report does not flag as Ignore. Account-level reports,
        /// which have no symbol or exchange, stop there. Otherwise the position is updated, and the
        /// portfolio's open PnL is recomputed as the sum of unrealized PnL over all positions of
        /// that account.
        /// </summary>
        private void OnPnlUpdateMessage(PnlMessage message)
        {
            var report = message.GetPayload();
            var portfolioId = report.Account.AccountId;

            ProcessPortfolio(portfolioId, portfolioId, string.Empty, (s, p) =>
            {
                p.AccountID = portfolioId;

                if (!report.AccountBalance.Ignore)
                    p.Balance = RithmicHelpers.CorrectPrice(report.AccountBalance);

                if (!report.ClosedPnl.Ignore)
                    p.ClosedPnL = RithmicHelpers.CorrectPrice(report.ClosedPnl);

                if (!report.MarginBalance.Ignore)
                {
                    p.BalancePower = RithmicHelpers.CorrectPrice(report.MarginBalance);
                }
            });

            if (report.Symbol == null || report.Exchange == null)
                return;

            var securityCode = RithmicHelpers.GetSecurityCode(report.Symbol, report.Exchange);

            ProcessPosition(portfolioId, securityCode, message, (m, isNew, manager) =>
            {
                var avgOpenFillPrice = RithmicHelpers.CorrectPrice(report.AvgOpenFillPrice);
                var openPnl = RithmicHelpers.CorrectPrice(report.OpenPnl);
                var openQuantity = report.Position.Value;
                var closePnl = RithmicHelpers.CorrectPrice(report.ClosedPnl);

                return manager.Update(openQuantity, avgOpenFillPrice, openPnl, closePnl, null, null, null);
            });

            ProcessPortfolio(portfolioId, portfolioId, string.Empty, (s, p) =>
            {
                p.OpenPnL = Positions.Where(r => r.AccountID == portfolioId).Sum(r => r.UnrealizedPnL);
            });
        }

        /// <summary>
        /// Image callbacks and invalid prices are skipped for best quotes. Bid and ask depth
        /// messages filter only on price.
        /// </summary>
        private void OnBestBidInfoMessage(BidMessage message)
        {
            ProcessBestBidAskMessage(message,
                bid => bid.CallbackType != CallbackType.Image && !bid.Price.IsNanOrInfinity(),
                bid => RithmicHelpers.ToDepth(bid));
        }

        private void OnBestAskInfoMessage(AskMessage message)
        {
            ProcessBestBidAskMessage(message,
                ask => ask.CallbackType != CallbackType.Image && !ask.Price.IsNanOrInfinity(),
                ask => RithmicHelpers.ToDepth(ask));
        }

        private void OnBidInfoMessage(BidMessage message)
        {
            ProcessDepthMessage(message,
                bid => !bid.Price.IsNanOrInfinity(),
                bid => RithmicHelpers.ToDepth(bid));
        }

        private void OnAskInfoMessage(AskMessage message)
        {
            ProcessDepthMessage(message,
                ask => !ask.Price.IsNanOrInfinity(),
                ask => RithmicHelpers.ToDepth(ask));
        }

        /// <summary>
        /// Asks and bids are published together as one batch, and nothing is published when every
        /// level is filtered out.
        /// </summary>
        private void OnOrderBookMessage(OrderBookMessage message)
        {
            var deep = message.GetPayload();
            var security = (Security)deep.Context;
            var depths = new List<MarketDepth>();

            depths.AddRange(RithmicHelpers.ApplyForEach(deep.Asks, security, item => !item.Price.IsNanOrInfinity(), item => RithmicHelpers.ToDepth(item)));
            depths.AddRange(RithmicHelpers.ApplyForEach(deep.Bids, security, item => !item.Price.IsNanOrInfinity(), item => RithmicHelpers.ToDepth(item)));

            if (depths.Any())
                ProcessMarketDepths(security, s => depths);
        }

        /// <summary>
        /// Shared by best bid and best ask: a single report is checked, converted and published as
        /// a best quote.
        /// </summary>
        private void ProcessBestBidAskMessage<T>(PayloadMessage<T> message, Func<T, bool> check, Func<T, MarketDepth> depthFunc)
        {
            var report = message.GetPayload();

            if (check(report))
                ProcessBestBidAsk(depthFunc(report));
        }

        /// <summary>
        /// Shared by bid and ask depth updates: one valid level is published for its own security.
        /// </summary>
        private void ProcessDepthMessage<T>(PayloadMessage<T> message, Func<T, bool> check, Func<T, MarketDepth> depthFunc)
        {
            var report = message.GetPayload();

            if (!check(report))
                return;


            var depth = depthFunc(report);

            ProcessMarketDepths(depth.Security, s => new[] { depth });
        }

        /// <summary>
        /// Ignores invalid prices, zero sizes and image callbacks. Aggressor "B" and "S" map to Buy
        /// and Sell, and anything else maps to Between. A valid tick sets the flag that OnTimer
        /// checks.
        /// </summary>
        private void OnTradeInfoMessage(TradeMessage message)
        {
            var trade = message.GetPayload();
            if (trade.Price.IsNanOrInfinity() || trade.Size == 0)
                return;

            if (trade.CallbackType == CallbackType.Image)
                return;

            var time = RithmicHelpers.GetTimeFromEpoch(trade.Ssboe, trade.Usecs);
            var sec = (Security)trade.Context;

            var direction = TradeDirection.Between;
            if (trade.AggressorSide == "B")
                direction = TradeDirection.Buy;

            else if (trade.AggressorSide == "S")
                direction = TradeDirection.Sell;

            var newtrade = new Trade()
            {
                OrderDirection = direction,
                Price = Convert.ToDecimal(trade.Price),
                Security = sec,
                Time = time,
                Volume = trade.Size
            };

            _marketDataReceived = true;
            ProcessTick(newtrade);
        }

        /// <summary>
        /// Publishes a completed lookup. A failed lookup reports an empty result with an exception.
        /// Otherwise the security is keyed as symbol@exchange, and its fields are filled only when
        /// the security is newly added, with a lot size of 1.
        /// </summary>
        private void ProcessRefDataMessage(SecurityLookup tag)
        {
            Security foundSecurity = null;
            if (tag.IsError)
            {
                var s = tag.OriginalFilter;
                var exc = new Exception($"Security not found. Symbol: {s.Code}, Exchange: {s.Exchange}");
                RaiseSearchSecuritiesResult(s, exc, Enumerable.Empty<Security>());
                return;
            }

            var code = $"{tag.Symbol}@{tag.Exchange}";
            ProcessSecurity(code, code, string.Empty, (cc, added, sec) =>
            {
                foundSecurity = sec;

                if (!added)
                    return;

                sec.Code = tag.ContractCacheKey;
                sec.Exchange = RithmicHelpers.GetExchange(tag.Exchange);
                sec.Instrument = tag.Instrument;
                sec.TickSize = tag.TickSize;
                sec.TickCost = tag.TickCostFullSize;
                sec.Expiration = tag.Expiration;
                sec.LotSize = 1;

                LoggerHelper.LogInfo(this, "Integration: Received security meta information: {meta} {Symbol}, {Exchange} {TickSize} {TickCost} {Expiration}",
                    sec, sec.Code, sec.Exchange, sec.TickSize, sec.TickCost, sec.Expiration);
            });

            if (tag.OriginalFilter != null)
                RaiseSearchSecuritiesResult(tag.OriginalFilter, null, new Security[] { foundSecurity });
        }

        /// <summary>
        /// An explicit route on the order is used as given. Otherwise the first route for the
        /// order's exchange whose status is up is chosen, then any route for that exchange, and
        /// finally an empty string. The route list must already have arrived through a TradeRoutes
        /// message.
        /// </summary>
        private string GetRoute(OBVENO.DataFeedsCore.Order order)
        {
            if (order.Route.IsNullOrEmpty())
            {
                var exchange = RithmicHelpers.ConvertExchange(order.Security.Exchange);
                foreach (TradeRouteInfo route in _tradeRouteListInfo.TradeRoutes)
                {
                    if (route.Status == Constants.TRADE_ROUTE_STATUS_UP && route.Exchange == exchange)
                        return route.TradeRoute;
                }

                foreach (TradeRouteInfo route in _tradeRouteListInfo.TradeRoutes)
                {
                    if (route.Exchange == exchange)
                        return route.TradeRoute;
                }

                return string.Empty;
            }
            return order.Route;
        }

        /// <summary>
        /// Runs five seconds after a suspended connect report. The connection survives only if the
        /// tracker is ready again by then.
        /// </summary>
        private void OnCheckConnection()
        {
            if (_manager.IsReady())
            {
                LoggerHelper.LogWarn(this, "On CheckConnection");
                return;
            }

            OnDisconnect(new FatalConnectionErrorEcxeption("TimeoutMarketDataAfterConnection"), true);
        }

        /// <summary>
        /// Tracker readiness callback; it clears _firstConnect, so the first timer tick no longer
        /// counts as a connect timeout. On success the buffered messages are re-enqueued and now
        /// pass OnProcess because the connector is connected. A failure not requested by the user
        /// disconnects, unless the tracker is suspended: then pending orders are remembered and a
        /// recheck is scheduled.
        /// </summary>
        private void OnConnectReport(bool success)
        {
            _firstConnect = false;

            if (success)
            {
                _internalCompleteLoginReceived = false;
                OnConnected();

                foreach (var msg in _messageBeforeLoginComplete)
                {
                    Enqueue(msg);
                }
                _messageBeforeLoginComplete.Clear();
            }
            else if (!_isInternalDisconnect)
            {
                if (_manager.IsOffline())
                {
                    OnDisconnect(new FatalConnectionErrorEcxeption("TimeoutMarketDataAfterConnection"), true);
                }
                else if (_manager.IsSuspended())
                {
                    LoggerHelper.LogWarn(this, "wait retry login");

                    RememberPendingOrders();

                    Task.Delay(TimeSpan.FromSeconds(5)).ContinueWith((_) => Enqueue(new RithmicMessage(MessageTypes.CheckConnection)));
                }
                else
                {
                    OnDisconnect(new FatalConnectionErrorEcxeption("TimeoutMarketDataAfterConnection"), true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Releases the session state, clears subscriptions and buffered messages, and raises the
        /// error only for failures that were not requested by the user. OnDisconnected receives
        /// true only after a completed first connect, for a disconnect the user did not request,
        /// when the tracker has a pending recovery.
        /// </summary>
        private void CloseEngine(Exception exception)
        {
            // do not submit throw away messages
            if (_callbackHandler != null)
                _callbackHandler.RemoveMessageHandler(Enqueue);

            _callbackHandler = null;
            _engine = null;
            _isClosingEngine = false;
            _subscribedSecurities.Clear();
            _messageBeforeLoginComplete.Clear();

            LoggerHelper.LogInfo(this, "RithmicConnector::CloseEngine");

            if (!_isInternalDisconnect && exception != null)
                RaiseError(exception);

            OnDisconnected(!_firstConnect && !_isInternalDisconnect && _manager.HasPendingRecovery());
        }

        /// <summary>
        /// Builds the logger name from the logins: matching logins give that login, two different
        /// non-empty logins give "a and b" for orders a and market data b, and otherwise whichever
        /// login is set.
        /// </summary>
        private void OnChangedLogin()
        {
            var login = MarketDataLogin;
            if (OrdersLogin == MarketDataLogin)
                login = OrdersLogin;
            else if (!string.IsNullOrEmpty(OrdersLogin) && !string.IsNullOrEmpty(MarketDataLogin))
                login = $"{OrdersLogin} and {MarketDataLogin}";
            else if (!string.IsNullOrEmpty(OrdersLogin))
                login = OrdersLogin;

            LoggerName = $"Rithmic: {login}";
        }
    }
}
