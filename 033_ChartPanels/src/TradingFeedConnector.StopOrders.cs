/*
 * Turns price updates into order actions and passes market data on to chart feeds. Ticks and
 * spread quotes are checked against stop and pending orders, and each one that fires is taken out
 * of its collection under a lock. Market orders are expanded into one child order per template
 * leg, and each child goes to the portfolio's connector. Depth updates are cached per security,
 * price and ECN so that a feed which subscribes later first receives the whole cached book.
 * Cancel, reject and update notices raise events and go through ProcessOrderUpdate, some of them
 * on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using OBVENO.DataFeedsCore;
using OBVENO.Types;
using BRARIVIA.Platform.Providers.Notifications.Sounds;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Queue;

internal sealed partial class TradingFeedConnector : BaseLoggerSource, IDataFeedSession, IDataFeedHost, IDataFeedConnector, ILoggerSource,
    IPortfolioSymbols, IFeedResolver, ISecurityResolver, IPortfolioLinker, ITradeHandler, IOrderProcessor, ISupportChangePosition
{
    private void RaiseOrderUpdated(Order order)
    {
        // The delegate is copied to a local first, so an unsubscribe on another thread between the
        // null check and the call cannot leave a null to invoke.
        var raiser = orderChangedHandlers;
        if (raiser == null)
        {
            return;
        }

        raiser(order);
    }

    public void ModifyOrderPrice(Order order, decimal newPrice)
    {
        try
        {
            // The clone keeps the caller's order untouched. The new one has its Id cleared and
            // QuantityToFill set to the remaining Unfilled quantity, so only the unfilled part is
            // resubmitted at the new price.
            var modifyOrder = order.Clone();
            modifyOrder.Id = string.Empty;
            modifyOrder = CloneOrderWithPrice(modifyOrder, newPrice);
            modifyOrder.QuantityToFill = order.Unfilled;

            ModifyOrder(order, modifyOrder);
        }
        catch (Exception ex)
        {
            this.LogError("ModifyOrderPrice Error", ex, true);
            throw;
        }
    }

    /// <summary>
    /// Despite the name, this changes the order it is given and returns that same instance. For a
    /// stop-limit, the gap between limit and trigger is kept: Price 101 and TriggerPrice 100 give a
    /// shift of 1, so a new price of 105 sets the trigger to 105 and the limit to 106.
    /// </summary>
    public Order CloneOrderWithPrice(Order order, decimal price)
    {
        if (order.Type == OrderTypes.StopLimit)
        {
            var shiftToOrder = order.Price - order.TriggerPrice;
            order.TriggerPrice = price;
            order.Price = order.TriggerPrice + shiftToOrder;
        }
        else if (order.Type == OrderTypes.Stop)
        {
            order.TriggerPrice = price;
        }
        else
        {
            order.Price = price;
        }

        return order;
    }

    public void ClosePosition(Position position)
    {
        if (position == null)
        {
            throw new ArgumentNullException(nameof(position));
        }

        // If no connector is found for the portfolio, nothing happens and no error is raised;
        // ClosePositions below works the same way.
        var broker = GetConnectorForPortfolio(position.Portfolio);
        broker?.ClosePosition(position);
    }

    public void ClosePositions(Portfolio portfolio)
    {
        if (portfolio == null)
        {
            throw new ArgumentNullException(nameof(portfolio));
        }

        var broker = GetConnectorForPortfolio(portfolio);
        broker?.ClosePositions(portfolio);
    }

    private void ProcessTicksForStopOrders(IEnumerable<Tick> ticks, InstrumentFeed feed)
    {
        var filter = new OrderSecurityFilter();
        filter.owner = this;
        // The filter carries the feed's securities, so only stop orders on those securities are
        // checked against these ticks.
        filter.securities = feed.GetSecurityDictionary().Values.ToList();

        List<Order> orders;
        lock (activeStopOrders)
        {
            // The matching orders are copied under the lock, so the tick loop below can run
            // without holding it.
            orders = activeStopOrders.Where(filter.MatchesOrderSecurity).ToList();
        }

        if (orders.Count == 0)
        {
            return;
        }

        filter.orders = new List<Order>();

        foreach (var tick in ticks)
        {
            foreach (var order in orders)
            {
                // An order already triggered by an earlier tick in this batch is skipped, so it
                // fires once per batch.
                if (filter.orders.Contains(order))
                {
                    continue;
                }

                if (order.Direction == OrderDirections.Buy)
                {
                    // Tick prices are in ticks, so they are multiplied by TickSize to get a price.
                    // Example: 4210 × 0.25 = 1052.5 is at or above a buy trigger of 1052, so that
                    // order fires; a sell fires when the price is at or below its trigger.
                    if ((decimal)(tick.Price * feed.TickSize) >= order.TriggerPrice)
                    {
                        filter.orders.Add(order);
                    }
                }

                if (order.Direction == OrderDirections.Sell)
                {
                    if ((decimal)(tick.Price * feed.TickSize) <= order.TriggerPrice)
                    {
                        filter.orders.Add(order);
                    }
                }
            }
        }

        lock (activeStopOrders)
        {
            foreach (var order in filter.orders)
            {
                activeStopOrders.Remove(order);
                order.State = OrderStates.Done;
                // Each triggered order is taken out of the active set and marked Done while the
                // lock is held, so another tick batch cannot trigger it again.
                UpdateOrders(new List<Order>() { order });
            }
        }

        // The triggered orders stay in filter.orders, and the work queue then handles them through
        // filter.RegisterOrders2.
        orderWorkQueue.Process(filter.RegisterOrders2);
    }

    private void PlaceOrder(Order order)
    {
        if (string.IsNullOrEmpty(order.Id))
        {
            order.Id = idGenerator.GetString();
        }

        // Only Market orders are sent at once; every other type waits in the backlog until
        // ActivateTriggeredOrders sees its price reached.
        if (order.Type == OrderTypes.Market)
        {
            // The connector is resolved first, so an order without one is never activated and is
            // rejected instead.
            var broker = GetConnectorForPortfolio(order.Portfolio);
            if (broker == null)
            {
                this.LogError("PlaceOrder Error", new InvalidOperationException("No connector for portfolio"), true);
                NotifyOrderUpdatedAsync("No connector for portfolio", order);
                return;
            }

            order.Unfilled = order.QuantityToFill;
            order.State = OrderStates.Active;
            if (!Orders.Contains(order))
            {
                // newOrdersHandlers is raised only for orders not yet in Orders, so an order that
                // comes back here after being triggered is not reported as new a second time.
                newOrdersHandlers(new List<Order>() { order });
            }

            var securityOrderMap = new List<Order>();
            var series = ((HedgeFlattener)(object)order.Security).positionBook;
            var orderSpecs = series.GetDepth();
            var aggregator = new OrderTradeAggregator();
            aggregator.SetOrder(order);
            aggregator.context = series;

            lock (orderGroups)
            {
                // The aggregator is stored in orderGroups before any child order is sent, so the
                // group already exists when a child reaches the broker.
                orderGroups.Add(aggregator);
            }

            foreach (OrderTemplate orderPortion in orderSpecs.GetOrderSpecs())
            {
                var security = FindSecurity(orderPortion.Instrument, order.Portfolio);

                var omsOrderInner = order.Clone();
                omsOrderInner.Id = string.Empty;
                omsOrderInner.Security = security;
                // Each template leg scales the quantity and gives the direction. A buy uses the
                // leg's direction and a sell reverses it. Example: a Sell of 2 with a Buy leg of 3
                // becomes a Sell of 6 on that leg's instrument.
                omsOrderInner.QuantityToFill = omsOrderInner.QuantityToFill * (decimal)orderPortion.Quantity;
                if (order.Direction == OrderDirections.Buy)
                {
                    omsOrderInner.Direction = orderPortion.Direction;
                }
                else
                {
                    omsOrderInner.Direction = orderPortion.Direction == OrderDirections.Buy
                        ? OrderDirections.Sell
                        : OrderDirections.Buy;
                }

                securityOrderMap.Add(omsOrderInner);
                aggregator.AddOrder(omsOrderInner);
            }

            // Every child order is built and added to the aggregator before the first one is
            // registered with the broker.
            foreach (var orderInner in securityOrderMap)
            {
                broker.RegisterOrder(orderInner);
            }
        }
        else
        {
            AddPendingOrder(order);
        }
    }

    private void AddPendingOrder(Order order)
    {
        lock (orderBacklog)
        {
            if (order.Type == OrderTypes.StopLimit)
            {
                // Stop-limits are kept as plain Stops, so when triggered they go out as Market
                // orders with no limit price.
                order.Type = OrderTypes.Stop;
            }

            orderBacklog.Add(order);
            UpdateOrders(new List<Order>() { order });
            order.Unfilled = order.QuantityToFill;
            order.State = OrderStates.Active;
            ProcessOrderStates(new List<Order>() { order });
        }
    }

    private void ActivateTriggeredOrders(SpreadSeries series)
    {
        var filter = new NamedOrderFilter();
        filter.NamedItem = series;
        var ordersToExecute = new List<Order>();

        lock (orderBacklog)
        {
            foreach (var order in orderBacklog.Where(filter.MatchesNamedOrder))
            {
                if (order.Type == OrderTypes.Limit && order.Direction == OrderDirections.Buy)
                {
                    // A quote of zero means there is no quote, so it never triggers anything. A
                    // buy limit fires once the ask, converted by TickSize, is at or below its
                    // Price.
                    if (series.Ask != 0 && series.Ask * series.TickSize <= (double)order.Price)
                    {
                        ordersToExecute.Add(order);
                        // The type becomes Market before PlaceOrder, so PlaceOrder sends the order
                        // at once. The later checks on this order also no longer match, which
                        // keeps one order from being placed twice in the same pass.
                        order.Type = OrderTypes.Market;
                        PlaceOrder(order);
                        RaiseOrderUpdated(order);
                    }
                }

                if (order.Type == OrderTypes.Stop && order.Direction == OrderDirections.Buy)
                {
                    // A buy stop fires on the bid reaching its trigger or higher; the sell cases
                    // below mirror this, with the limit using the bid and the stop using the ask.
                    if (series.Bid != 0 && series.Bid * series.TickSize >= (double)order.TriggerPrice)
                    {
                        ordersToExecute.Add(order);
                        order.Type = OrderTypes.Market;
                        PlaceOrder(order);
                        RaiseOrderUpdated(order);
                    }
                }

                if (order.Type == OrderTypes.Limit && order.Direction == OrderDirections.Sell)
                {
                    if (series.Bid != 0 && series.Bid * series.TickSize >= (double)order.Price)
                    {
                        ordersToExecute.Add(order);
                        order.Type = OrderTypes.Market;
                        PlaceOrder(order);
                        RaiseOrderUpdated(order);
                    }
                }

                if (order.Type == OrderTypes.Stop && order.Direction == OrderDirections.Sell)
                {
                    if (series.Ask != 0 && series.Ask * series.TickSize <= (double)order.TriggerPrice)
                    {
                        ordersToExecute.Add(order);
                        order.Type = OrderTypes.Market;
                        PlaceOrder(order);
                        RaiseOrderUpdated(order);
                    }
                }
            }

            // Fired orders are removed only after the loop ends, because removing them during the
            // Where enumeration would disturb it.
            foreach (var ask in ordersToExecute)
            {
                orderBacklog.Remove(ask);
            }
        }
    }

    private void CancelOrder2(string connectionName, Order order)
    {
        lock (cancelingOrders)
        {
            // A missing entry is fine here: the cancel notice is raised either way.
            if (cancelingOrders.Contains(order))
            {
                cancelingOrders.Remove(order);
            }
        }

        orderCanceled?.Invoke(connectionName, order);
        // The false flag here, and the true one in RejectOrder, is the only difference between how
        // cancels and rejects reach ProcessOrderUpdate.
        ProcessOrderUpdate(order, connectionName, false);
    }

    private void NotifyOrderCanceledAsync(string connectionName, Order order)
    {
        var context = new CancelContext();
        context.owner = this;
        context.accountId = connectionName;
        context.order = order;
        // The cancel runs on the thread pool, and ObserveException keeps any failure from going
        // unobserved.
        Task.Run(context.ExecuteOrderCancel).ObserveException();
    }

    private void RejectOrder(string connectionName, Order order)
    {
        lock (activeOrders)
        {
            activeOrders.Remove(order);
            // The order is removed and RefreshOrderFlags runs under the same lock, so the flags
            // always match the active set.
            RefreshOrderFlags();
        }

        notificationService.PlaySoundAsync(PlatformSounds.OrderRejected, false).ObserveException();
        orderRejected?.Invoke(connectionName, order);
        ProcessOrderUpdate(order, connectionName, true);
    }

    private void NotifyOrderUpdatedAsync(string connectionName, Order order)
    {
        var closure = new OrderUpdateClosure();
        closure.owner = this;
        closure.accountId = connectionName;
        closure.order = order;
        Task.Run(closure.ApplyPortfolioUpdate).ObserveException();
    }

    private void RejectReplacedOrder(Order openOrder, Order fillOrder, string connectionName)
    {
        lock (activeOrders)
        {
            // Both the original order and its replacement are dropped from the active set, because
            // the modify failed.
            activeOrders.Remove(openOrder);
            activeOrders.Remove(fillOrder);
            RefreshOrderFlags();
        }

        notificationService.PlaySoundAsync(PlatformSounds.OrderRejected, false).ObserveException();
        orderModifyFailed?.Invoke(openOrder, fillOrder, connectionName);
        ProcessOrderUpdate(openOrder, connectionName, false);
    }

    #region STORE ORDERBOOK

    private void UpdateMarketDepthCache(MarketDepth marketDepth)
    {
        if (marketDepth.ECN == null)
        {
            // A null ECN is stored as an empty string, so it can serve as a dictionary key.
            marketDepth.ECN = string.Empty;
        }

        if (!depthBooks.ContainsKey(marketDepth.Security))
        {
            depthBooks.Add(marketDepth.Security,
                new SyncDictionary<decimal, SyncDictionary<string, MarketDepth>>());
        }

        var innerOrders = depthBooks[marketDepth.Security];

        if (!innerOrders.ContainsKey(marketDepth.Price))
        {
            innerOrders.Add(marketDepth.Price, new SyncDictionary<string, MarketDepth>());
        }

        var innerTraded = innerOrders[marketDepth.Price];

        // Only one entry is kept per security, price and ECN, so a newer update replaces the older
        // one at the same level.
        if (!innerTraded.ContainsKey(marketDepth.ECN))
        {
            innerTraded.Add(marketDepth.ECN, marketDepth);
        }
        else
        {
            innerTraded[marketDepth.ECN] = marketDepth;
        }
    }

    /// <summary>
    /// Flattens the cache for one security into a single list; an unknown security gives an empty
    /// list.
    /// </summary>
    public List<MarketDepth> GetMarketDepth(Security s)
    {
        var issue = new List<MarketDepth>();

        if (!depthBooks.ContainsKey(s))
        {
            return issue;
        }

        foreach (var md in depthBooks[s].Values)
        {
            issue.AddRange(md.Values);
        }

        return issue;
    }

    #endregion

    private void DispatchMarketDepths(IEnumerable<MarketDepth> depths)
    {
        try
        {
            var marketDepths = depths.CastToArray();
            // Handlers are raised before the disposed check, so they still get depth after
            // disposal.
            marketDepthBatchHandlers?.Invoke(marketDepths);

            if (isDisposed)
            {
                return;
            }

            if (marketDepths.Length == 0)
            {
                return;
            }

            // The whole batch is routed by the first entry's security, so every depth in one batch
            // must share that security.
            var security = marketDepths[0].Security;

            var feeds = GetSubscribersBySecurity().GetOrAdd(security).Cache;

            for (var i = 0; i < marketDepths.Length; i++)
            {
                var marketDepth = marketDepths[i];
                // The cache is updated even when no feed is listening, so a feed that subscribes
                // later can be sent the full book.
                UpdateMarketDepthCache(marketDepth);
            }

            if (feeds.Length == 0)
            {
                lock (subscribedSecurities)
                {
                    // A security seen with no subscribers is marked, so the next batch that does
                    // find feeds sends them a snapshot first.
                    subscribedSecurities.Add(security);
                }
                return;
            }

            List<MarketDepth> depts = null;
            lock (subscribedSecurities)
            {
                // Only the first batch after the mark sends the snapshot: Remove returns true
                // once, and then depts stays null.
                if (subscribedSecurities.Remove(security))
                {
                    depts = GetMarketDepth(security);
                }
            }

            for (var index = 0; index < feeds.Length; index++)
            {
                var feed = feeds[index];

                if (depts != null)
                {
                    // The full cached book goes out before the batch, so a new feed starts from a
                    // complete book and then gets the changes.
                    feed.UpdateDepth(depts);
                }

                feed.UpdateDepth(marketDepths);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so one bad batch does not stop the feed.
            this.LogError("MarketDepths Error", ex, true);
        }
    }

    private void DispatchMarketDepth(MarketDepth data)
    {
        try
        {
            // A single depth update is passed straight to the feeds and is not cached, unlike the
            // batch path.
            bestBidAsk?.Invoke(data);

            if (isDisposed)
            {
                return;
            }

            var feeds = GetSubscribersBySecurity().GetOrAdd(data.Security).Cache;
            for (var i = 0; i < feeds.Length; i++)
            {
                feeds[i].AddMarketDepth(data);
            }
        }
        catch (Exception ex)
        {
            this.LogError("MarketDepth Error", ex, true);
        }
    }

    private void DispatchTrades(IEnumerable<Trade> trades)
    {
        try
        {
            newTrades?.Invoke(trades);

            if (isDisposed)
            {
                return;
            }

            using var tradesArray = trades.GetEnumerator();

            while (tradesArray.MoveNext())
            {
                var trade = tradesArray.Current;
                // Subscribers are looked up for each trade, so one batch can hold trades for
                // several securities.
                var feeds = GetSubscribersBySecurity().GetOrAdd(trade.Security).Cache;
                for (var i = 0; i < feeds.Length; i++)
                {
                    var feed = feeds[i];
                    // Trades older than the feed's last trade are skipped, so history already
                    // loaded is not repeated.
                    if (trade.Time >= feed.GetLastTradeDate())
                    {
                        feed.AddTrade(trade);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this.LogError("Trades Error", ex, true);
        }
    }

    private void RegisterSecurities(IEnumerable<Security> securities, IDataFeedConnector broker)
    {
        try
        {
            lock (this.securities)
            {
                this.securities.AddRange(securities);
            }

            lock (securitiesByConnector)
            {
                // A connector's list is created on first use, and later calls append to it.
                securitiesByConnector.GetOrAdd(broker, s => new List<Security>()).AddRange(securities);
            }

            foreach (var s in securities)
            {
                // TryAdd keeps the first connector recorded for a security; a later connector
                // giving the same security does not replace it.
                connectorsBySecurity.TryAdd(s, broker);
            }

            securitiesHandlers?.Invoke(securities);
        }
        catch (Exception ex)
        {
            // Failures here are only logged at debug level with the message, so registration can
            // stop partway with nothing reported upward.
            this.LogDebug(ex.Message);
        }
    }
}
