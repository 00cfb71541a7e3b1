/*
 * Routes orders and data subscriptions between callers and several underlying data-feed
 * connectors. An order on a portfolio with linked accounts becomes one clone per account, with its
 * quantity scaled by the account's ratio, and the clones are registered together while the parent
 * order is kept only here. A plain order goes to the connector that owns its portfolio, except for
 * orders handled locally: HedgeFlattener securities, backlogged orders and stop orders the broker
 * cannot hold. Shared order lists such as activeOrders, cancelingOrders, orderBacklog,
 * activeStopOrders and ocoOrders each have their own lock. SubscribeConnector and ReleaseConnector
 * attach and detach one matching set of event handlers per connector, through a relay kept in
 * connectorRelays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.DataFeedsCore;

using BRARIVIA.Core.Candles;

using OBVENO.Types;

using Utils.Common.Collections;
using Utils.Common.Logging;

using Order = OBVENO.DataFeedsCore.Order;
using Portfolio = OBVENO.DataFeedsCore.Portfolio;
using Security = OBVENO.DataFeedsCore.Security;
using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;
using OrderStates = OBVENO.DataFeedsCore.OrderStates;
using TimeFrameParameters = BRARIVIA.Controls.Chart.TimeFrameSelector.TimeFrameParameters;

internal sealed partial class TradingFeedConnector : BaseLoggerSource,
    IDataFeedSession,
    IDataFeedHost,
    IDataFeedConnector,
    ILoggerSource,
    IPortfolioSymbols,
    IFeedResolver,
    ISecurityResolver,
    IPortfolioLinker,
    ITradeHandler,
    IOrderProcessor,
    ISupportChangePosition
{
    /// <summary>
    /// Wraps the series in a HedgeFlattener keyed by the series name and wires its tick and bid/ask
    /// updates once per instrument. Returns false only when an exception is thrown, after logging
    /// it.
    /// </summary>
    public bool TryAddSecurity(SpreadSeries d)
    {
        var subscription = new InstrumentSubscription { Connector = this };

        try
        {
            var security = new HedgeFlattener
            {
                SecurityId = d.Name,
                Instrument = d.Name,
                Code = d.Name,
                positionBook = d,
                TickSize = (decimal)d.TickSize
            };

            // Only the first call for a series records it and raises securitiesHandlers. A repeat
            // call still builds a fresh HedgeFlattener and continues to the instrument check
            // below.
            if (!subscriptionStates.ContainsKey(d))
            {
                subscriptionStates.Add(d, security);

                securitiesHandlers?.Invoke(new[] { security });
            }

            subscription.Subscription = security;

            lock (instrumentRecords)
            {
                // When a record already matches, no handlers are added, so one instrument is not
                // wired to tick updates twice.
                if (instrumentRecords.FirstOrDefault(subscription.MatchesInstrument) == null)
                {
                    subscription.Subscription.positionBook.AddTicksHandler(subscription.OnTicks);
                    subscription.Subscription.positionBook.AddBidAskHandler(subscription.OnRefresh);

                    instrumentRecords.Add(subscription.Subscription);

                    lock (securities)
                        securities.Add(subscription.Subscription);
                }
            }

            // Runs on every successful call, even when nothing new was added.
            SyncPositions();

            return true;
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, string.Empty, ex, true);

            return false;
        }
    }

    public void Disconnect2()
    {
        isDisposed = true;
    }

    /// <summary>
    /// Requires the default account feature and an outer contract. Then returns the first key of
    /// the feed's security dictionary that is a candle provider, supports the candle type for the
    /// period and is connected. Otherwise result stays null and the method returns false.
    /// </summary>
    public bool TryGetCandleProvider(InstrumentFeed d, TimeFrameParameters s, out ICandleProvider result)
    {
        result = null;

        if (!AccountInfoExtensions.HasDefaultFeature(accountInfoProvider))
            return false;

        if (!InstrumentExtensions2.IsOuterContract(d))
            return false;

        var dataFeedConnectors = d.GetSecurityDictionary();

        var candlesProviders = dataFeedConnectors.Select(x => x.Key).OfType<ICandleProvider>();

        foreach (var candlesProvider in candlesProviders)
        {
            // The first provider that passes both checks wins, in the dictionary's enumeration
            // order.
            if (!candlesProvider.SupportedCandleTypes.Contains(TradeDataConverters.ToCandleType(s.Period)) ||
                !((IDataFeedConnector)candlesProvider).IsConnected)
                continue;

            result = candlesProvider;
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Besides hooking events, replays what the connector already holds, so earlier state is
    /// processed as if it had just arrived. Portfolios come first, then securities, trades, orders
    /// and positions.
    /// </summary>
    private void SubscribeConnector(IDataFeedConnector dataFeedConnector)
    {
        var relay = new ConnectorEventRelay { Connector = this, Connector2 = dataFeedConnector };

        lock (connectors)
            connectors.Add(dataFeedConnector);
        // The relay is stored so ReleaseConnector can detach the very same delegate instances; a
        // new relay's methods would not match these subscriptions.
        connectorRelays[dataFeedConnector] = relay;

        dataFeedConnector.Connected += relay.OnConnect;
        dataFeedConnector.Disconnected += relay.RaiseConnected;
        dataFeedConnector.OrdersRegisterFailed += RejectOrder;
        dataFeedConnector.OrdersCancelFailed += CancelOrder2;
        dataFeedConnector.OrderModifyFailed += RejectReplacedOrder;

        dataFeedConnector.NewMyTrades += relay.OnTradesLoaded;
        dataFeedConnector.NewOrders += UpdateOrders;
        dataFeedConnector.OrderChanged += UpdateOrder;

        dataFeedConnector.NewPortfolios += relay.OnPortfoliosLoaded;
        dataFeedConnector.PortfoliosChanged += relay.OnPortfoliosUpdated;

        dataFeedConnector.NewPositions += relay.OnPositionsLoaded;
        dataFeedConnector.PositionsChanged += relay.OnPositionsUpdated;

        dataFeedConnector.NewSecurities += relay.OnSecuritiesUpdated;

        dataFeedConnector.NewTrades += DispatchTrades;

        dataFeedConnector.BestBidAskUpdates += DispatchMarketDepth;

        dataFeedConnector.MarketDepthsUpdate += DispatchMarketDepths;

        dataFeedConnector.RegisterSecurityResult += OnRegisterSecurityResult;

        dataFeedConnector.NewNews += relay.OnNews;

        dataFeedConnector.SearchSecuritiesResult += OnSecuritySearchResult;

        dataFeedConnector.SecurityChanged += relay.OnSecurityUpdated;

        dataFeedConnector.Error += relay.OnError;

        // Only connectors that support portfolio reset get this handler, and ReleaseConnector
        // repeats the same type check.
        if (dataFeedConnector is ISupportResetPortfolio iSupportResetPortfolio)
            iSupportResetPortfolio.PortfolioReseted += relay.OnPortfolioUpdated;

        UpdatePortfolios(
            dataFeedConnector.Portfolios, dataFeedConnector);

        RegisterSecurities(
            dataFeedConnector.Securities, dataFeedConnector);

        ProcessTrades(
            dataFeedConnector.MyTrades, dataFeedConnector);

        UpdateOrders(dataFeedConnector.Orders);

        UpdatePositions(
            dataFeedConnector.Positions, dataFeedConnector);

        // Disconnect3 is called here and at the end of ReleaseConnector, after the connector list
        // has changed.
        Disconnect3();
    }

    private void ReleaseConnector(IDataFeedConnector dataFeedConnector)
    {
        // The registry reports a removal with null when no connector was registered; a connector
        // never subscribed has no relay and nothing to detach.
        var relay = dataFeedConnector == null ? null : connectorRelays.TryGetAndRemove(dataFeedConnector);
        // Every handler attached in SubscribeConnector is detached here. The two lists must stay
        // in step, or a released connector keeps calling into this instance.
        if (relay != null)
        {
            lock (connectors)
                connectors.Remove(dataFeedConnector);

            dataFeedConnector.Connected -= relay.OnConnect;
            dataFeedConnector.Disconnected -= relay.RaiseConnected;
            dataFeedConnector.OrdersRegisterFailed -= RejectOrder;
            dataFeedConnector.OrdersCancelFailed -= CancelOrder2;
            dataFeedConnector.OrderModifyFailed -= RejectReplacedOrder;

            dataFeedConnector.NewMyTrades -= relay.OnTradesLoaded;
            dataFeedConnector.NewOrders -= UpdateOrders;
            dataFeedConnector.OrderChanged -= UpdateOrder;

            dataFeedConnector.NewPortfolios -= relay.OnPortfoliosLoaded;
            dataFeedConnector.PortfoliosChanged -= relay.OnPortfoliosUpdated;

            dataFeedConnector.NewPositions -= relay.OnPositionsLoaded;
            dataFeedConnector.PositionsChanged -= relay.OnPositionsUpdated;

            dataFeedConnector.NewSecurities -= relay.OnSecuritiesUpdated;

            dataFeedConnector.NewTrades -= DispatchTrades;

            dataFeedConnector.BestBidAskUpdates -= DispatchMarketDepth;

            dataFeedConnector.MarketDepthsUpdate -= DispatchMarketDepths;

            dataFeedConnector.RegisterSecurityResult -= OnRegisterSecurityResult;

            dataFeedConnector.NewNews -= relay.OnNews;

            dataFeedConnector.SearchSecuritiesResult -= OnSecuritySearchResult;

            dataFeedConnector.SecurityChanged -= relay.OnSecurityUpdated;

            dataFeedConnector.Error -= relay.OnError;

            if (dataFeedConnector is ISupportResetPortfolio iSupportResetPortfolio)
                iSupportResetPortfolio.PortfolioReseted -= relay.OnPortfolioUpdated;
        }

        // Runs even when no relay was found.
        Disconnect3();
    }

    private void CheckSecurityOrders(Security security, IDataFeedConnector dataFeedConnector)
    {
        var filter = new SecurityOrderFilter { Security = security };

        // Nothing is checked when either price bound is zero.
        if (security.MaxPrice == 0 || security.MinPrice == 0)
            return;

        dataFeedConnector.Orders.Where(filter.MatchesSecurityOrder).Any();
    }

    private void OnSecuritySearchResult(SecurityFilter request, Exception exception, IEnumerable<Security> securities)
    {
        // With no subscribers the result is dropped.
        searchSecuritiesResult?.Invoke(request, exception, securities);
    }

    private void OnRegisterSecurityResult(Security security, Exception exception)
    {
        registerSecurityResult?.Invoke(security, exception);
    }

    /// <summary>
    /// With linked accounts, returns the connector name for each account that resolves to a
    /// portfolio and a connector, one per line. For example, two accounts with only one resolved
    /// gives a single line. Otherwise returns the display name of the portfolio's own connector.
    /// </summary>
    public string GetPortfolioAccount(Portfolio portfolio)
    {
        if (portfolio == null)
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805354593));

        if (portfolio.Accounts.Count > 0)
        {
            var connectors = portfolio.Accounts.Select(FindPortfolioForGroup)
                .Where(p => p != null)
                .Select(GetConnectorForPortfolio)
                .Where(b => b != null).
                Select(GetConnectorName).ToArray();

            return string.Join(Environment.NewLine, connectors);
        }

        var connector = GetConnectorForPortfolio(portfolio);
        return connectorNamer.GetDisplayName(connector);
    }

    public void CancelOrder(Order order)
    {
        var context = new OrderModifyContext { Connector = this, Order = order };

        // Linked orders are found through a tracker keyed by account id and security id, created
        // on demand. Only the linked orders that are still Active are cancelled.
        if (order.Portfolio.Accounts.Count > 0)
        {
            var orders = accountSecurityTrackers.GetOrAdd(new Tuple<string, string>(order.AccountID, order.SecurityId), context.CreateOrderSubscription)
                .GetLinkedOrders(order);

            foreach (var item in orders)
            {
                if (item.State == OrderStates.Active)
                {
                    CancelOrderInternal(item);
                }
            }
        }
        else
        {
            CancelOrderInternal(order);
        }
    }

    /// <summary>
    /// Only Active orders proceed, and only once while a cancel is in flight. Backlogged and local
    /// stop orders are closed here as Done without calling the broker. Others go to their connected
    /// broker. On an exception the order leaves cancelingOrders so a later cancel can retry, and
    /// the failure is reported.
    /// </summary>
    private void CancelOrderInternal(Order d)
    {
        try
        {
            if (d.State != OrderStates.Active)
                return;

            lock (cancelingOrders)
            {
                if (cancelingOrders.Contains(d))
                    return;

                cancelingOrders.Add(d);
            }

            lock (orderBacklog)
            {
                // A backlogged order is marked Done, processed, and dropped from the backlog; the
                // broker is not involved.
                if (orderBacklog.Contains(d))
                {
                    d.State = OrderStates.Done;

                    ProcessOrderStates(new[] {d});

                    orderBacklog.Remove(d);

                    return;
                }
            }

            lock (activeStopOrders)
            {
                // A local stop order is closed the same way as a backlogged one.
                if (activeStopOrders.Contains(d))
                {
                    d.State = OrderStates.Done;

                    ProcessOrderStates(new List<Order> { d });

                    return;
                }
            }

            var broker = GetConnectorForPortfolio(d.Portfolio);

            // With no connector or a disconnected one, the cancel is reported as failed through
            // NotifyOrderCanceledAsync instead of being sent.
            if (broker == null || !broker.IsConnected)
            {
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805354604), broker);

                NotifyOrderCanceledAsync($"{broker}{EmbeddedStringLoader.Lookup(1805354528)}", d);

                return;
            }

            // An order still in pendingOrders is not sent to the broker for cancel.
            lock(pendingOrders)
                if (pendingOrders.Contains(d))
                    return;

            // Makes sure the order is tracked as active before the broker cancels it, without
            // adding a duplicate.
            lock(activeOrders)
                if (!activeOrders.Contains(d))
                    activeOrders.Add(d);

            broker.CancelOrder(d);
        }
        catch (Exception ex)
        {
            lock (cancelingOrders)
                cancelingOrders.Remove(d);

            LoggerHelper.LogError(this, string.Empty, ex, true);

            NotifyOrderCanceledAsync(ex.Message, d);
        }
    }

    public void RegisterOrder(Order d)
    {
        // Any exception is logged and reported through NotifyOrderUpdatedAsync rather than thrown
        // to the caller.
        try
        {
            if (d.Portfolio.Accounts.Count > 0)
            {
                RouteOrderToAccounts(d);
            }
            else
            {
                RegisterOrderInternal(d);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805340395), ex, true);

            NotifyOrderUpdatedAsync(ex.Message, d);
        }
    }

    /// <summary>
    /// Uses two passes. The first rejects the whole order at the first account whose portfolio is
    /// missing or disconnected, before any clone exists. The second builds one clone per account.
    /// </summary>
    private void RouteOrderToAccounts(Order d)
    {
        var factory = new OrderModifyContext { Connector = this, Order = d };

        foreach (var account in d.Portfolio.Accounts)
        {
            var filter = new AccountGroupFilter { AccountGroup = account };

            var portfolio = portfolios.FirstOrDefault(filter.MatchesAccountGroup);

            if (portfolio == null || !GetConnectorForPortfolio(portfolio).IsConnected)
            {
                NotifyOrderUpdatedAsync(
                    EmbeddedStringLoader.Lookup(1805354553) + filter.AccountGroup.AccountId + EmbeddedStringLoader.Lookup(1805354504), d);
                return;
            }
        }

        var orders = new List<Order>();

        foreach (var account in d.Portfolio.Accounts)
        {
            var context = new PortfolioGroupContext { TargetGroup = account };

            var portfolio = portfolios.FirstOrDefault(context.MatchesAccountId);

            if (portfolio != null)
            {
                var order = d.Clone();

                order.Portfolio = portfolio;
                order.Security = FindSecurity(GetFeed(d.Security), portfolio);
                // Example: QuantityToFill 10 with a ratio of 0.5 gives 5, and a ratio of 2 gives
                // 20.
                order.QuantityToFill = d.QuantityToFill * (decimal)context.TargetGroup.Ratio;

                orders.Add(order);
            }
            else
            {
                LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805354720), context.TargetGroup, d.Portfolio.AccountID);
            }
        }

        // All or nothing: the clones are sent only when every account produced one. They are
        // linked before registration so CancelOrder can find them.
        if (orders.Count == d.Portfolio.Accounts.Count)
        {
            accountSecurityTrackers.GetOrAdd(new Tuple<string, string>(d.AccountID, d.SecurityId), factory.CreateOrderSubscription)
                .LinkOrders(d, orders);

            foreach (var item in orders)
            {
                RegisterOrderInternal(item);
            }

            // The parent order never goes to a broker. It gets locally generated ids, its full
            // quantity as unfilled and the Active state, and is published through UpdateOrders.
            d.ExtId = idGenerator.GetLong();
            d.Id = idGenerator.GetString();
            d.Unfilled = d.QuantityToFill;
            d.State = OrderStates.Active;

            UpdateOrders(new List<Order> { d });
        }
        else
        {
            NotifyOrderUpdatedAsync(EmbeddedStringLoader.Lookup(1805354701), d);
        }
    }

    /// <summary>
    /// With an empty allowed list every portfolio may create orders. With the list {"A"}, account
    /// "A" gives true and "B" gives false; a null portfolio gives false.
    /// </summary>
    public bool IsOrderCreationAvailable(Portfolio d)
    {
        if (d == null)
            return false;

        var portfolioName = d.AccountID;

        return !headlessMode.AllowedAccounts.Any() || headlessMode.AllowedAccounts.Contains(portfolioName);
    }

    /// <summary>
    /// Tracks the order in both active lists and recomputes the pending flag. Then it places
    /// HedgeFlattener orders locally, keeps stops the broker cannot hold, and sends the rest to the
    /// broker.
    /// </summary>
    private void RegisterOrderInternal(Order d)
    {
        lock(activeOrders2)
            activeOrders2.Add(d);

        lock (activeOrders)
        {
            activeOrders.Add(d);

            // RefreshOrderFlags locks activeOrders again; C# locks are reentrant on the same
            // thread, so this nested lock does not block.
            RefreshOrderFlags();
        }

        var broker = GetConnectorForPortfolio(d.Portfolio);

        if (d.Security is HedgeFlattener)
        {
            // For HedgeFlattener orders, any OCO group is always tracked here.
            if (!string.IsNullOrEmpty(d.OCOGroup))
            {
                lock (ocoOrders)
                    ocoOrders.Add(d);
            }

            PlaceOrder(d);

            return;
        }

        // Otherwise an OCO group is tracked locally only when the broker has no server-side OCO.
        if (!broker.IsSupportedServerOCO && !string.IsNullOrEmpty(d.OCOGroup))
        {
            lock (ocoOrders)
                ocoOrders.Add(d);
        }

        if (d.Type == OrderTypes.Stop || d.Type == OrderTypes.StopLimit)
        {
            if (!broker.IsSupportedStopOrders)
            {
                // A StopLimit is turned into a Stop and held in activeStopOrders with a local id,
                // Active state and full unfilled quantity. It is published, but the broker never
                // receives it.
                d.Type = OrderTypes.Stop;
                d.Id = idGenerator.GetString();
                d.State = OrderStates.Active;
                d.Unfilled = d.QuantityToFill;

                lock (activeStopOrders)
                {
                    activeStopOrders.Add(d);
                }

                UpdateOrders(new[] { d });

                return;
            }
        }

        broker.RegisterOrder(d);
        // The first-order event follows the broker registration.
        SendFirstOrderEvent(broker, d);
    }

    private void RefreshOrderFlags()
    {
        lock (activeOrders)
        {
            // SetOrderPending gets true only when every active order passes HasStatus. An empty
            // list also gives true, because All on an empty sequence is true.
            SetOrderPending(activeOrders.All(DelegateCache.Instance.HasStatus));
        }
    }

    public void RegisterOrders(IEnumerable<Order> d)
    {
        // Each order goes through RegisterOrder separately, so a failure is reported for that
        // order and the rest are still registered.
        foreach (var item in d)
        {
            RegisterOrder(item);
        }
    }

    public void ModifyOrder(Order d, Order s)
    {
        // For linked accounts, a modify becomes a cancel of d plus a fresh registration of s.
        // Clearing ExtId and Id first lets RouteOrderToAccounts assign new ones to s.
        if (s.Portfolio.Accounts.Count > 0)
        {
            CancelOrder(d);

            s.ExtId = 0;
            s.Id = string.Empty;

            RegisterOrder(s);
        }
        else
        {
            ModifyOrderInternal(d, s);
        }
    }

    /// <summary>
    /// Records s for OCO handling, pairs d with s, and tracks s as active. Then a backlogged or
    /// local stop order takes the new price and trigger price here; any other order is modified by
    /// the broker.
    /// </summary>
    private void ModifyOrderInternal(Order d, Order s)
    {
        var broker = GetConnectorForPortfolio(d.Portfolio);

        lock (ocoOrders)
        {
            if (!string.IsNullOrEmpty(s.OCOGroup))
                ocoOrders.Add(s);
        }

        lock (ocoPairs)
        {
            ocoPairs.Add(new Pair<Order, Order>(d, s));
        }

        lock (activeOrders)
        {
            if (!activeOrders.Contains(s))
                activeOrders.Add(s);
        }

        lock (orderBacklog)
        {
            if (orderBacklog.Contains(d))
            {
                d.Price = s.Price;
                d.TriggerPrice = s.TriggerPrice;

                ProcessOrderStates(new List<Order> { d });

                return;
            }
        }

        lock (activeStopOrders)
        {
            if (activeStopOrders.Contains(d))
            {
                d.Price = s.Price;
                d.TriggerPrice = s.TriggerPrice;

                // Unlike backlogged orders, a local stop order raises an order update rather than
                // going through ProcessOrderStates.
                RaiseOrderUpdated(d);

                return;
            }
        }

        broker.ModifyOrder(d, s);
    }
}
