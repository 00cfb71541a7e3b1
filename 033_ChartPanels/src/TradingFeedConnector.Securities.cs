/*
 * Puts several data feed connectors behind one session. Portfolios, securities, orders, trades and
 * positions sit in locked collections and are handed out as copies. Requests for a portfolio
 * (routes, T+ limits, settings, margin changes, order cost and volume) go to the connector from
 * GetConnectorForPortfolio, and requests for a security go to GetConnectorBySecurity. Connect2
 * hooks up the registry callbacks, subscribes connectors, loads portfolios and starts tick
 * forwarding before reloading state in the background. GetFeed and FindSecurity map between
 * instruments and securities through each instrument's per-connector security dictionary, and most
 * calls fall back to null, empty, zero or a failed Task when no connector is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core;
using BRARIVIA.Platform.Providers;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

internal sealed partial class TradingFeedConnector : BaseLoggerSource, IDataFeedSession, IDataFeedHost, IDataFeedConnector, IPortfolioSymbols, IFeedResolver, ISecurityResolver, IPortfolioLinker, ITradeHandler, IOrderProcessor, ISupportChangePosition
{
    /// <summary>
    /// Builds the portfolio list for an instrument. Each connected child adds its own portfolios
    /// for the instrument's security. Loaded portfolios that pass HasAccounts are kept as a
    /// fallback only while the primary connector is disconnected. Example: a child holds accounts A
    /// and B and returns only A for the security, so A is added and B is dropped from the fallback
    /// list.
    /// </summary>
    public IEnumerable<Portfolio> GetPortfolios2(InstrumentFeed instrument)
    {
        List<Portfolio> portfolios = new List<Portfolio>();
        // The connectors lock is held for the whole call, and the portfolios lock is taken inside
        // it, so the order is connectors first, then portfolios.
        lock (connectors)
        {
            List<Portfolio> children;
            if (!primaryConnector.IsConnected)
            {
                lock (this.portfolios)
                {
                    children = this.portfolios.Where(DelegateCache.Instance.HasAccounts).ToList();
                }
            }
            else
            {
                children = new List<Portfolio>();
            }

            foreach (IDataFeedConnector child in connectors.Where(x => x.IsConnected))
            {
                // Starts with every account of the child. Ids returned for this security are
                // removed below, so what is left are accounts the child holds but that did not
                // come back for this security.
                List<string> allIds = child.Portfolios.Select(x => x.AccountID).ToList();
                if (instrument.GetSecurityDictionary().TryGetValue(child, out Security security) && security != null)
                {
                    foreach (Portfolio p in child.GetPortfolios(security))
                    {
                        portfolios.Add(p);
                        allIds.Remove(p.AccountID);
                    }
                }

                // Drops fallback portfolios belonging to those leftover accounts, so they appear
                // neither from the child nor from the fallback.
                children.RemoveAll(d => allIds.Contains(d.AccountID));
            }

            portfolios.AddRange(children);
            return portfolios;
        }
    }

    /// <summary>
    /// Each of these collection properties copies its list under that list's own lock. Callers get
    /// a snapshot they can enumerate while updates go on, and later changes do not show in it.
    /// </summary>
    public IEnumerable<Security> Securities
    {
        get
        {
            lock (securities)
            {
                return securities.ToList();
            }
        }
    }

    public IEnumerable<Portfolio> Portfolios
    {
        get
        {
            lock (portfolios)
            {
                return portfolios.ToList();
            }
        }
    }

    public IEnumerable<MyTrade> MyTrades
    {
        get
        {
            lock (myTrades)
            {
                return myTrades.ToList();
            }
        }
    }

    public IEnumerable<Order> Orders
    {
        get
        {
            lock (orderBook)
            {
                return orderBook.ToList();
            }
        }
    }

    public IEnumerable<Position> Positions
    {
        get
        {
            lock (positions)
            {
                return positions.ToList();
            }
        }
    }

    public bool AllowUpdatePositionsPnL
    {
        get => this.isConnecting;
        set => this.isConnecting = value;
    }

    public IEntityFactory Factory
    {
        get => this.entityFactory;
        set => this.entityFactory = value;
    }

    /// <summary>
    /// Gives an empty array rather than null when no connector owns the portfolio.
    /// </summary>
    public IEnumerable<string> GetSymbolsFor(Security security, Portfolio portfolio)
    {
        IDataFeedConnector connector = GetConnectorForPortfolio(portfolio);
        return connector != null ? connector.GetRoutes(security) : Array.Empty<string>();
    }

    public IEnumerable<TPlusLimits> GetTPlusLimits(Security security, Portfolio portfolio)
    {
        IDataFeedConnector connector = GetConnectorForPortfolio(portfolio);
        return connector is ISupportTPlusLimits s
            ? s.GetTPlusLimits(security)
            : Enumerable.Empty<TPlusLimits>();
    }

    /// <summary>
    /// Returns the connector's TPlusLimit property as it is, not a value looked up for the
    /// security. It is null when there is no connector or the connector lacks ISupportTPlusLimits.
    /// </summary>
    public TPlusLimits? GetTPlusLimit(Security security, Portfolio portfolio)
    {
        IDataFeedConnector connector = GetConnectorForPortfolio(portfolio);
        return connector is ISupportTPlusLimits s ? s.TPlusLimit : null;
    }

    /// <summary>
    /// A trade counts as handled here only when its order is in activeOrders2, which is checked
    /// under that list's lock.
    /// </summary>
    public bool CanHandleTrade(MyTrade trade)
    {
        lock (activeOrders2)
        {
            return activeOrders2.Contains(trade.Order);
        }
    }

    /// <summary>
    /// Null both when the portfolio has no connector and when the registry holds no settings for
    /// it.
    /// </summary>
    public IConnectorSettings GetSettings(Portfolio portfolio)
    {
        IDataFeedConnector connector = GetConnectorForPortfolio(portfolio);
        if (connector == null)
        {
            return null;
        }

        var settings = connectorRegistry.GetConnectorSettings(connector);
        return settings != null
                   ? settings
                   : null;
    }

    public IConnectorSettings GetSettings(IDataFeedConnector connector)
    {
        return connectorRegistry.GetConnectorSettings(connector);
    }

    /// <summary>
    /// Results are never returned; they are reported through searchSecuritiesResult. With no
    /// connector, the handler gets an error and an empty list. A security already known to the feed
    /// that equals the filter is reported at once. Otherwise the feed is asked to search. Any
    /// exception is reported with an empty list.
    /// </summary>
    public void ApplyFilter(SecurityFilter filter, Portfolio portfolio)
    {
        try
        {
            IDataFeedConnector feed = GetConnectorForPortfolio(portfolio);
            if (feed == null)
            {
                searchSecuritiesResult?.Invoke(filter, new Exception("GatewayServerNotFoundError"),
                    new List<Security>());
                return;
            }

            Security inFeed = feed.Securities.FirstOrDefault(d => d.Equals(filter));
            if (inFeed != null)
            {
                searchSecuritiesResult?.Invoke(filter, null, new List<Security>() { inFeed });
                // After reporting, the found security is subscribed to all market data types on
                // its feed.
                feed.SubscribeToMarketData(inFeed, SubscriptionType.All);
                return;
            }

            // The wrapper reports against the caller's filter rather than the one passed back by
            // the feed. It removes itself on the feed's first answer, so repeated searches on one
            // feed do not pile up handlers.
            Action<SecurityFilter, Exception, IEnumerable<Security>> actionSecurity = null;
            actionSecurity = (sec, exception, securities) =>
            {
                feed.SearchSecuritiesResult -= actionSecurity;
                searchSecuritiesResult?.Invoke(filter, exception, securities);
            };
            feed.SearchSecuritiesResult += actionSecurity;
            // The handler is attached before the search starts, so an answer raised during
            // SearchSecurities is still caught.
            feed.SearchSecurities(filter);
        }
        catch (Exception exception)
        {
            searchSecuritiesResult?.Invoke(filter, exception, new List<Security>());
        }
    }

    public Security FindSecurityBySymbol(Portfolio portfolio, string code)
    {
        return null;
    }

    /// <summary>
    /// With an empty registry, allDisconnected becomes true and auto reconnect is switched off,
    /// because Any is false for both checks.
    /// </summary>
    public void RestartService()
    {
        IDataFeedConnector[] feeds = connectorRegistry.GetConnectors().CastToArray();
        allDisconnected = !feeds.Any(DelegateCache.Instance.IsRussianMarketReady);
        SetAutoReconnect(feeds.Any(DelegateCache.Instance.IsAmericanFuturesReady));
    }

    /// <summary>
    /// Refreshes the flags first, then raises connectionStateChanged with Connected if any
    /// registered connector is connected, otherwise Disconnected. The active connector name is
    /// passed as the message.
    /// </summary>
    public void Disconnect3()
    {
        RestartService();
        string advanceMessage = connectorRegistry.GetActiveConnectorName();

        TradingCoreConnectionState state = (connectorRegistry.GetConnectors().Any(d => d.IsConnected))
                                               ? TradingCoreConnectionState.Connected
                                               : TradingCoreConnectionState.Disconnected;

        connectionStateChanged?.Invoke(state, advanceMessage);
    }

    /// <summary>
    /// Returns the shared live dictionary, not a copy, and GetFeed adds entries to it.
    /// </summary>
    public SyncDictionary<Security, SyncList<InstrumentFeed>> GetSubscribersBySecurity()
    {
        return depthListeners;
    }

    /// <summary>
    /// Registers the connect and disconnect callbacks before subscribing the connectors already
    /// present, so connectors that connect later are also subscribed. The primary connector is
    /// subscribed separately after the registry ones. Order pending is set before portfolios are
    /// loaded.
    /// </summary>
    public void Connect2()
    {
        connectorRegistry.AddConnectorConnected(SubscribeConnector);
        connectorRegistry.AddConnectorDisconnected(ReleaseConnector);
        foreach (IDataFeedConnector connector in connectorRegistry.GetConnectors())
        {
            SubscribeConnector(connector);
        }

        SubscribeConnector(primaryConnector);
        SetOrderPending(true);
        LoadPortfolios();

        foreach (InstrumentFeed instrument in instrumentProvider.Instruments)
        {
            // Each instrument gets its own TickHandler, which forwards that instrument's ticks to
            // this connector.
            TickHandler handler = new TickHandler { Connector = this, Instrument = instrument };
            instrument.OnNewTick += handler.ForwardTicks;
        }

        // While headless mode is reconnecting, ReloadState is skipped. Otherwise it runs on the
        // thread pool and Connect2 returns without waiting for it.
        if (headlessMode.IsReconnecting())
        {
            return;
        }

        Task.Run(ReloadState);
    }

    public InstrumentFeed GetFeed(Security security)
    {
        if (security == null)
        {
            throw new ArgumentNullException(nameof(security));
        }

        if (security.Code == null)
        {
            throw new Exception("Code is null");
        }

        // GetOrAdd leaves an empty list in the dictionary even when no instrument is found below.
        // A cached subscriber is returned before any scan.
        SyncList<InstrumentFeed> subscribers = GetSubscribersBySecurity().GetOrAdd(security);
        if (subscribers.Count > 0)
            return subscribers.Cache.First();

        foreach (InstrumentFeed instrument in instrumentProvider.Instruments)
        {
            // Skips the instrument when every entry maps to another security or sits under a
            // connector of the same type as GetConnectorBySecurity's. If that lookup gives null,
            // any instrument holding the security matches. The match is cached for later calls.
            if (instrument.GetSecurityDictionary().All(s =>
                    !s.Value.Equals(security) || s.Key.GetType() == GetConnectorBySecurity(security)?.GetType()) )
                continue;

            subscribers.Add(instrument);
            return instrument;
        }

        return null;
    }

    /// <summary>
    /// First tries the security that the instrument keeps under the portfolio's own connector, then
    /// falls back to the portfolio's accounts.
    /// </summary>
    public Security FindSecurity(InstrumentFeed instrument, Portfolio portfolio)
    {
        IDataFeedConnector connector = GetConnectorForPortfolio(portfolio);
        if (connector != null)
        {
            Security security = instrument.GetSecurityDictionary().TryGetValue(connector);
            if (security != null)
            {
                return security;
            }
        }

        return FindSecurityFromAccounts(portfolio, instrument);
    }

    /// <summary>
    /// No call is made when neither value is given, or when both already equal the position's risk
    /// settings. Example: isolated true and leverage 5 on a position that is already isolated with
    /// leverage 5 gives a completed Task.
    /// </summary>
    public Task ChangeMarginParametersAsync(
        Position position, bool? isolated, decimal? leverage)
    {
        if (position == null)
            throw new ArgumentNullException(nameof(position));
        if (!isolated.HasValue && !leverage.HasValue)
            return Task.CompletedTask;

        if (position.Risk?.IsIsolated == isolated &&
            position.Risk?.Leverage == leverage)
            return Task.CompletedTask;

        // When no connector owns the portfolio the returned Task fails, so an awaiting caller
        // reports the change as failed.
        return GetConnectorForPortfolio(position.Portfolio)?.ChangeMarginParametersAsync(position, isolated, leverage)
               ?? Task.FromException(new Exception("GatewayServerNotFoundError"));
    }

    public Task ChangeIsolatedMarginAsync(Position position, decimal amount)
    {
        if (position == null)
        {
            throw new ArgumentNullException(nameof(position));
        }

        // A zero amount is a no-op. Any other amount, of either sign, is passed to the connector
        // unchanged.
        if (amount == decimal.Zero)
        {
            return Task.CompletedTask;
        }

        // Gives a failed Task when the portfolio has no connector.
        if (GetConnectorForPortfolio(position.Portfolio) is not IDataFeedConnector connector)
        {
            return Task.FromException(new Exception("GatewayServerNotFoundError"));
        }

        return connector.ChangeIsolatedMarginAsync(position, amount);
    }

    /// <summary>
    /// Null when no connector owns the position's portfolio; otherwise it is the connector's own
    /// calculation.
    /// </summary>
    public decimal? CalcLiquidationPrice(Position position, decimal security)
    {
        if (!(GetConnectorForPortfolio(position.Portfolio) is IDataFeedConnector connector))
        {
            return null;
        }

        return connector.CalcLiquidationPrice(position, security);
    }

    /// <summary>
    /// Both bounds are null when the portfolio has no connector.
    /// </summary>
    public (decimal?, decimal?) CalcIsolatedMarginChangeRange(Position position)
    {
        IDataFeedConnector connection = GetConnectorForPortfolio(position.Portfolio);

        if (!(connection is { }))
        {
            return (null, null);
        }

        return connection.CalcIsolatedMarginChangeRange(position);
    }

    public decimal ConvertCurrency(
        Security security, string fromCurrency, string toCurrency, decimal amount, decimal? price = null)
    {
        IDataFeedConnector connector = GetConnectorBySecurity(security);
        // Gives 0 when the security has no connector.
        return connector?.ConvertCurrency(security, fromCurrency, toCurrency, amount, price) ?? default;
    }

    public decimal? CalcMaxOrderVolume(
        OrderTypes type, Position position, OrderDirections side, decimal? price)
    {
        IDataFeedConnector connector = GetConnectorForPortfolio(position.Portfolio);

        if (connector == null)
        {
            // Returns 0, not null, when no connector is found, so callers see no volume allowed.
            // The connector itself may still return null.
            return 0;
        }

        return connector.CalcMaxOrderVolume(type, position, side, price);
    }

    public decimal? CalcOrderCost(
        OrderTypes type, Position position, OrderDirections side, decimal? price, decimal volume,
        out object extraData, bool fromOrderInfo = false)
    {
        IDataFeedConnector connector = GetConnectorForPortfolio(position.Portfolio);
        if (connector == null)
        {
            // The out value must be assigned on every path, so it is set to null along with a null
            // cost.
            extraData = null;
            return default;
        }

        return connector.CalcOrderCost(type, position, side, price, volume, out extraData, fromOrderInfo);
    }

    public ISecurityTradingOptions GetSecurityTradingOptions(Security security)
    {
        IDataFeedConnector connector = GetConnectorBySecurity(security);
        if (connector == null)
        {
            return null;
        }

        return connector.GetSecurityTradingOptions(security);
    }

    /// <summary>
    /// Returns null when the portfolio is null or none of its accounts leads to a connector with a
    /// security for the instrument.
    /// </summary>
    private Security FindSecurityFromAccounts(Portfolio portfolio, InstrumentFeed instrument)
    {
        if (portfolio is not null)
        {
            foreach (var group in portfolio.Accounts)
            {
                // Searches the loaded portfolios for the one whose account is each
                // of the given portfolio's accounts, and returns the instrument's security from
                // the first group whose connector has one.
                var ports = portfolios.FirstOrDefault(d => d.AccountID == group.AccountId);
                if (ports is null)
                {
                    continue;
                }

                IDataFeedConnector feed = GetConnectorForPortfolio(ports);
                if (feed is null)
                {
                    continue;
                }

                Security security = instrument.GetSecurityDictionary().TryGetValue(feed);
                if (security is null)
                {
                    continue;
                }

                return security;
            }
        }

        return null;
    }

    /// <summary>
    /// Wraps the spread in a name filter and returns the first instrument record it matches, or
    /// null.
    /// </summary>
    public Security FindSecurityByRequest(SpreadSeries spread)
    {
        InstrumentNameFilter filter = new InstrumentNameFilter { instrument = spread };
        return instrumentRecords.FirstOrDefault(filter.MatchesInstrument);
    }
}
