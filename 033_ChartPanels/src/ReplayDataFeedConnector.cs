/*
 * Plays back recorded market data as if it were a live connection, turning each queued entity into
 * ticks, best bid and ask, market depth, security, portfolio or replay-state updates for the base
 * connector. All work runs through one dispatcher queue, and OnProcess handles the queue. Order
 * requests and market data share that queue, so the order simulator sees them in a single
 * sequence. State changes only when a ReplayStateMessage is handled, and the public start, pause,
 * resume and history calls check State before acting. While replay is initializing, trades are
 * buffered in a blocking collection that GetTrades drains.
 */
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.DataFeedManager.Replay;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using MarketDepth = BRARIVIA.Core.Models.MarketDepth;
using Trade = BRARIVIA.Core.Models.Trade;

internal sealed class ReplayDataFeedConnector
    : BaseConnector<IEntity, string, long>,
    IReplayDataConnector,
    ISupportResetPortfolio
{
    /// <summary>
    /// One order book per contract, created when its first depth snapshot arrives and cleared when
    /// a portfolio message sets the cancel-orders flag; it is read and written only from OnProcess.
    /// </summary>
    private readonly Dictionary<Contract, DomManager<MarketDepth>> _doms = new();
    /// <summary>
    /// The dispatcher fills this with trades, depths and snapshots while State is Initializing, and
    /// GetTrades drains it; only trades are yielded from it.
    /// </summary>
    private readonly BlockingCollection<IEntity> _entities = new();
    private readonly ISecurityProvider _contractService;
    private readonly IHistoryMarketDataProvider _historyMarketDataProvider;
    private readonly ReplayDataFeed _replayDataFeed;
    private readonly MarketDepthGenerator _depthGenerator;
    private readonly ContractThrottle _contractThrottle;
    private readonly OrderSimulator _orderSimulator;
    private readonly EntityDispatcher _entityDispatcher;
    /// <summary>
    /// GetTrades sets this when enumeration begins. The dispatcher clears it on Initialized, or on
    /// Stopped when the previous state was Initializing. It keeps the GetTrades loop alive.
    /// </summary>
    private bool _isInitializing;
    private ReplayStates _state;
    private bool _isActive;

    /// <summary>
    /// Recorded data flows from the replay feed through the depth generator (best prices made up
    /// from trades until real depth arrives) and the per-contract throttle onto the dispatcher
    /// queue, where OnProcess handles it; the order simulator reports back through
    /// ProcessTradingEntity.
    /// </summary>
    public ReplayDataFeedConnector(ISecurityProvider securityProvider, IHistoryMarketDataProvider historyMarketDataProvider)
    {
        _contractService = securityProvider ?? throw new ArgumentNullException(nameof(securityProvider));
        _historyMarketDataProvider = historyMarketDataProvider ?? throw new ArgumentNullException(nameof(historyMarketDataProvider));
        // Each stage is built from the dispatcher backwards because its constructor takes a
        // delegate bound to the next stage, and binding a method of a field that is still null
        // would fail. The dispatcher is started only after every stage exists.
        _entityDispatcher = new EntityDispatcher();
        _orderSimulator = new OrderSimulator(ProcessTradingEntity);
        _contractThrottle = new ContractThrottle(ProcessMessage, TimeSpan.FromSeconds(1));
        _depthGenerator = new MarketDepthGenerator(_contractThrottle.Process);
        _replayDataFeed = new ReplayDataFeed(historyMarketDataProvider, _orderSimulator.GetIdGenerator(), _depthGenerator.ProcessEntity);
        _entityDispatcher.Start(this, OnProcess);
    }

    public override bool IsSupportedServerOCO => false;

    public override bool IsSupportedStopOrders => false;

    public override bool IsSupportedTradingFunctions => false;

    public override bool IsSupportedRussianMarket => true;

    public override bool IsSupportedAmericanFutures => true;

    public override bool IsSupportedAmericanStocks => true;

    public override bool IsSupportedCrypto => true;

    /// <summary>
    /// The setter is private and used only when a ReplayStateMessage is handled. The guards below
    /// therefore see the last state the dispatcher applied, not the state the caller is asking for.
    /// </summary>
    public ReplayStates State
    {
        get => _state;
        private set => _state = value;
    }

    public bool GetActive() => _isActive;

    public ReplayMarketDataTypes MarketDataType
    {
        get => _replayDataFeed.MarketDataType;
        set => _replayDataFeed.MarketDataType = value;
    }

    public double Speed
    {
        get => _replayDataFeed.Speed;
        set => _replayDataFeed.Speed = value;
    }

    public DateTime From
    {
        get => _replayDataFeed.From;
        set => _replayDataFeed.From = value;
    }

    public DateTime To
    {
        get => _replayDataFeed.To;
        set => _replayDataFeed.To = value;
    }

    public event Action<ReplayStates>? StateChanged;

    public event Action<ReplaySteps, int>? StepChanged;

    public void AddStateChangedHandler(Action<ReplayStates> handler) => StateChanged += handler;

    public void RemoveStateChangedHandler(Action<ReplayStates> handler) => StateChanged -= handler;

    public void AddStepHandler(Action<ReplaySteps, int> handler) => StepChanged += handler;

    public void RemoveStepHandler(Action<ReplaySteps, int> handler) => StepChanged -= handler;

    /// <summary>
    /// Requires Initialized and forwards to the feed's StepAsync; State moves on only when the
    /// feed's new state comes back through the dispatcher.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        if (State != ReplayStates.Initialized)
            throw new InvalidOperationException($"Invalid state '{State}' for initialization");

        return _replayDataFeed.StepAsync(cancellationToken);
    }

    public Task PauseAsync()
    {
        if (State != ReplayStates.Started)
            throw new InvalidOperationException($"Invalid state '{State}' for pausing");

        return _replayDataFeed.PauseAsync();
    }

    public Task ContinueAsync()
    {
        if (State != ReplayStates.Paused)
            throw new InvalidOperationException($"Invalid state '{State}' for resuming");

        return _replayDataFeed.ResumeAsync();
    }

    public Task<ItemSet> LoadHistoryAsync(
        ItemSequence request,
        CancellationToken cancellationToken)
    {
        // Before any state message arrives, State still holds the enum default. History can
        // therefore be loaded before GetTrades starts replay as well as after initialization.
        if (State != default && State != ReplayStates.Initialized)
            throw new InvalidOperationException($"Invalid state '{State}' for requesting candles");

        return _replayDataFeed.LoadAsync(request, cancellationToken);
    }

    /// <summary>
    /// This is an iterator, so the state check, the flag, the security fill and the feed start all
    /// run when enumeration begins, not when the method is called. Each pass drains _entities until
    /// 100 ms go by without an item, then checks the token and the flag.
    /// </summary>
    public IEnumerable<Trade> GetTrades(CancellationToken cancellationToken)
    {
        if (State != default && State != ReplayStates.Initialized)
            throw new InvalidOperationException($"Invalid state '{State}' for initialization");

        _isInitializing = true;
        FillSecurities();
        // The feed start is not awaited. Its output arrives as entities on the dispatcher, which
        // buffers trades in _entities while State is Initializing.
        _ = _replayDataFeed.StartAsync(cancellationToken);

        // _isInitializing is cleared only when a ReplayStateMessage moves the state to
        // Initialized, or from Initializing to Stopped, so this iterator keeps yielding until
        // replay reports that initialization finished or stopped, or the token is cancelled.
        while (_isInitializing)
        {
            while (_entities.TryTake(out var entity, TimeSpan.FromMilliseconds(100)))
            {
                // Depth and snapshot entries buffered during initialization are taken out here and
                // dropped.
                if (entity is Trade trade)
                    yield return trade;
            }

            if (cancellationToken.IsCancellationRequested)
                yield break;
        }
    }

    protected override void OnConnect()
    {
        base.OnConnect();
        // Connecting is finished on the dispatcher, so OnConnected and the security fill happen in
        // order with the other queued entities.
        ProcessMessage(new UnknownEntity2());
    }

    protected override void OnDisconnect()
    {
        // Disconnecting also goes through the queue, so entities queued earlier are handled before
        // OnDisconnected runs.
        ProcessMessage(new UnknownEntity());
    }

    /// <summary>
    /// Each position gets a manager that computes its own average price, volume, and opened and
    /// closed PnL.
    /// </summary>
    protected override ISecurityPositionManager CreatePositionManager(Position position) =>
        new SecurityPositionManager(this, position)
        {
            CalculateAveragePrice = true,
            CalculateVolume = true,
            CalculateOpenedPnL = true,
            CalculateClosedPnL = true
        };

    protected override void OnSearchSecurities(SecurityFilter filter) =>
        ProcessMessage(new SecurityFilterEntity(filter));

    /// <summary>
    /// This overload carries no filter, so the lookup goes by SecurityId and no search result is
    /// raised.
    /// </summary>
    protected override void OnSearchSecurities(long securityId) =>
        ProcessMessage(new SecurityFilterEntity(securityId));

    protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionType) =>
        SubscribeMarketData(security, subscriptionType, true);

    protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionType) =>
        SubscribeMarketData(security, subscriptionType, false);

    /// <summary>
    /// Each flag is queued as its own SubscriptionEntity; for example, Ticks|DepthOfMarket produces
    /// two entities. Candles are accepted and ignored. Intrabar or any other flag throws on the
    /// calling thread, after any flags met earlier in the loop have already been queued.
    /// </summary>
    private void SubscribeMarketData(Security security, SubscriptionType subscriptionType, bool value)
    {
        foreach (var flag in subscriptionType.GetFlags())
        {
            switch (flag)
            {
                case SubscriptionType.Ticks:
                case SubscriptionType.DepthOfMarket:
                    // security.Parent must be the Contract that ProcessContract stores there, or
                    // this cast throws.
                    ProcessMessage(
                        new SubscriptionEntity((Contract)security.Parent, flag, value));
                    break;
                case SubscriptionType.Candles:
                    break;
                case SubscriptionType.Intrabar:
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(flag),
                        flag,
                        null);
            }
        }
    }

    /// <summary>
    /// Runs on the dispatcher for every queued entity. Each cast relies on the entity type matching
    /// the class that queued it. Any exception, including a failed cast, is logged here and does
    /// not leave this method. Entity types not listed are ignored.
    /// </summary>
    protected override void OnProcess(IEntity entity)
    {
        try
        {
            switch (entity.EntityType)
            {
                case EntityTypes.ConnectMessage:
                    OnConnectMessageProcessed((UnknownEntity2)entity);
                    break;
                case EntityTypes.DisconnectMessage:
                    OnDisconnectMessageProcessed((UnknownEntity)entity);
                    break;
                case EntityTypes.FillContractsMessage:
                    OnFillContractsMessageProcessed((SecurityFilterEntity)entity);
                    break;
                case EntityTypes.SubscribeMarketDataMessage:
                    OnSubscribeMarketDataMessageProcessed((SubscriptionEntity)entity);
                    break;
                case EntityTypes.Trade:
                    OnTradeProcessed((Trade)entity);
                    break;
                case EntityTypes.MarketDepth:
                    OnMarketDepthProcessed((MarketDepth)entity);
                    break;
                case EntityTypes.FillHistoryMessage:
                    OnFillHistoryMessageProcessed((MarketDepthSnapshot)entity);
                    break;
                case EntityTypes.RegisterOrderMessage:
                    _orderSimulator.Process(
                        (OrderEntity)entity);
                    break;
                case EntityTypes.ModifyOrderMessage:
                    _orderSimulator.Process(
                        (OrderPairEntity)entity);
                    break;
                case EntityTypes.CancelOrderMessage:
                    _orderSimulator.Process(
                        (OrderEntity2)entity);
                    break;
                case EntityTypes.PortfolioMessage:
                    OnPortfolioMessageProcessed((ResetEntity)entity);
                    break;
                case EntityTypes.SimulatorProgressMessage:
                    OnSimulatorProgressMessageProcessed((ReplayStepEntity)entity);
                    break;
                case EntityTypes.ReplayStateMessage:
                    OnReplayStateMessageProcessed((ReplayStateEntity)entity);
                    break;
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, "Error processing entity", e, true);
        }
    }

    private void OnConnectMessageProcessed(UnknownEntity2 message)
    {
        OnConnected();
        FillSecurities();
    }

    private void OnDisconnectMessageProcessed(UnknownEntity message)
    {
        OnDisconnected(false);
    }

    /// <summary>
    /// With a filter, a non-zero ContractId takes precedence. For example, ContractId 0 with a code
    /// and exchange set falls through to the code lookup. Without a filter, the message's
    /// SecurityId is used.
    /// </summary>
    private void OnFillContractsMessageProcessed(SecurityFilterEntity message)
    {
        var filter = message.GetFilter();

        var contract = filter is not null
            ? filter.ContractId != 0
                ? _contractService.TryGetContractById(filter.ContractId)
                : _contractService.TryGetContractByCode(
                    filter.ContractCode,
                    filter.ContractExchange)
            : _contractService.TryGetContractById(
                message.SecurityId);

        ProcessContract(filter, contract);
    }

    private void OnSubscribeMarketDataMessageProcessed(SubscriptionEntity message)
    {
        var subscribeMarketDataMessage = message;

        if (subscribeMarketDataMessage.IsActive())
            _replayDataFeed.AddSubscription(
                subscribeMarketDataMessage.Contract,
                subscribeMarketDataMessage.GetSubscriptionType());
        else
            _replayDataFeed.RemoveSubscription(
                subscribeMarketDataMessage.Contract,
                subscribeMarketDataMessage.GetSubscriptionType());
    }

    /// <summary>
    /// securities stays empty unless the update callback runs, so a missing contract reports an
    /// error with no securities. A security seen for the first time is also registered with the
    /// order simulator. A result is raised only for filter-based searches.
    /// </summary>
    private void ProcessContract(SecurityFilter? filter, Contract? contract)
    {
        var securities = Array.Empty<Security>();
        Exception? error = null;

        if (contract is not null)
            ProcessSecurity<IEntity>(
                contract.Id,
                contract.SecurityId,
                null,
                (_, isNew, security) =>
                {
                    security.Id = contract.Id;
                    security.Code = contract.Code;
                    security.Exchange = contract.Instrument.Exchange.Code;
                    security.Instrument = contract.Instrument.Name;
                    security.Type = BRARIVIA.Core.ConvertExtensions.ToSecType(contract.Type);
                    security.TickSize = contract.TickSize;
                    security.TickCost = contract.TickCost;
                    security.LotSize = contract.LotSize;
                    security.Parent = contract;

                    securities = new[] { security };

                    if (isNew)
                        _orderSimulator.AddContract(contract, security);
                });
        else
            error = new Exception("Contract not found");

        if (filter is not null)
            RaiseSearchSecuritiesResult(filter, error, securities);
    }

    /// <summary>
    /// While initializing, trades go to the GetTrades buffer and are not published. After that,
    /// each trade becomes a tick and is then passed to the order simulator.
    /// </summary>
    private void OnTradeProcessed(Trade trade)
    {
        if (State == ReplayStates.Initializing)
        {
            _entities.Add(trade);
            return;
        }

        ProcessTick(
            trade.Contract.Id,
            trade.Id,
            trade.Time,
            (TradeDirection)trade.Direction,
            trade.Price,
            trade.Volume,
            string.Empty,
            trade.OpenInterest);
        _orderSimulator.Process(trade);
    }

    private void OnMarketDepthProcessed(MarketDepth depth)
    {
        // Depth follows the same split as trades: it is buffered while initializing, and otherwise
        // published as best bid or ask and then passed to the simulator.
        if (State == ReplayStates.Initializing)
        {
            _entities.Add(depth);
            return;
        }

        ProcessBestBidAsk(
            depth.Contract.Id,
            depth.Time,
            (OBVENO.DataFeedsCore.MarketDataType)depth.Type,
            depth.Price,
            depth.Volume,
            string.Empty);

        _orderSimulator.Process(depth);
    }

    private void OnFillHistoryMessageProcessed(MarketDepthSnapshot message)
    {
        // The book is updated before the state check so it stays current through initialization,
        // but levels changed during that time are not published.
        var dom = _doms.GetOrAdd(message.Contract);
        var updatedLevels = dom.Update(message.GetDepths());

        if (State == ReplayStates.Initializing)
        {
            _entities.Add(message);
            return;
        }

        // When no level changed there is nothing to publish, and the simulator is not called
        // either.
        if (updatedLevels.Count == 0)
            return;

        ProcessMarketDepths(
            message.Contract.Id,
            security => updatedLevels
                .Select(depth => new OBVENO.DataFeedsCore.MarketDepth
                {
                    Security = security,
                    Type = (OBVENO.DataFeedsCore.MarketDataType)depth.Type,
                    Time = depth.Time,
                    Price = depth.Price,
                    Volume = depth.Volume
                })
                .ToArray());

        // After the depth update, best bid and ask are read from the book; ProcessBestLevel skips
        // a side that has no level.
        ProcessBestLevel(message.Contract, OBVENO.DataFeedsCore.MarketDataType.Bid, dom.BestBid);
        ProcessBestLevel(message.Contract, OBVENO.DataFeedsCore.MarketDataType.Ask, dom.BestAsk);
        _orderSimulator.Process(message);
    }

    private void ProcessBestLevel(
        Contract contract,
        OBVENO.DataFeedsCore.MarketDataType type,
        MarketDepth? depth)
    {
        if (depth is not null)
            ProcessBestBidAsk(
                contract.Id,
                depth.Time,
                type,
                depth.Price,
                depth.Volume,
                string.Empty);
    }

    /// <summary>
    /// The Demo portfolio is always created or fetched first. A reset passes it to the simulator,
    /// clears its data and every position manager, then raises PortfolioReseted. The cancel-orders
    /// flag resets the simulator, throttle, depth generator and order books.
    /// </summary>
    private void OnPortfolioMessageProcessed(ResetEntity message)
    {
        var portfolio = ProcessPortfolio<IEntity>(
            "Demo",
            "Demo",
            null,
            (_, _) => { });

        if (message.ResetPortfolio)
        {
            _orderSimulator.Process(portfolio);
            ClearDataForPortfolio(portfolio);

            foreach (var position in Positions)
                ProcessPosition<IEntity>(position.AccountID, position.Security.Id, null, (_, _, manager) =>
                {
                    manager.Clear();
                    return true;
                });

            PortfolioReseted?.Invoke(portfolio);
        }

        if (message.GetCancelOrders())
        {
            _orderSimulator.Reset();
            _contractThrottle.Reset();
            _depthGenerator.Clear();
            _doms.Clear();
        }

        // Completing here means the task from ResetPortfolio finishes only after the dispatcher
        // has applied the reset.
        message.GetCompletionSource()?.SetResult(null);
    }

    private void OnSimulatorProgressMessageProcessed(ReplayStepEntity message)
    {
        LoggerHelper.LogDebug(this, "SimulatorProgress :: {0} - {1}", message.Step, message.Progress);
        StepChanged?.Invoke(message.Step, message.Progress);
    }

    private void OnReplayStateMessageProcessed(ReplayStateEntity message)
    {
        // A message that repeats the current state returns early; it raises no StateChanged and
        // leaves its completion source unset.
        var state = State;
        var newState = message.State;

        if (state == newState)
            return;

        // State is assigned before the switch, so it already holds the new value by the time
        // GetTrades sees the flag cleared, and later trades are then published instead of
        // buffered.
        State = newState;
        LoggerHelper.LogInfo(this, "State '{0}' --> '{1}'", state, newState);

        switch (newState)
        {
            case ReplayStates.Stopped:
                LoggerHelper.LogInfo(this, "Importing simulator data not found ... Deactivated");
                // A run stopped during initialization ends the GetTrades loop; the stop of a run
                // that a new GetTrades replaces does not.
                if (state == ReplayStates.Initializing)
                    _isInitializing = false;
                break;
            case ReplayStates.Initialized:
                // Clearing the flag ends the GetTrades loop after its current drain pass.
                _isInitializing = false;
                break;
            case ReplayStates.Started:
                LoggerHelper.LogInfo(this, "Simulator started");
                break;
            case ReplayStates.Paused:
                LoggerHelper.LogInfo(this, "Simulator paused");
                break;
            case ReplayStates.Initializing:
                break;
            default:
                throw new ArgumentOutOfRangeException(
                    nameof(newState),
                    newState,
                    null);
        }

        StateChanged?.Invoke(State);
        message.GetCompletionSource()?.SetResult(null);
    }

    /// <summary>
    /// This is the callback given to the order simulator. Simulated fills and order errors are
    /// applied to the base connector, other entity types are ignored, and exceptions are logged.
    /// </summary>
    private void ProcessTradingEntity(IEntity message)
    {
        try
        {
            switch (message.EntityType)
            {
                case EntityTypes.SimulatorInitialTradeMessage:
                    OnMyTradeProcessed((TradeEntity)message);
                    break;
                case EntityTypes.OrderErrorMessage:
                    OnOrderErrorProcessed((OrderError)message);
                    break;
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, "Error processing message", e, true);
        }
    }

    private void OnOrderErrorProcessed(OrderError orderError)
    {
        // An OrderError with no error is treated as a plain order update and applied with an empty
        // callback.
        if (orderError.Error is null)
        {
            ProcessOrder<OrderError>(
                orderError.Order.ExtId,
                orderError,
                (_, _) => { });
            return;
        }

        ProcessOrderError(
            orderError.Order.ExtId,
            orderError.Error);
    }

    private void OnMyTradeProcessed(TradeEntity data)
    {
        var myTrade = data.GetTrade();
        var order = myTrade.Order;

        // The Demo position for the order's security is touched with an all-null update before the
        // fill is recorded. The fill's time, price and volume are then copied onto the trade.
        ProcessPosition<IEntity>(
            "Demo",
            order.Security.Id,
            null,
            (_, _, manager) => manager.Update(null, null, null, null, null, null, null));

        ProcessMyTrade<TradeEntity>(
            order.ExtId,
            myTrade.Id,
            data,
            (_, trade) =>
            {
                trade.Time = myTrade.Time;
                trade.Price = myTrade.Price;
                trade.Volume = myTrade.Volume;
            });
    }

    /// <summary>
    /// Order requests are queued instead of handled here, so the simulator sees them in order with
    /// the market data already queued.
    /// </summary>
    protected override void OnRegisterOrder(Order order) =>
        ProcessMessage(new OrderEntity(order));

    protected override void OnModifyOrder(Order order, Order newOrder) =>
        ProcessMessage(new OrderPairEntity(order, newOrder));

    protected override void OnCancelOrder(Order order, long newOrderId) =>
        ProcessMessage(new OrderEntity2(order, newOrderId));

    private void ProcessMessage(IEntity message) =>
        _entityDispatcher.EnqueueEntity(message);

    public event Action<Portfolio>? PortfolioReseted;

    /// <summary>
    /// Only a null or Demo portfolio is accepted. The returned task completes when the dispatcher
    /// has handled the queued ResetEntity.
    /// </summary>
    public Task ResetPortfolio(Portfolio? portfolio = null)
    {
        if (portfolio is not null && portfolio.AccountID != "Demo")
            throw new InvalidOperationException(
                "Support only Demo account");

        var source = new TaskCompletionSource<object>();
        ProcessMessage(
            new ResetEntity(false, true, source));

        return source.Task;
    }

    /// <summary>
    /// Queues a ResetEntity with no completion source, so neither the connect path nor GetTrades
    /// waits for it. The Demo portfolio is created when the entity is handled.
    /// </summary>
    private void FillSecurities() =>
        ProcessMessage(new ResetEntity(true, true, null));
}
