using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// Base of a connector. Everything the connector does runs in order on its own worker thread:
    /// the platform's requests (connect, search, subscribe, orders), the messages the connector
    /// puts in with <see cref="Enqueue"/> (handled by <see cref="OnProcess"/>) and the heartbeat
    /// (<see cref="OnSendHeartbeat"/>). The connector reports what its server sends through the
    /// Process… methods, which keep the securities, portfolios, positions, orders and trades and
    /// raise the platform's events.
    /// </summary>
    /// <typeparam name="TMessage">Messages the connector queues for itself.</typeparam>
    /// <typeparam name="TOrderId">Order identifier on the server.</typeparam>
    /// <typeparam name="TSecurityId">Security identifier on the server.</typeparam>
    public abstract class BaseConnector<TMessage, TOrderId, TSecurityId> : BaseConnector<TMessage, TOrderId, TSecurityId, ISecurityPositionManager>
    {
        protected BaseConnector()
        {
        }

        /// <inheritdoc cref="BaseConnector{TMessage, TOrderId, TSecurityId, TPositionManager}(bool)"/>
        protected BaseConnector(bool rememberPendingOrders)
            : base(rememberPendingOrders)
        {
        }

        protected override ISecurityPositionManager CreatePositionManager(Position position)
        {
            return new SecurityPositionManager(this, position);
        }
    }

    /// <summary>
    /// Base of a connector whose positions are kept by its own kind of position manager.
    /// </summary>
    /// <typeparam name="TPositionManager">The connector's position manager.</typeparam>
    public abstract class BaseConnector<TMessage, TOrderId, TSecurityId, TPositionManager> : BaseLoggerSource, IDataFeedConnector
        where TPositionManager : class, ISecurityPositionManager
    {
        private readonly object _sync = new object();
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private Thread _thread;
        private SynchronizationContext _context;
        private Timer _heartbeatTimer;
        private bool _disconnectRequested;
        private int _heartbeatQueued;
        private volatile bool _subscriptionsMade;

        private readonly Dictionary<TSecurityId, Security> _securities = new Dictionary<TSecurityId, Security>();
        private readonly Dictionary<string, Portfolio> _portfolios = new Dictionary<string, Portfolio>();
        private readonly Dictionary<(string, TSecurityId), TPositionManager> _positions = new Dictionary<(string, TSecurityId), TPositionManager>();
        private readonly Dictionary<long, Order> _ordersByExtId = new Dictionary<long, Order>();
        private readonly Dictionary<string, Order> _ordersById = new Dictionary<string, Order>();
        private readonly List<Order> _orders = new List<Order>();
        private readonly Dictionary<string, MyTrade> _myTrades = new Dictionary<string, MyTrade>();
        private readonly Dictionary<Security, SubscriptionType> _subscriptions = new Dictionary<Security, SubscriptionType>();
        private readonly Dictionary<TSecurityId, (Security Security, SubscriptionType Types)> _pendingSubscriptions = new Dictionary<TSecurityId, (Security, SubscriptionType)>();
        /// <summary>Securities a position made with their bare code, which the connector has not described yet.</summary>
        private readonly HashSet<TSecurityId> _bareSecurities = new HashSet<TSecurityId>();

        protected BaseConnector()
        {
            IdGenerator = new IdGenerator(DateTime.UtcNow.ToUnixTimestamp());
            ReconnectionTimer = new ReconnectionTimer(this, () => IsConnected || IsConnecting, Connect);
        }

        /// <param name="rememberPendingOrders">
        /// Whether <see cref="RememberPendingOrders"/> keeps the orders still pending when the connector's link is
        /// suspended: they fail if the connection then ends without reconnecting.
        /// </param>
        protected BaseConnector(bool rememberPendingOrders)
            : this()
        {
            _rememberPendingOrders = rememberPendingOrders;
        }

        private readonly bool _rememberPendingOrders;
        private readonly List<Order> _rememberedOrders = new List<Order>();

        /// <summary>
        /// Keeps the orders sent and not yet answered (Pending), when the connector's link is suspended; a
        /// connection made again forgets them, one ended for good fails those still pending.
        /// </summary>
        protected void RememberPendingOrders()
        {
            lock (_sync)
            {
                if (!_rememberPendingOrders)
                    return;

                _rememberedOrders.Clear();
                _rememberedOrders.AddRange(_orders.Where(o => o.State == OrderStates.Pending));
            }
        }

        #region Events

        public event Action Connected;

        public event Action Disconnected;

        public event Action<Exception> Error;

        public event Action<SecurityFilter, Exception, IEnumerable<Security>> SearchSecuritiesResult;

        public event Action<Security, Exception> RegisterSecurityResult;

        public event Action<IEnumerable<Security>> NewSecurities;

        public event Action<Security> SecurityChanged;

        public event Action<News> NewNews;

        public event Action<MarketDepth> BestBidAskUpdates;

        public event Action<IEnumerable<MarketDepth>> MarketDepthsUpdate;

        public event Action<IEnumerable<Trade>> NewTrades;

        public event Action<IEnumerable<Order>> NewOrders;

        public event Action<Order> OrderChanged;

        public event Action<string, Order> OrdersRegisterFailed;

        public event Action<string, Order> OrdersCancelFailed;

        public event Action<Order, Order, string> OrderModifyFailed;

        public event Action<IEnumerable<MyTrade>> NewMyTrades;

        public event Action<IEnumerable<Portfolio>> NewPortfolios;

        public event Action<IEnumerable<Portfolio>> PortfoliosChanged;

        public event Action<IEnumerable<Position>> NewPositions;

        public event Action<IEnumerable<Position>> PositionsChanged;

        #endregion

        #region Properties

        public bool IsConnected { get; private set; }

        public bool IsConnecting { get; private set; }

        public bool IsDisconnecting { get; private set; }

        public virtual bool IsSupportedServerOCO => false;

        public virtual bool IsSupportedStopOrders => false;

        public virtual bool IsSupportedTradingFunctions => false;

        public virtual bool IsSupportedRussianMarket => false;

        public virtual bool IsSupportedAmericanFutures => false;

        public virtual bool IsSupportedAmericanStocks => false;

        public virtual bool IsSupportedCrypto => false;

        public virtual bool IsSupportedMaxOrderCalculation => false;

        public bool MarketDataStreamEnabled { get; set; } = true;

        public string DataPath { get; set; }

        /// <summary>
        /// How often <see cref="OnSendHeartbeat"/> runs while connected; zero for never.
        /// </summary>
        public TimeSpan HeartbeatTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Connects again after an unexpected disconnection, until the connector is in.
        /// </summary>
        public ReconnectionTimer ReconnectionTimer { get; }

        /// <summary>Gives the connector's ids, orders' ExtId among them.</summary>
        public IdGenerator IdGenerator { get; }

        public IEnumerable<Security> Securities
        {
            get
            {
                lock (_sync)
                    return _securities.Values.ToArray();
            }
        }

        public IEnumerable<Portfolio> Portfolios
        {
            get
            {
                lock (_sync)
                    return _portfolios.Values.ToArray();
            }
        }

        public IEnumerable<Position> Positions
        {
            get
            {
                lock (_sync)
                    return _positions.Values.Select(m => m.Position).ToArray();
            }
        }

        public IEnumerable<Order> Orders
        {
            get
            {
                lock (_sync)
                    return _orders.ToArray();
            }
        }

        /// <summary>
        /// The position of the order's portfolio in the order's security, where the connector has one.
        /// </summary>
        protected bool TryGetPosition(Order order, out Position position)
        {
            lock (_sync)
                position = _positions.Values.Select(m => m.Position).FirstOrDefault(p => p.Portfolio == order.Portfolio && p.Security == order.Security);

            return position != null;
        }

        public IEnumerable<TPositionManager> PositionManagers
        {
            get
            {
                lock (_sync)
                    return _positions.Values.ToArray();
            }
        }

        public IEnumerable<MyTrade> MyTrades
        {
            get
            {
                lock (_sync)
                    return _myTrades.Values.ToArray();
            }
        }

        /// <summary>
        /// Forgets the orders and own trades of a portfolio (a reset account starts without them); its positions
        /// stay, for their managers to clear.
        /// </summary>
        protected void ClearDataForPortfolio(Portfolio portfolio)
        {
            lock (_sync)
            {
                _orders.RemoveAll(o => o.Portfolio == portfolio);
                foreach (var key in _myTrades.Where(t => t.Value.Portfolio == portfolio || t.Value.Order?.Portfolio == portfolio).Select(t => t.Key).ToArray())
                    _myTrades.Remove(key);
            }
        }

        #endregion

        #region Platform requests

        public void Connect()
        {
            lock (_sync)
            {
                if (IsConnected || IsConnecting)
                    return;

                IsConnecting = true;
                _disconnectRequested = false;
            }

            Post(DoConnect);
        }

        public void Disconnect()
        {
            ReconnectionTimer.Stop();

            lock (_sync)
            {
                _disconnectRequested = true;

                if (!IsConnected && !IsConnecting)
                    return;

                IsDisconnecting = true;
            }
            Post(() =>
            {
                try
                {
                    OnDisconnect();
                }
                catch (Exception ex)
                {
                    this.LogError("Disconnect failed", ex);
                    OnDisconnected(false);
                }
            });
        }

        public void SearchSecurities(SecurityFilter filter)
        {
            Post(() =>
            {
                try
                {
                    OnSearchSecurities(filter);
                }
                catch (Exception ex)
                {
                    this.LogError("Search securities failed", ex);
                    RaiseSearchSecuritiesResult(filter, ex, Enumerable.Empty<Security>());
                }
            });
        }

        public void SubscribeToMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            SubscribeToMarketData(new[] { security }, subscriptionTypes);
        }

        /// <summary>The kinds of market data the platform has the security subscribed to now.</summary>
        protected SubscriptionType GetCurrentSubscription(Security security)
        {
            lock (_sync)
                return _subscriptions.TryGetValue(security, out var types) ? types : SubscriptionType.None;
        }

        public void SubscribeToMarketData(IEnumerable<Security> securities, SubscriptionType subscriptionTypes)
        {
            var requested = securities.ToArray();

            Post(() =>
            {
                var added = new List<(Security Security, SubscriptionType Types)>();

                lock (_sync)
                {
                    foreach (var security in requested)
                    {
                        _subscriptions.TryGetValue(security, out var current);
                        var types = subscriptionTypes & ~current;
                        if (types == SubscriptionType.None)
                            continue;

                        _subscriptions[security] = current | subscriptionTypes;
                        added.Add((security, types));
                    }
                }

                // Out of connection the subscription is kept and made when the connector is in.
                if (added.Count == 0 || !_subscriptionsMade)
                    return;

                // Only the kinds a security was not subscribed to yet go to the server.
                foreach (var group in added.GroupBy(a => a.Types))
                {
                    var securities = group.Select(a => a.Security).ToArray();

                    try
                    {
                        OnSubscribeMarketData(securities, group.Key);
                    }
                    catch (Exception ex)
                    {
                        this.LogError($"Subscription to {string.Join(", ", securities.AsEnumerable())} {group.Key} failed", ex);
                        RaiseError(ex);
                    }
                }
            });
        }

        public void UnsubscribeFromMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            UnsubscribeFromMarketData(new[] { security }, subscriptionTypes);
        }

        public void UnsubscribeFromMarketData(IEnumerable<Security> securities, SubscriptionType subscriptionTypes)
        {
            var requested = securities.ToArray();

            Post(() =>
            {
                var removed = new List<(Security Security, SubscriptionType Types)>();

                lock (_sync)
                {
                    foreach (var security in requested)
                    {
                        if (!_subscriptions.TryGetValue(security, out var current) || (current & subscriptionTypes) == SubscriptionType.None)
                            continue;

                        var rest = current & ~subscriptionTypes;
                        if (rest == SubscriptionType.None)
                            _subscriptions.Remove(security);
                        else
                            _subscriptions[security] = rest;

                        removed.Add((security, current & subscriptionTypes));
                    }
                }

                if (removed.Count == 0 || !_subscriptionsMade)
                    return;

                // Only the kinds a security was subscribed to go to the server.
                foreach (var group in removed.GroupBy(r => r.Types))
                {
                    var securities = group.Select(r => r.Security).ToArray();

                    try
                    {
                        OnUnsubscribeFromMarketData(securities, group.Key);
                    }
                    catch (Exception ex)
                    {
                        this.LogError($"Unsubscription from {string.Join(", ", securities.AsEnumerable())} {group.Key} failed", ex);
                    }
                }
            });
        }

        public void RegisterOrder(Order order)
        {
            lock (_sync)
            {
                if (order.ExtId == 0)
                    order.ExtId = IdGenerator.GetLong();

                if (order.State == OrderStates.None)
                    order.State = OrderStates.Pending;

                if (order.Time == default)
                    order.Time = DateTime.UtcNow;

                order.AccountID ??= order.Portfolio?.AccountID;
                order.SecurityId ??= order.Security?.SecurityId;

                _ordersByExtId[order.ExtId] = order;
                if (!_orders.Contains(order))
                    _orders.Add(order);
            }

            NewOrders?.Invoke(new[] { order });

            Post(() =>
            {
                try
                {
                    OnRegisterOrder(order);
                }
                catch (Exception ex)
                {
                    this.LogError($"Order {order} registration failed", ex);
                    ProcessOrderError(order, ex.Message, true);
                }
            });
        }

        public void RegisterOrders(IEnumerable<Order> orders)
        {
            foreach (var order in orders)
                RegisterOrder(order);
        }

        public void CancelOrder(Order order)
        {
            Post(() =>
            {
                try
                {
                    OnCancelOrder(order, order.ExtId);
                }
                catch (Exception ex)
                {
                    this.LogError($"Order {order} cancellation failed", ex);
                    ProcessOrderError(order, ex.Message, false);
                }
            });
        }

        public void ModifyOrder(Order order, Order neworder)
        {
            Post(() =>
            {
                try
                {
                    OnModifyOrder(order, neworder);
                }
                catch (Exception ex)
                {
                    this.LogError($"Order {order} modification failed", ex);
                    OrderModifyFailed?.Invoke(order, neworder, ex.Message);
                }
            });
        }

        public Order TryGetOrder(long extId)
        {
            lock (_sync)
                return _ordersByExtId.TryGetValue(extId, out var order) ? order : null;
        }

        public void ClosePosition(Position position)
        {
            Post(() =>
            {
                try
                {
                    OnClosePosition(position);
                }
                catch (Exception ex)
                {
                    this.LogError($"Closing position {position} failed", ex);
                    RaiseError(ex);
                }
            });
        }

        public void ClosePositions(Portfolio portfolio)
        {
            Post(() =>
            {
                try
                {
                    OnClosePositions(portfolio);
                }
                catch (Exception ex)
                {
                    this.LogError($"Closing positions of {portfolio} failed", ex);
                    RaiseError(ex);
                }
            });
        }

        public IEnumerable<Portfolio> GetPortfolios(Security security) => OnGetPortfolios(security);

        public IEnumerable<string> GetRoutes(Security security) => OnGetRoutes(security);

        public ISecurityTradingOptions GetSecurityTradingOptions(Security security) => OnGetSecurityTradingOptions(security);

        public decimal? CalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice, decimal volume, out object detailing, bool giveDetailing = false)
            => OnCalcOrderCost(orderType, position, direction, limitPrice, volume, out detailing, giveDetailing);

        public decimal? CalcMaxOrderVolume(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice)
            => OnCalcMaxOrderVolume(orderType, position, direction, limitPrice);

        public decimal ConvertCurrency(Security security, string currencyFrom, string currencyTo, decimal volume, decimal? limitPrice = default)
            => OnConvertCurrency(security, currencyFrom, currencyTo, volume, limitPrice);

        public virtual decimal? CalcLiquidationPrice(Position position, decimal margin) => null;

        public virtual (decimal? min, decimal? max) CalcIsolatedMarginChangeRange(Position position) => (null, null);

        public Task ChangeMarginParametersAsync(Position position, bool? isolated = default, decimal? leverage = default)
            => RunOnConnectorThreadAsync(() => OnChangeMarginParametersAsync(position, isolated, leverage));

        public Task ChangeIsolatedMarginAsync(Position position, decimal value)
            => RunOnConnectorThreadAsync(() => OnChangeIsolatedMarginAsync(position, value));

        #endregion

        #region What the connector implements

        /// <summary>
        /// Starts connecting; the connector calls <see cref="OnConnected"/> once it is in. The
        /// connector calls the base when its transport is open and the session begins.
        /// </summary>
        protected virtual void OnConnect()
        {
            lock (_sync)
            {
                if (!IsConnected)
                    IsConnecting = true;
            }
        }

        /// <summary>
        /// Starts disconnecting; the connector calls <see cref="OnDisconnected"/> when it is out. By
        /// default it is out at once.
        /// </summary>
        protected virtual void OnDisconnect()
        {
            OnDisconnected(false);
        }

        /// <summary>Handles a message put in with <see cref="Enqueue"/>.</summary>
        protected virtual void OnProcess(TMessage message)
        {
        }

        /// <summary>Runs every <see cref="HeartbeatTimeout"/> while connected.</summary>
        protected virtual void OnSendHeartbeat()
        {
        }

        /// <summary>
        /// Searches the server; the connector answers with <see cref="RaiseSearchSecuritiesResult"/>.
        /// By default the known securities are searched.
        /// </summary>
        protected virtual void OnSearchSecurities(SecurityFilter filter)
        {
            var securities = Securities.Filter(filter, true, true, true).ToArray();
            RaiseSearchSecuritiesResult(filter, securities.Length == 0 ? new InvalidOperationException($"Securities not found: {filter}") : null, securities);
        }

        /// <summary>
        /// Looks up one security by its id on the server; asked for a security the platform knows
        /// and the connector does not.
        /// </summary>
        protected virtual void OnSearchSecurities(TSecurityId securityId)
        {
        }

        protected virtual void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
        }

        protected virtual void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
        }

        protected virtual void OnSubscribeMarketData(IEnumerable<Security> securities, SubscriptionType subscription)
        {
            foreach (var security in securities)
            {
                if (!IsKnown(security, out var securityId))
                {
                    // The subscription waits until the server describes the security.
                    lock (_sync)
                    {
                        _pendingSubscriptions.TryGetValue(securityId, out var pending);
                        _pendingSubscriptions[securityId] = (security, pending.Types | subscription);
                    }

                    OnSearchSecurities(securityId);
                    continue;
                }

                OnSubscribeMarketData(security, subscription);
            }
        }

        protected virtual void OnUnsubscribeFromMarketData(IEnumerable<Security> securities, SubscriptionType subscription)
        {
            foreach (var security in securities)
                OnUnsubscribeMarketData(security, subscription);
        }

        protected virtual void OnRegisterOrder(Order order)
        {
            throw new NotSupportedException("Trading is not supported by this connection.");
        }

        protected virtual void OnCancelOrder(Order order, long extId)
        {
            throw new NotSupportedException("Trading is not supported by this connection.");
        }

        /// <summary>By default the order is cancelled and the new one registered.</summary>
        protected virtual void OnModifyOrder(Order order, Order neworder)
        {
            OnCancelOrder(order, order.ExtId);
            RegisterOrder(neworder);
        }

        /// <summary>By default a market order of the opposite direction is registered.</summary>
        protected virtual void OnClosePosition(Position position)
        {
            if (position.Volume == 0)
                return;

            RegisterOrder(new Order
            {
                Security = position.Security,
                Portfolio = position.Portfolio,
                Direction = position.Volume > 0 ? OrderDirections.Sell : OrderDirections.Buy,
                Type = OrderTypes.Market,
                QuantityToFill = Math.Abs(position.Volume),
                Unfilled = Math.Abs(position.Volume),
                IsClosePosition = true,
            });
        }

        protected virtual void OnClosePositions(Portfolio portfolio)
        {
            foreach (var position in Positions.Where(p => p.Portfolio == portfolio).ToArray())
                OnClosePosition(position);
        }

        protected virtual IEnumerable<Portfolio> OnGetPortfolios(Security security) => Portfolios;

        protected virtual IEnumerable<string> OnGetRoutes(Security security) => Enumerable.Empty<string>();

        protected virtual ISecurityTradingOptions OnGetSecurityTradingOptions(Security security) => null;

        protected virtual decimal? OnCalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice, decimal volume, out object detailing, bool giveDetailing = false)
        {
            detailing = null;
            return null;
        }

        protected virtual decimal? OnCalcMaxOrderVolume(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice = null) => null;

        /// <summary>By default only a currency into itself is converted.</summary>
        protected virtual decimal OnConvertCurrency(Security security, string currencyFrom, string currencyTo, decimal volume, decimal? limitPrice = null)
        {
            if (string.Equals(currencyFrom, currencyTo, StringComparison.OrdinalIgnoreCase))
                return volume;

            throw new NotSupportedException($"Conversion from {currencyFrom} to {currencyTo} is not supported.");
        }

        protected virtual Task OnChangeMarginParametersAsync(Position position, bool? isolated, decimal? leverage)
        {
            throw new NotSupportedException("Margin parameters cannot be changed on this connection.");
        }

        protected virtual Task OnChangeIsolatedMarginAsync(Position position, decimal value)
        {
            throw new NotSupportedException("Isolated margin cannot be changed on this connection.");
        }

        protected abstract TPositionManager CreatePositionManager(Position position);

        /// <summary>Called after the open profit of a position was worked out again.</summary>
        protected virtual void PositionPnLChanged(Position position)
        {
        }

        #endregion

        #region Connection state

        /// <summary>The connector is in: the connection is established and the platform is told.</summary>
        protected virtual void OnConnected()
        {
            lock (_sync)
            {
                if (IsConnected)
                    return;

                IsConnected = true;
                IsConnecting = false;
                IsDisconnecting = false;
            }

            lock (_sync)
                _rememberedOrders.Clear();

            this.LogInfo("Connected");
            ReconnectionTimer.Stop();
            StartHeartbeat();
            Connected?.Invoke();
            Post(Resubscribe);
        }

        /// <summary>
        /// Makes the subscriptions the platform holds, after a (re)connection: the server has
        /// none of them.
        /// </summary>
        private void Resubscribe()
        {
            KeyValuePair<Security, SubscriptionType>[] subscriptions;

            lock (_sync)
            {
                if (!IsConnected)
                    return;

                // From here on the platform's requests go to the server at once.
                _subscriptionsMade = true;
                subscriptions = _subscriptions.ToArray();
            }

            foreach (var group in subscriptions.GroupBy(p => p.Value))
            {
                try
                {
                    OnSubscribeMarketData(group.Select(p => p.Key).ToArray(), group.Key);
                }
                catch (Exception ex)
                {
                    this.LogError($"Subscription to {string.Join(", ", group.Select(p => p.Key))} {group.Key} failed", ex);
                    RaiseError(ex);
                }
            }
        }

        /// <summary>
        /// The connector is out. With <paramref name="reconnect"/> (an unexpected loss of the
        /// connection) <see cref="ReconnectionTimer"/> connects it again, unless the platform asked
        /// it to disconnect.
        /// </summary>
        protected virtual void OnDisconnected(bool reconnect)
        {
            bool wasOnline;

            _subscriptionsMade = false;

            lock (_sync)
            {
                wasOnline = IsConnected || IsConnecting || IsDisconnecting;
                IsConnected = false;
                IsConnecting = false;
                IsDisconnecting = false;
                reconnect &= !_disconnectRequested;
            }

            StopHeartbeat();

            if (wasOnline)
            {
                this.LogInfo(reconnect ? "Disconnected, reconnecting" : "Disconnected");
                Disconnected?.Invoke();
            }

            if (reconnect)
            {
                ReconnectionTimer.Start();
                return;
            }

            Order[] remembered;
            lock (_sync)
            {
                remembered = _rememberedOrders.Where(o => o.State == OrderStates.Pending).ToArray();
                _rememberedOrders.Clear();
            }

            foreach (var order in remembered)
                ProcessOrderError(order, "Connection lost", true);
        }

        private void DoConnect()
        {
            try
            {
                OnConnect();
            }
            catch (Exception ex)
            {
                this.LogError("Connect failed", ex);
                RaiseError(ex);
                OnDisconnected(false);
            }
        }

        private void StartHeartbeat()
        {
            var period = HeartbeatTimeout;
            if (period <= TimeSpan.Zero)
                return;

            lock (_sync)
            {
                _heartbeatTimer?.Dispose();
                _heartbeatTimer = new Timer(_ =>
                {
                    // One heartbeat waits in the queue at most, however slow the queue is.
                    if (!IsConnected || Interlocked.Exchange(ref _heartbeatQueued, 1) == 1)
                        return;

                    Post(() =>
                    {
                        Interlocked.Exchange(ref _heartbeatQueued, 0);

                        if (!IsConnected)
                            return;

                        try
                        {
                            OnSendHeartbeat();
                        }
                        catch (Exception ex)
                        {
                            this.LogError("Heartbeat failed", ex);
                        }
                    });
                }, null, period, period);
            }
        }

        private void StopHeartbeat()
        {
            lock (_sync)
            {
                _heartbeatTimer?.Dispose();
                _heartbeatTimer = null;
            }
        }

        #endregion

        #region Queue

        /// <summary>Puts a message in the queue; <see cref="OnProcess"/> handles it in turn.</summary>
        protected void Enqueue(TMessage message)
        {
            Post(() =>
            {
                try
                {
                    OnProcess(message);
                }
                catch (Exception ex)
                {
                    this.LogError($"Processing {message} failed", ex);
                }
            });
        }

        /// <summary>Context that runs what is posted to it on the connector's worker thread.</summary>
        protected SynchronizationContext ConnectorContext
        {
            get
            {
                EnsureThread();
                return _context;
            }
        }

        /// <summary>Whether the calling code runs on the connector's worker thread.</summary>
        protected bool IsConnectorThread => Thread.CurrentThread == _thread;

        /// <summary>Runs an action on the connector's worker thread, after what is queued before it.</summary>
        protected internal void Post(Action action)
        {
            EnsureThread();
            _queue.Add(action);
        }

        private void EnsureThread()
        {
            if (_thread != null)
                return;

            lock (_sync)
            {
                if (_thread != null)
                    return;

                _context = new ConnectorSynchronizationContext(this);
                _thread = new Thread(Run)
                {
                    IsBackground = true,
                    Name = LoggerName
                };
                _thread.Start();
            }
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(_context);

            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    this.LogError("Connector queue item failed", ex);
                }
            }
        }

        private Task RunOnConnectorThreadAsync(Func<Task> action)
        {
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            Post(async () =>
            {
                try
                {
                    await action();
                    completion.SetResult(null);
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });

            return completion.Task;
        }

        /// <summary>
        /// Runs the continuations of awaits started on the worker thread on that thread again.
        /// </summary>
        private sealed class ConnectorSynchronizationContext : SynchronizationContext
        {
            private readonly BaseConnector<TMessage, TOrderId, TSecurityId, TPositionManager> _connector;

            public ConnectorSynchronizationContext(BaseConnector<TMessage, TOrderId, TSecurityId, TPositionManager> connector)
            {
                _connector = connector;
            }

            public override void Post(SendOrPostCallback d, object state) => _connector.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_connector.IsConnectorThread)
                {
                    d(state);
                    return;
                }

                using var done = new ManualResetEventSlim();
                _connector.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        #endregion

        #region Securities and market data

        /// <summary>The security the server knows by this id, or null.</summary>
        protected Security GetSecurity(TSecurityId securityId)
        {
            if (securityId == null)
                return null;

            lock (_sync)
                return _securities.TryGetValue(securityId, out var security) ? security : null;
        }

        /// <summary>
        /// Adds or updates the security the server knows by <paramref name="securityId"/>; a new
        /// one gets <paramref name="code"/>. The handler fills it in (the flag tells whether it is
        /// new, or made by a position and described here the first time); then the platform hears of it.
        /// </summary>
        protected Security ProcessSecurity<T>(TSecurityId securityId, string code, T data, Action<T, bool, Security> handler)
        {
            Security security;
            bool isNew;
            bool bare;
            var pending = SubscriptionType.None;

            lock (_sync)
            {
                isNew = !_securities.TryGetValue(securityId, out security);
                bare = !isNew && _bareSecurities.Remove(securityId);
                if (isNew)
                {
                    // A security the platform waits for is filled in as the platform's object.
                    if (securityId != null && _pendingSubscriptions.TryGetValue(securityId, out var waiting))
                    {
                        _pendingSubscriptions.Remove(securityId);
                        security = waiting.Security;
                        pending = waiting.Types;
                    }
                    else
                    {
                        security = new Security();
                    }

                    security.Code ??= code;
                    security.SecurityId ??= Convert.ToString(securityId, System.Globalization.CultureInfo.InvariantCulture);
                    // Known from here on: what the handler replays for the security finds it.
                    _securities[securityId] = security;
                }
            }

            try
            {
                handler?.Invoke(data, isNew || bare, security);
            }
            catch when (isNew)
            {
                // A new security its handler could not make stays unknown.
                lock (_sync)
                    _securities.Remove(securityId);
                throw;
            }

            if (isNew)
            {
                NewSecurities?.Invoke(new[] { security });

                if (pending != SubscriptionType.None)
                {
                    RaiseRegisterSecurityResult(security, pending, null);
                    Post(() => OnSubscribeMarketData(security, pending));
                }
            }
            else
            {
                SecurityChanged?.Invoke(security);
            }

            return security;
        }

        /// <summary>Updates a known security; an unknown id is left alone.</summary>
        protected void ProcessSecurity(TSecurityId securityId, Action<Security> handler)
        {
            var security = GetSecurity(securityId);
            if (security == null)
            {
                this.LogDebug($"Unknown security {securityId}");
                return;
            }

            handler(security);
            SecurityChanged?.Invoke(security);
        }

        protected void ProcessBestBidAsk(TSecurityId securityId, DateTime time, MarketDataType type, decimal price, decimal volume, string ecn)
        {
            ProcessBestBidAsk(securityId, new MarketDepth
            {
                Time = time,
                Type = type,
                Price = price,
                Volume = volume,
                ECN = ecn,
            });
        }

        /// <summary>Passes on the best bid or ask of the security.</summary>
        protected void ProcessBestBidAsk(Security security, DateTime time, MarketDataType type, decimal price, decimal volume, string ecn)
        {
            ProcessBestBidAsk(new MarketDepth
            {
                Security = security,
                Time = time,
                Type = type,
                Price = price,
                Volume = volume,
                ECN = ecn,
            });
        }

        protected void ProcessBestBidAsk(TSecurityId securityId, MarketDepth depth)
        {
            var security = GetSecurity(securityId);
            if (security == null)
            {
                this.LogDebug($"Best bid/ask of unknown security {securityId}");
                return;
            }

            depth.Security = security;
            ProcessBestBidAsk(depth);
        }

        /// <summary>Passes on the best bid or ask of the security the level names.</summary>
        protected void ProcessBestBidAsk(MarketDepth depth)
        {
            var security = depth.Security;

            if (depth.Type == MarketDataType.Bid)
            {
                security.BestBidPrice = depth.Price;
                security.BestBidVolume = depth.Volume;
            }
            else
            {
                security.BestAskPrice = depth.Price;
                security.BestAskVolume = depth.Volume;
            }

            if (MarketDataStreamEnabled)
                BestBidAskUpdates?.Invoke(depth);

            UpdatePositionsPnL(security);
        }

        /// <summary>
        /// Passes on order-book changes of a known security: the handler gives them.
        /// </summary>
        protected void ProcessMarketDepths(TSecurityId securityId, Func<Security, IEnumerable<MarketDepth>> handler)
        {
            var security = GetSecurity(securityId);
            if (security == null)
            {
                this.LogDebug($"Market depth of unknown security {securityId}");
                return;
            }

            ProcessMarketDepths(security, handler);
        }

        /// <summary>Passes on order-book changes of the security: the handler gives them.</summary>
        protected void ProcessMarketDepths(Security security, Func<Security, IEnumerable<MarketDepth>> handler)
        {
            var depths = handler(security)?.ToArray();
            if (depths == null || depths.Length == 0)
                return;

            foreach (var depth in depths)
                depth.Security ??= security;

            if (MarketDataStreamEnabled)
                MarketDepthsUpdate?.Invoke(depths);
        }

        protected void ProcessTick(TSecurityId securityId, long tradeId, DateTime time, TradeDirection direction, decimal price, decimal volume, string ecn = "", decimal openInterest = 0)
        {
            var security = GetSecurity(securityId);
            if (security == null)
            {
                this.LogDebug($"Trade of unknown security {securityId}");
                return;
            }

            ProcessTick(security, tradeId, time, direction, price, volume, ecn, openInterest);
        }

        protected void ProcessTick(Security security, long tradeId, DateTime time, TradeDirection direction, decimal price, decimal volume, string ecn = "", decimal openInterest = 0)
        {
            ProcessTick(security, new Trade
            {
                Id = tradeId,
                Time = time,
                OrderDirection = direction,
                Price = price,
                Volume = volume,
                ECN = ecn,
                OpenInterest = openInterest,
            });
        }

        protected void ProcessTick(TSecurityId securityId, Trade trade)
        {
            var security = GetSecurity(securityId);
            if (security == null)
            {
                this.LogDebug($"Trade of unknown security {securityId}");
                return;
            }

            ProcessTick(security, trade);
        }

        /// <summary>Passes on a trade of the security the trade names.</summary>
        protected void ProcessTick(Trade trade)
        {
            ProcessTick(trade.Security, trade);
        }

        protected void ProcessTick(Security security, Trade trade)
        {
            trade.Security = security;
            security.LastTradePrice = trade.Price;

            if (MarketDataStreamEnabled)
                NewTrades?.Invoke(new[] { trade });

            UpdatePositionsPnL(security);
        }

        protected void RaiseSearchSecuritiesResult(SecurityFilter filter, Exception error, IEnumerable<Security> securities)
        {
            SearchSecuritiesResult?.Invoke(filter, error, securities ?? Enumerable.Empty<Security>());
        }

        protected void RaiseRegisterSecurityResult(Security security, SubscriptionType subscriptionType, Exception error)
        {
            if (error != null)
                this.LogError($"Subscription to {security} {subscriptionType} failed", error);

            RegisterSecurityResult?.Invoke(security, error);
        }

        /// <summary>Tells the platform a security's values changed.</summary>
        protected void RaiseSecurityChanged(Security security)
        {
            SecurityChanged?.Invoke(security);
        }

        protected void RaiseNews(News news)
        {
            NewNews?.Invoke(news);
        }

        protected void RaiseError(Exception error)
        {
            Error?.Invoke(error);
        }

        /// <summary>
        /// Whether the connector has the security; otherwise gives the id to look it up by.
        /// </summary>
        private bool IsKnown(Security security, out TSecurityId securityId)
        {
            securityId = default;

            lock (_sync)
            {
                if (_securities.ContainsValue(security))
                    return true;
            }

            try
            {
                securityId = (TSecurityId)Convert.ChangeType(security.SecurityId ?? security.Code, typeof(TSecurityId), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // An id the connector's type cannot hold: the security is used as it is.
                return true;
            }

            var known = GetSecurity(securityId);
            if (known == null)
                return false;

            // The platform's object stands for the connector's from now on.
            lock (_sync)
                _securities[securityId] = security;

            CopySecurity(known, security);
            return true;
        }

        /// <summary>What the connector knows of a security, onto the platform's object for it.</summary>
        private static void CopySecurity(Security from, Security to)
        {
            to.SecurityId ??= from.SecurityId;
            if (to.Id == 0)
                to.Id = from.Id;
            to.Code ??= from.Code;
            to.ConnectorId ??= from.ConnectorId;
            to.Name ??= from.Name;
            to.Instrument ??= from.Instrument;
            to.Exchange ??= from.Exchange;
            to.Type = from.Type;
            to.TickSize = from.TickSize;
            to.TickCost = from.TickCost;
            to.LotSize = from.LotSize;
            to.LotMinSize = from.LotMinSize;
            to.LotMaxSize = from.LotMaxSize;
            to.VolumeMultiplier = from.VolumeMultiplier;
            to.PriceMultiplier = from.PriceMultiplier;
            to.IsinId = from.IsinId;
            to.MinPrice = from.MinPrice;
            to.MaxPrice = from.MaxPrice;
            to.Expiration = from.Expiration;
            to.BaseCurrency ??= from.BaseCurrency;
            to.QuoteCurrency ??= from.QuoteCurrency;
            to.QuoteCurrencyPrecision ??= from.QuoteCurrencyPrecision;
            to.TradingHours ??= from.TradingHours;
            to.Parent ??= from.Parent;
        }

        #endregion

        #region Orders and trades

        /// <summary>Updates an order by the ExtId the connector gave it.</summary>
        protected void ProcessOrder(long extId, Action<Order> handler)
        {
            ProcessOrder<object>(extId, null, (_, order) => handler(order));
        }

        /// <summary>Updates an order by the ExtId the connector gave it; an unknown ExtId is left alone.</summary>
        protected void ProcessOrder<T>(long extId, T data, Action<T, Order> handler)
        {
            var order = TryGetOrder(extId);
            if (order == null)
            {
                this.LogDebug($"Unknown order {extId}");
                return;
            }

            handler(data, order);
            AfterOrderChanged(order);
            OrderChanged?.Invoke(order);
        }

        /// <summary>
        /// Adds or updates the connector's order of this ExtId (a new one when there is none). The
        /// handler fills it in (the flag tells whether it is new); then the platform hears of it.
        /// </summary>
        protected Order ProcessOrder<T>(string accountId, TSecurityId securityId, long extId, T data, Action<T, bool, Order> handler)
        {
            return ProcessOrderCore(accountId, securityId, extId, null, data, handler);
        }

        /// <summary>
        /// Adds or updates the connector's order of this ExtId (a new one when there is none). The
        /// handler fills it in (the flag tells whether it is new) and tells how the platform hears of
        /// it: true as a new order, false as a changed one, null not at all.
        /// </summary>
        protected Order ProcessOrder<T>(string accountId, TSecurityId securityId, long extId, T data, Func<T, bool, Order, bool?> handler)
        {
            Order order = null;
            bool isNew;

            lock (_sync)
            {
                _ordersByExtId.TryGetValue(extId, out order);

                isNew = order == null;
                if (isNew)
                {
                    order = new Order
                    {
                        ExtId = extId != 0 ? extId : IdGenerator.GetLong(),
                        AccountID = accountId,
                        SecurityId = Convert.ToString(securityId, System.Globalization.CultureInfo.InvariantCulture),
                        Time = DateTime.UtcNow,
                    };
                }

                order.Portfolio ??= GetPortfolio(accountId);
                order.Security ??= GetSecurityLocked(securityId);
            }

            var raise = handler(data, isNew, order);

            lock (_sync)
            {
                _ordersByExtId[order.ExtId] = order;

                if (order.Id != null)
                    _ordersById[order.Id] = order;

                if (!_orders.Contains(order))
                    _orders.Add(order);
            }

            AfterOrderChanged(order);

            if (raise == true)
                NewOrders?.Invoke(new[] { order });
            else if (raise == false)
                OrderChanged?.Invoke(order);

            return order;
        }

        /// <summary>
        /// Adds or updates the connector's order of this ExtId (a new one when there is none). The
        /// handler fills it in (the flag tells whether it is new); then the platform hears of it.
        /// </summary>
        protected Order ProcessOrder(string accountId, TSecurityId securityId, long extId, Action<bool, Order> handler)
        {
            return ProcessOrderCore<object>(accountId, securityId, extId, null, null, (_, isNew, order) => handler(isNew, order));
        }

        /// <summary>
        /// Adds or updates the order the server knows by <paramref name="orderId"/>. The handler fills
        /// it in (the flag tells whether it is new); then the platform hears of it.
        /// </summary>
        protected Order ProcessOrder(string accountId, TSecurityId securityId, TOrderId orderId, Action<bool, Order> handler)
        {
            var id = Convert.ToString(orderId, System.Globalization.CultureInfo.InvariantCulture);
            return ProcessOrderCore<object>(accountId, securityId, 0, id, null, (_, isNew, order) => handler(isNew, order));
        }

        /// <summary>
        /// Applies an exchange's report of an order to the order the server knows by the report's id
        /// (a new one when there is none): its state, direction, price, volume, what is left, trigger
        /// price, time, comment and commission. The report names its security by code and its account
        /// by its portfolio's name.
        /// </summary>
        protected Order ProcessOrder(MyOrder report)
        {
            TSecurityId securityId;
            lock (_sync)
                securityId = _securities.FirstOrDefault(p => p.Value.SecurityId == report.SecurityId?.SecurityCode).Key;

            return ProcessOrderCore(report.Portfolio?.Name, securityId, 0, report.Id, report, (r, isNew, order) =>
            {
                order.State = r.Status;
                order.Direction = r.OrderCondition;
                order.Price = r.Price;
                order.QuantityToFill = r.Volume;
                order.Balance = r.Balance;
                order.TriggerPrice = r.TriggerPrice;
                order.Time = r.Time ?? order.Time;
                order.Comment = r.Comment;
                order.Commission = r.Commission;
                order.CommissionCurrency = r.CommissionCurrency;
            });
        }

        private Order ProcessOrderCore<T>(string accountId, TSecurityId securityId, long extId, string id, T data, Action<T, bool, Order> handler)
        {
            Order order = null;
            bool isNew;

            lock (_sync)
            {
                if (extId != 0)
                    _ordersByExtId.TryGetValue(extId, out order);

                if (order == null && id != null)
                    _ordersById.TryGetValue(id, out order);

                isNew = order == null;
                if (isNew)
                {
                    order = new Order
                    {
                        Id = id,
                        ExtId = extId != 0 ? extId : IdGenerator.GetLong(),
                        AccountID = accountId,
                        SecurityId = Convert.ToString(securityId, System.Globalization.CultureInfo.InvariantCulture),
                        Time = DateTime.UtcNow,
                    };
                }

                order.Portfolio ??= GetPortfolio(accountId);
                order.Security ??= GetSecurityLocked(securityId);
            }

            handler?.Invoke(data, isNew, order);

            lock (_sync)
            {
                _ordersByExtId[order.ExtId] = order;

                if (order.Id != null)
                    _ordersById[order.Id] = order;

                if (!_orders.Contains(order))
                    _orders.Add(order);
            }

            AfterOrderChanged(order);

            if (isNew)
                NewOrders?.Invoke(new[] { order });
            else
                OrderChanged?.Invoke(order);

            return order;
        }

        /// <summary>
        /// A request about the order failed: a new order fails, and the platform hears why. Unless
        /// told, the order is new while it is pending, else the failed request is its cancellation.
        /// </summary>
        protected void ProcessOrderError(long extId, string message, bool? isNewOrder = null)
        {
            var order = TryGetOrder(extId);
            if (order == null)
            {
                this.LogWarn($"Error of unknown order {extId}: {message}");
                return;
            }

            ProcessOrderError(order, message, isNewOrder);
        }

        protected void ProcessOrderError(long extId, Exception error, bool? isNewOrder = null)
        {
            ProcessOrderError(extId, error?.Message, isNewOrder);
        }

        protected void ProcessOrderError(Order order, string message, bool? isNewOrder = null)
        {
            this.LogWarn($"Order {order} error: {message}");

            if (isNewOrder ?? order.State == OrderStates.Pending)
            {
                order.State = OrderStates.Failed;
                OrdersRegisterFailed?.Invoke(message, order);
            }
            else
            {
                OrdersCancelFailed?.Invoke(message, order);
            }
        }

        /// <summary>Tells the platform of an order as it is now.</summary>
        protected void RaiseOrder(Order order, string message, bool isNew)
        {
            if (!string.IsNullOrEmpty(message))
                this.LogInfo(message);

            lock (_sync)
            {
                _ordersByExtId[order.ExtId] = order;
                if (!_orders.Contains(order))
                    _orders.Add(order);
            }

            if (isNew)
                NewOrders?.Invoke(new[] { order });
            else
                OrderChanged?.Invoke(order);
        }

        /// <summary>
        /// Adds a trade of the connector's order of this ExtId; a trade id seen before is left alone.
        /// </summary>
        protected MyTrade ProcessMyTrade<T>(long extId, string tradeId, T data, Action<T, MyTrade> handler)
        {
            var order = TryGetOrder(extId);
            if (order == null)
            {
                this.LogDebug($"Trade {tradeId} of unknown order {extId}");
                return null;
            }

            return AddMyTrade(order.AccountID ?? order.Portfolio?.AccountID, order.Security, order, tradeId, data, handler);
        }

        /// <summary>
        /// Adds a trade of the connector's order of this ExtId; a trade id seen before is left alone.
        /// </summary>
        protected MyTrade ProcessMyTrade(long extId, string tradeId, Action<MyTrade> handler)
        {
            return ProcessMyTrade<object>(extId, tradeId, null, (_, trade) => handler(trade));
        }

        /// <summary>
        /// Adds a trade, of an order or not: the connector's order of this ExtId, else the order the
        /// server knows by <paramref name="orderId"/>.
        /// </summary>
        protected MyTrade ProcessMyTrade<T>(string accountId, TSecurityId securityId, long extId, TOrderId orderId, string tradeId, T data, Action<T, MyTrade> handler)
        {
            Order order = null;
            Security security;

            lock (_sync)
            {
                if (extId != 0)
                    _ordersByExtId.TryGetValue(extId, out order);

                if (order == null && orderId != null)
                    _ordersById.TryGetValue(Convert.ToString(orderId, System.Globalization.CultureInfo.InvariantCulture), out order);

                security = order?.Security ?? GetSecurityLocked(securityId);
            }

            var trade = AddMyTrade(accountId, security, order, tradeId, data, handler);
            if (trade != null && trade.OrderId == null && orderId != null)
                trade.OrderId = Convert.ToString(orderId, System.Globalization.CultureInfo.InvariantCulture);

            return trade;
        }

        private MyTrade AddMyTrade<T>(string accountId, Security security, Order order, string tradeId, T data, Action<T, MyTrade> handler)
        {
            var key = $"{accountId}|{tradeId}";

            lock (_sync)
            {
                if (tradeId != null && _myTrades.ContainsKey(key))
                    return null;
            }

            var trade = new MyTrade
            {
                Id = tradeId,
                Order = order,
                OrderId = order?.Id,
                Security = security,
                Portfolio = order?.Portfolio ?? GetPortfolio(accountId),
                AccountID = accountId,
                SecurityId = security?.SecurityId,
                OrderDirection = order?.Direction ?? default,
                Time = DateTime.UtcNow,
            };

            handler?.Invoke(data, trade);

            lock (_sync)
                _myTrades[key] = trade;

            NewMyTrades?.Invoke(new[] { trade });

            // The positions that are worked out from trades take this one in.
            ISecurityPositionManager manager = null;
            lock (_sync)
            {
                manager = _positions.Values.FirstOrDefault(m => m.Position.Security == trade.Security && m.Position.Portfolio == trade.Portfolio);
            }

            if (manager != null && manager.ProcessMyTrade(trade))
            {
                PositionsChanged?.Invoke(new[] { manager.Position });
                PositionPnLChanged(manager.Position);
            }

            return trade;
        }

        private void AfterOrderChanged(Order order)
        {
            if (order.State == OrderStates.Pending && !string.IsNullOrEmpty(order.Id))
                order.State = OrderStates.Active;
        }

        #endregion

        #region Portfolios and positions

        /// <summary>
        /// Adds or updates the portfolio of <paramref name="accountId"/>; a new one is named
        /// <paramref name="name"/>.
        /// </summary>
        protected Portfolio ProcessPortfolio<T>(string accountId, string name, T data, Action<T, Portfolio> handler)
        {
            return ProcessPortfolio(accountId, name, data, handler, true);
        }

        /// <summary>
        /// Adds or updates the portfolio of <paramref name="accountId"/>; a new one is named
        /// <paramref name="name"/>.
        /// </summary>
        protected Portfolio ProcessPortfolio(string accountId, string name, Action<Portfolio> handler)
        {
            return ProcessPortfolio<object>(accountId, name, null, (_, portfolio) => handler(portfolio), true);
        }

        /// <summary>
        /// Updates the portfolio of <paramref name="accountId"/>; without
        /// <paramref name="createIfNotExists"/> an unknown one is left alone.
        /// </summary>
        protected Portfolio ProcessPortfolio<T>(string accountId, T data, Action<T, Portfolio> handler, bool createIfNotExists)
        {
            return ProcessPortfolio(accountId, accountId, data, handler, createIfNotExists);
        }

        private Portfolio ProcessPortfolio<T>(string accountId, string name, T data, Action<T, Portfolio> handler, bool createIfNotExists)
        {
            Portfolio portfolio;
            bool isNew;

            lock (_sync)
            {
                isNew = !_portfolios.TryGetValue(accountId, out portfolio);
                if (isNew)
                {
                    if (!createIfNotExists)
                        return null;

                    portfolio = new Portfolio
                    {
                        AccountID = accountId,
                        Name = string.IsNullOrEmpty(name) ? accountId : name,
                    };
                }
            }

            handler?.Invoke(data, portfolio);

            if (isNew)
            {
                lock (_sync)
                    _portfolios[accountId] = portfolio;

                NewPortfolios?.Invoke(new[] { portfolio });
            }
            else
            {
                PortfoliosChanged?.Invoke(new[] { portfolio });
            }

            return portfolio;
        }

        /// <summary>
        /// Adds or updates the position of the account in the security (an unknown security or
        /// account is added as well; such a security has its bare code until the connector first
        /// describes it). The handler updates it through its manager and tells whether it changed;
        /// the flag tells whether it is new.
        /// </summary>
        protected Position ProcessPosition<T>(string accountId, TSecurityId securityId, T data, Func<T, bool, TPositionManager, bool> handler)
        {
            var portfolio = GetPortfolio(accountId) ?? ProcessPortfolio<object>(accountId, accountId, null, null);
            var security = GetSecurity(securityId) ?? ProcessSecurity<object>(securityId, Convert.ToString(securityId, System.Globalization.CultureInfo.InvariantCulture), null, (_, isNew, s) =>
            {
                if (s.LotSize == 0)
                    s.LotSize = 1;
                if (isNew)
                    lock (_sync)
                        _bareSecurities.Add(securityId);
            });

            TPositionManager manager;
            bool isNew;

            lock (_sync)
            {
                isNew = !_positions.TryGetValue((accountId, securityId), out manager);
            }

            if (isNew)
            {
                manager = CreatePositionManager(new Position
                {
                    Portfolio = portfolio,
                    Security = security,
                    AccountID = accountId,
                    SecurityId = security.SecurityId,
                });
            }

            var changed = handler == null || handler(data, isNew, manager);

            if (isNew)
            {
                lock (_sync)
                    _positions[(accountId, securityId)] = manager;

                NewPositions?.Invoke(new[] { manager.Position });
            }
            else if (changed)
            {
                PositionsChanged?.Invoke(new[] { manager.Position });
            }

            return manager.Position;
        }

        /// <summary>
        /// Adds or updates the position of the account in the security under the T+ limit kind the
        /// report names (null where it names none); the handler updates it as above.
        /// </summary>
        protected Position ProcessPosition<T>(string accountId, TSecurityId securityId, TPlusLimits? limit, T data, Func<T, bool, TPositionManager, bool> handler)
        {
            return ProcessPosition(accountId, securityId, data, (d, isNew, manager) =>
            {
                var changed = manager.Position.TPlusLimit != limit;
                manager.Position.TPlusLimit = limit;
                return handler(d, isNew, manager) | changed;
            });
        }

        /// <summary>
        /// Adds or updates the position of the account in the security; the handler updates it
        /// through its manager and tells whether it changed.
        /// </summary>
        protected Position ProcessPosition(string accountId, TSecurityId securityId, Func<bool, TPositionManager, bool> handler)
        {
            return ProcessPosition<object>(accountId, securityId, null, (_, isNew, manager) => handler(isNew, manager));
        }

        /// <summary>
        /// Adds or updates the portfolio the server numbers <paramref name="obvenoId"/>, kept under its account
        /// <paramref name="accountId"/>.
        /// </summary>
        protected Portfolio ProcessPortfolio<T>(long obvenoId, string accountId, T data, Action<T, Portfolio> handler)
        {
            return ProcessPortfolio(accountId, accountId, data, handler, true);
        }

        /// <summary>
        /// Updates the portfolio the server numbers <paramref name="obvenoId"/>; without
        /// <paramref name="createIfNotExists"/> an unknown one is left alone.
        /// </summary>
        protected Portfolio ProcessPortfolio<T>(long obvenoId, T data, Action<T, Portfolio> handler, bool createIfNotExists)
        {
            return ProcessPortfolio(GetAccountId(obvenoId), data, handler, createIfNotExists);
        }

        /// <summary>
        /// Adds or updates the position in the security of the portfolio the server numbers <paramref name="obvenoId"/>.
        /// </summary>
        protected Position ProcessPosition<T>(long obvenoId, TSecurityId securityId, T data, Func<T, bool, TPositionManager, bool> handler)
        {
            return ProcessPosition(GetAccountId(obvenoId), securityId, data, handler);
        }

        /// <summary>
        /// Adds or updates the connector's order of this ExtId in the portfolio the server numbers
        /// <paramref name="obvenoId"/>.
        /// </summary>
        protected Order ProcessOrder<T>(long obvenoId, TSecurityId securityId, long extId, T data, Action<T, bool, Order> handler)
        {
            return ProcessOrder(GetAccountId(obvenoId), securityId, extId, data, handler);
        }

        protected Order ProcessOrder<T>(long obvenoId, TSecurityId securityId, long extId, T data, Func<T, bool, Order, bool?> handler)
        {
            return ProcessOrder(GetAccountId(obvenoId), securityId, extId, data, handler);
        }

        /// <summary>
        /// The account of the portfolio the server numbers <paramref name="obvenoId"/>; the number as text while no
        /// portfolio has it.
        /// </summary>
        private string GetAccountId(long obvenoId)
        {
            lock (_sync)
                return _portfolios.Values.FirstOrDefault(p => p.ObvenoId == obvenoId)?.AccountID
                    ?? obvenoId.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private Portfolio GetPortfolio(string accountId)
        {
            if (accountId == null)
                return null;

            lock (_sync)
                return _portfolios.TryGetValue(accountId, out var portfolio) ? portfolio : null;
        }

        private Security GetSecurityLocked(TSecurityId securityId)
        {
            return securityId != null && _securities.TryGetValue(securityId, out var security) ? security : null;
        }

        /// <summary>
        /// Works the open profit of the positions in the security out again where the managers do.
        /// </summary>
        private void UpdatePositionsPnL(Security security)
        {
            TPositionManager[] managers;

            lock (_sync)
            {
                if (_positions.Count == 0)
                    return;

                managers = _positions.Values.Where(m => m.Position.Security == security).ToArray();
            }

            foreach (var manager in managers)
            {
                if (!manager.ProcessMarketPrice())
                    continue;

                PositionsChanged?.Invoke(new[] { manager.Position });
                PositionPnLChanged(manager.Position);
            }
        }

        #endregion

        public override string ToString() => LoggerName;
    }
}
