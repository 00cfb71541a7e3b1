/*
 * Wraps a data-feed session as a connector. Order, position and margin calls pass straight through
 * to the session, and session events are re-raised as this adapter's own events, so consumers
 * subscribe here rather than to the session. Only full market-depth updates are filtered, using a
 * flag fixed in the constructor and the gate's IsEnabled check made on each update. Connection
 * state is only read from the session. Connecting, disconnecting, market-data subscriptions,
 * security search, routes and order-cost calculations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using OBVENO.Strategies.ATM;
using BRARIVIA.Core.Models;
using Utils.Common.Logging;
using MarketDepth = OBVENO.DataFeedsCore.MarketDepth;
using Trade = OBVENO.DataFeedsCore.Trade;

/// <summary>
/// Connector facade over one IDataFeedSession: state and trading calls are delegated, events are
/// relayed, and unsupported operations throw.
/// </summary>
internal sealed class DataFeedAdapter : BaseLoggerSource,
    IDataFeedConnector,
    ILoggerSource
{
    /// <summary>
    /// Source of every delegated call and every relayed event; fixed for the adapter's lifetime.
    /// </summary>
    private readonly IDataFeedSession _dataFeedsProvider;
    /// <summary>
    /// Consulted on every full depth update; a disabled gate lets depth through whatever
    /// _allowMarketDepth holds.
    /// </summary>
    private readonly MarketDepthGate _settingsProvider;
    /// <summary>
    /// Computed once in the constructor, so later changes to the contract or strategy do not change
    /// which depth updates are relayed.
    /// </summary>
    private readonly bool _allowMarketDepth;
    private readonly bool _supportsMaxOrderCalculations;
    private bool _allowUpdatePositionsPnL;
    private IEntityFactory _factory;
    private string _dataPath;
    private bool _marketDataStreamEnabled;
    private bool _serverMode;
    private bool _reconnectOnFirstConnect;

    public DataFeedAdapter(
        OrderRoutingContext localContext,
        IDataFeedSession dataFeedsProvider,
        MarketDepthGate platformSettingsProvider)
    {
        // All arguments are checked before any handler is attached, so a rejected construction
        // leaves the session's events untouched.
        if (localContext == null)
            throw new ArgumentNullException(nameof(localContext));
        if (dataFeedsProvider == null)
            throw new ArgumentNullException(nameof(dataFeedsProvider));
        if (platformSettingsProvider == null)
            throw new ArgumentNullException(nameof(platformSettingsProvider));
        _dataFeedsProvider = dataFeedsProvider;
        _settingsProvider = platformSettingsProvider;
        // The lambda reads NewPortfolios when the session raises, so handlers added after
        // construction still receive portfolios; with no subscribers the batch is dropped by the
        // null-conditional call.
        _dataFeedsProvider.NewPortfolios += portfolios => NewPortfolios?.Invoke(portfolios);
        _dataFeedsProvider.NewTrades += OnNewTrades;
        _dataFeedsProvider.MarketDepthsUpdate += OnMarketDepthsUpdate;
        _dataFeedsProvider.BestBidAskUpdates += OnBestBidAskUpdates;
        _dataFeedsProvider.NewOrders += orders => NewOrders?.Invoke(orders);
        _dataFeedsProvider.OrderChanged += OnOrderChanged;
        _dataFeedsProvider.OrdersRegisterFailed += OnOrdersRegisterFailed;
        _dataFeedsProvider.OrdersCancelFailed += OnOrdersCancelFailed;
        _dataFeedsProvider.OrderModifyFailed += OnOrderModifyFailed;
        _dataFeedsProvider.NewMyTrades += myTrades => NewMyTrades?.Invoke(myTrades);
        _dataFeedsProvider.NewPositions += OnNewPositions;
        _dataFeedsProvider.PositionsChanged += OnPositionsChanged;
        // The cast to object makes GetType return the strategy's runtime type, whose assembly
        // decides the depth permission below.
        var type = ((object)localContext.GetAtmStrategy()).GetType();
        var contract = localContext.Contract;
        // Example: a CFD contract whose strategy type comes from another assembly gives false; a
        // CFD with a strategy from ATMStrategy's assembly, or any non-CFD contract, gives true.
        _allowMarketDepth = contract.Type != InstrumentTypes.CFD ||
                            type.Assembly == typeof(ATMStrategy).Assembly;
    }

    public bool IsSupportedServerOCO => _dataFeedsProvider.IsSupportedServerOCO;

    public bool IsSupportedStopOrders => _dataFeedsProvider.IsSupportedStopOrders;

    public bool IsSupportedTradingFunctions => _dataFeedsProvider.IsSupportedTradingFunctions;

    public bool IsConnected => _dataFeedsProvider.IsConnected;

    public bool IsConnecting => _dataFeedsProvider.IsConnecting;

    public bool IsDisconnecting => _dataFeedsProvider.IsDisconnecting;

    public bool IsSupportedRussianMarket => _dataFeedsProvider.IsSupportedRussianMarket;

    public bool IsSupportedAmericanFutures => _dataFeedsProvider.IsSupportedAmericanFutures;

    public bool IsSupportedAmericanStocks => _dataFeedsProvider.IsSupportedAmericanStocks;

    public bool IsSupportedCrypto => _dataFeedsProvider.IsSupportedCrypto;

    public bool IsSupportedMaxOrderCalculation => _supportsMaxOrderCalculations;

    public IEnumerable<Security> Securities => _dataFeedsProvider.Securities;

    public IEnumerable<Portfolio> Portfolios => _dataFeedsProvider.Portfolios;

    public IEnumerable<MyTrade> MyTrades => _dataFeedsProvider.MyTrades;

    public IEnumerable<Order> Orders => _dataFeedsProvider.Orders;

    public IEnumerable<Position> Positions => _dataFeedsProvider.Positions;

    /// <summary>
    /// Stored and returned here only; setting it passes nothing to the session.
    /// </summary>
    public bool AllowUpdatePositionsPnL
    {
        get => _allowUpdatePositionsPnL;
        set => _allowUpdatePositionsPnL = value;
    }

    public IEntityFactory Factory
    {
        get => _factory;
        set => _factory = value;
    }

    public string DataPath
    {
        get => _dataPath;
        set => _dataPath = value;
    }

    public bool MarketDataStreamEnabled
    {
        get => _marketDataStreamEnabled;
        set => _marketDataStreamEnabled = value;
    }

    public bool ServerMode
    {
        get => _serverMode;
        set => _serverMode = value;
    }

    public bool ReconnectOnFirstConnect
    {
        get => _reconnectOnFirstConnect;
        set => _reconnectOnFirstConnect = value;
    }

    public event Action Connected;

    public event Action Disconnected;

    public event Action<IEnumerable<MyTrade>> NewMyTrades;

    public event Action<IEnumerable<Order>> NewOrders;

    public event Action<IEnumerable<Position>> NewPositions;

    public event Action<IEnumerable<Portfolio>> NewPortfolios;

    public event Action<IEnumerable<Security>> NewSecurities;

    public event Action<Order> OrderChanged;

    public event Action<string, Order> OrdersRegisterFailed;

    public event Action<string, Order> OrdersCancelFailed;

    public event Action<Order, Order, string> OrderModifyFailed;

    public event Action<IEnumerable<Portfolio>> PortfoliosChanged;

    public event Action<IEnumerable<Position>> PositionsChanged;

    public event Action<MarketDepth> BestBidAskUpdates;

    public event Action<IEnumerable<MarketDepth>> MarketDepthsUpdate;

    public event Action<IEnumerable<Trade>> NewTrades;

    public event Action<Security> SecurityChanged;

    public event Action<Exception> Error;

    public event Action<SecurityFilter, Exception, IEnumerable<Security>> SearchSecuritiesResult;

    public event Action<Security, Exception> RegisterSecurityResult;

    public event Action<News> NewNews;

    /// <summary>
    /// Throws unconditionally; IsConnected, IsConnecting and IsDisconnecting reflect the session's
    /// own state instead.
    /// </summary>
    public void Connect()
    {
        throw new NotSupportedException();
    }

    public void Disconnect()
    {
        throw new NotSupportedException();
    }

    public void CancelOrder(Order order)
    {
        _dataFeedsProvider.CancelOrder(order);
    }

    public void RegisterOrder(Order order)
    {
        _dataFeedsProvider.RegisterOrder(order);
    }

    public void RegisterOrders(IEnumerable<Order> orders)
    {
        _dataFeedsProvider.RegisterOrders(orders);
    }

    public void ModifyOrder(Order order, Order newOrder)
    {
        _dataFeedsProvider.ModifyOrder(order, newOrder);
    }

    /// <summary>
    /// Returns whatever the session finds for the transaction id, with no lookup or caching in this
    /// class.
    /// </summary>
    public Order TryGetOrder(long transactionId)
    {
        return _dataFeedsProvider.TryGetOrder(transactionId);
    }

    public void ClosePosition(Position position)
    {
        _dataFeedsProvider.ClosePosition(position);
    }

    public void ClosePositions(Portfolio portfolio)
    {
        _dataFeedsProvider.ClosePositions(portfolio);
    }

    /// <summary>
    /// The session's task is returned without awaiting, so any failure surfaces to whoever awaits
    /// it, not here.
    /// </summary>
    public Task ChangeMarginParametersAsync(Position position, bool? hedgeMode,
        decimal? leverage)
    {
        return _dataFeedsProvider.ChangeMarginParametersAsync(position, hedgeMode, leverage);
    }

    public Task ChangeIsolatedMarginAsync(Position position, decimal change)
    {
        return _dataFeedsProvider.ChangeIsolatedMarginAsync(position, change);
    }

    /// <summary>
    /// Both liquidation and margin-range results come unchanged from the session, nulls included.
    /// </summary>
    public decimal? CalcLiquidationPrice(Position position, decimal margin)
    {
        return _dataFeedsProvider.CalcLiquidationPrice(position, margin);
    }

    public (decimal?, decimal?) CalcIsolatedMarginChangeRange(Position position)
    {
        return _dataFeedsProvider.CalcIsolatedMarginChangeRange(position);
    }

    /// <summary>
    /// The optional spot value, null by default, is handed to the session as given.
    /// </summary>
    public decimal ConvertCurrency(Security security, string from, string to, decimal value,
        decimal? spot = null)
    {
        return _dataFeedsProvider.ConvertCurrency(security, from, to, value, spot);
    }

    /// <summary>
    /// Throws for every input, independent of the IsSupportedMaxOrderCalculation property.
    /// </summary>
    public decimal? CalcMaxOrderVolume(OrderTypes orderType, Position position,
        OrderDirections direction, decimal? newOrderPrice)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Throwing before any return means the out parameter never needs assigning and callers never
    /// get a cost.
    /// </summary>
    public decimal? CalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction,
        decimal? newOrderPrice, decimal volume, out object stopMessage, bool forSelectedPositionOnly = false)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Always null, so callers must handle a missing options object for every security.
    /// </summary>
    public ISecurityTradingOptions GetSecurityTradingOptions(Security security)
    {
        return null;
    }

    /// <summary>
    /// Every subscribe and unsubscribe overload throws; market data reaches consumers only through
    /// the session events relayed by the constructor's handlers.
    /// </summary>
    public void SubscribeToMarketData(IEnumerable<Security> securities, SubscriptionType subscriptionType)
    {
        throw new NotSupportedException();
    }

    public void SubscribeToMarketData(Security security, SubscriptionType subscriptionType)
    {
        throw new NotSupportedException();
    }

    public void UnsubscribeFromMarketData(IEnumerable<Security> securities, SubscriptionType subscriptionType)
    {
        throw new NotSupportedException();
    }

    public void UnsubscribeFromMarketData(Security security, SubscriptionType subscriptionType)
    {
        throw new NotSupportedException();
    }

    public void SearchSecurities(SecurityFilter filter)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Route and portfolio lookups per security throw rather than returning empty sequences.
    /// </summary>
    public IEnumerable<string> GetRoutes(Security security)
    {
        throw new NotSupportedException();
    }

    public IEnumerable<Portfolio> GetPortfolios(Security security)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Example: with _allowMarketDepth false (CFD, foreign strategy) and IsEnabled() true, the
    /// batch is dropped; if IsEnabled() returns false, the same batch is relayed. IsEnabled() is
    /// evaluated only when _allowMarketDepth is false.
    /// </summary>
    private void OnMarketDepthsUpdate(IEnumerable<MarketDepth> marketDepths)
    {
        if (_allowMarketDepth || !_settingsProvider.IsEnabled())
            MarketDepthsUpdate?.Invoke(marketDepths);
    }

    /// <summary>
    /// Best bid/ask is never gated, so a contract barred from full depth still receives top-of-book
    /// updates.
    /// </summary>
    private void OnBestBidAskUpdates(MarketDepth marketDepth)
    {
        BestBidAskUpdates?.Invoke(marketDepth);
    }

    /// <summary>
    /// Public trades are relayed as the same batch object the session raised.
    /// </summary>
    private void OnNewTrades(IEnumerable<Trade> trades)
    {
        NewTrades?.Invoke(trades);
    }

    private void OnNewPositions(IEnumerable<Position> positions)
    {
        NewPositions?.Invoke(positions);
    }

    /// <summary>
    /// Position changes are relayed unchanged; AllowUpdatePositionsPnL is not consulted here.
    /// </summary>
    private void OnPositionsChanged(IEnumerable<Position> positions)
    {
        PositionsChanged?.Invoke(positions);
    }

    private void OnOrderChanged(Order order)
    {
        OrderChanged?.Invoke(order);
    }

    /// <summary>
    /// Keeps the session's (error, order) argument order, matching OrdersCancelFailed's signature.
    /// </summary>
    private void OnOrdersCancelFailed(string error, Order order)
    {
        OrdersCancelFailed?.Invoke(error, order);
    }

    private void OnOrdersRegisterFailed(string error, Order order)
    {
        OrdersRegisterFailed?.Invoke(error, order);
    }

    /// <summary>
    /// Unlike the register and cancel failures, the error text comes last here, after the original
    /// and replacement orders.
    /// </summary>
    private void OnOrderModifyFailed(Order order, Order newOrder, string error)
    {
        OrderModifyFailed?.Invoke(order, newOrder, error);
    }
}
