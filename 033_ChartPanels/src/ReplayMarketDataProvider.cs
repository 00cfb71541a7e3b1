/*
 * Wraps a history market data provider so chart panels can be replayed from a chosen start time.
 * LoadHistoryAsync resets per-run state, asks for the last trade of each selected contract and
 * returns a task. The data callbacks then shift last-trade times, split non-minute all-prices
 * requests into one-minute requests clipped to the session, and buffer candle results. Requests
 * made while the replay connector is connected are tracked until their end-of-data callback. The
 * timer acts only when none are pending: first it merges replayed trades into the buffered
 * candles, then on a later firing it completes the run's task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Docking.Providers;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Candles.Creators;
using BRARIVIA.Platform.DataFeedManager.Replay;

internal sealed class ReplayMarketDataProvider : ProxyMarketDataProvider, IReplayHistoryProvider, ICachedHistoryMarketDataProvider
{
    private readonly IReplayDataConnector _dataFeed;
    private readonly IHistoryMarketDataProvider provider;
    private readonly ISecurityProvider _contractManager;
    private readonly ISession _session;
    /// <summary>
    /// Fires every two seconds; its handler drives both the closing-candle phase and the completion
    /// of a run.
    /// </summary>
    private readonly ResettableTimer _modificationsTimer;
    /// <summary>
    /// Replay start time for the current run; null means no start time was given, which changes how
    /// last trades and all-prices requests are handled.
    /// </summary>
    private DateTime? _currentTime;
    private bool _isStarted;
    private bool _isRealTime;
    private CancellationToken _cancellationToken;
    /// <summary>
    /// Completed with a null result by the timer handler when the run ends; null whenever no run is
    /// active.
    /// </summary>
    private TaskCompletionSource<object?>? _replayCompletionTask;
    /// <summary>
    /// Maps each substituted one-minute all-prices request to the caller's original request and
    /// whether its result must be merged with the close candle.
    /// </summary>
    private readonly Dictionary<AllPricesMarketDataRequest, PendingAllPricesRequest> _allPricesRequestInfos = new();
    /// <summary>
    /// Contracts whose first last trade is still awaited, with the feed that receives it; an entry
    /// is removed once that trade arrives.
    /// </summary>
    private readonly Dictionary<Contract, InstrumentFeed> _lastTradeContracts = new();
    /// <summary>
    /// Requests issued while connected and not yet ended; the timer does nothing while this set is
    /// non-empty.
    /// </summary>
    private readonly HashSet<MarketDataRequest> _processingRequests = new();
    /// <summary>
    /// Candle results held back during replay, keyed by request, until ReplayClosingCandles appends
    /// replayed trades to them.
    /// </summary>
    private readonly Dictionary<CandlesMarketDataRequest, IEnumerable<VolumeCandle>> _requestCandles = new();
    /// <summary>
    /// Per contract, a single candle built from all replayed trades; it answers all-prices requests
    /// that cover the current session.
    /// </summary>
    private readonly Dictionary<Contract, VolumeCandle> _closeCandles = new();

    public ReplayMarketDataProvider(IHistoryMarketDataProvider historyProvider, ISecurityProvider securityProvider, ISession session)
        : base(historyProvider)
    {
        if (securityProvider == null)
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805326266));
        if (session == null)
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805326209));

        provider = historyProvider;
        _contractManager = securityProvider;
        _session = session;
        // The same timer instance lives for the provider's lifetime; LoadHistoryAsync never
        // recreates it.
        _modificationsTimer = new()
        {
            Period = TimeSpan.FromSeconds(2),
        };
        _modificationsTimer.Activated += _modificationsTimer_Activated;
        // The replay connector reads from the same history provider that this proxy wraps, and its
        // state feeds IsEnabled and IsReplayEnabled.
        var feed = new ReplayDataFeedConnector(securityProvider, historyProvider);
        feed.ParentLoggerSource = this;
        _dataFeed = feed;
        LoggerName = EmbeddedStringLoader.Lookup(1805326220);
    }

    private bool IsEnabled => _dataFeed is { IsConnected: true };

    /// <summary>
    /// True once a run with a start time has begun, or while the connector reports Started or
    /// Paused.
    /// </summary>
    private bool IsReplayEnabled
    {
        get
        {
            if (_isStarted && _currentTime != null)
                return true;

            var state = _dataFeed.State;
            return state is ReplayStates.Started or ReplayStates.Paused;
        }
    }

    public IReplayDataConnector ReplayConnector => _dataFeed;

    public void ClearCache(MarketDataRequest request)
    {
        (provider as ICachedHistoryMarketDataProvider)?.ClearCache(request);
    }

    public void ClearCache()
    {
        (provider as ICachedHistoryMarketDataProvider)?.ClearCache();
    }

    /// <summary>
    /// Only one run may be active; a second call before the timer completes the first throws.
    /// </summary>
    public Task LoadHistoryAsync(DateTime? startTime, ItemSequence items, CancellationToken cancellationToken = default)
    {
        if (_isStarted)
            throw new InvalidOperationException(EmbeddedStringLoader.Lookup(1805325467));

        try
        {
            // The requested contracts only filter securities when a start time is given; with a
            // null start time every initialized security is included.
            var contracts = items.GetItems().Select(item => item.Contract).ToSet();

            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805326236),
                startTime.HasValue ? startTime.Value.ToString(EmbeddedStringLoader.Lookup(1805325819)) : EmbeddedStringLoader.Lookup(1805324366),
                contracts.Select(contract => contract.SecurityId).Join(EmbeddedStringLoader.Lookup(1805331792)));

            // All run state is set before any request is issued, because the last-trade callbacks
            // read _currentTime and _cancellationToken.
            _currentTime = startTime;
            _cancellationToken = cancellationToken;
            _replayCompletionTask = new TaskCompletionSource<object?>();
            _isStarted = true;
            _isRealTime = false;

            // Leftovers from an earlier run are cleared so their buffered candles or pending
            // mappings cannot leak into this one.
            _processingRequests.Clear();
            _lastTradeContracts.Clear();
            _requestCandles.Clear();
            _allPricesRequestInfos.Clear();
            _closeCandles.Clear();
            foreach (var feed in _contractManager.GetAllSecurities())
            {
                // Cancellation stops issuing requests, but the task is still returned and is
                // completed later by the timer.
                if (_cancellationToken.IsCancellationRequested)
                    break;

                if (feed.IsInitialized())
                {
                    var contract = feed.GetContract();
                    if (startTime != null && !contracts.Contains(contract))
                        continue;

                    // Registering the feed before requesting lets OnReplayStarting recognise the
                    // first last trade for this contract.
                    _lastTradeContracts.Add(contract, feed);
                    RequestMarketData(new LastTradeMarketDataRequest()
                    {
                        Contract = contract,
                    });
                }
            }
            return _replayCompletionTask.Task;
        }
        catch
        {
            // On failure the run is rolled back so a later call is not rejected as already
            // started.
            _isStarted = false;
            _replayCompletionTask = null;
            _cancellationToken = default;
            throw;
        }
    }

    /// <summary>
    /// Starts every startable panel view model in the active workspace whose contract is the same
    /// instance as the given one; with no workspace or panel source nothing is started.
    /// </summary>
    private void StartContractPanels(Contract contract)
    {
        var startables = _session.ActiveWorkspace?.ActualPanelsSource?
            .Where(panel => panel.DataContext is IContractHolder holder && ReferenceEquals(holder.Contract, contract))
            .Select(panel => panel.DataContext)
            .OfType<IStartable>()
            ?? Enumerable.Empty<IStartable>();

        foreach (var startable in startables)
        {
            startable.Start();
        }
    }

    /// <summary>
    /// Two-step completion: the first quiet firing of a started run replays closing candles and
    /// switches to real time; the next quiet firing ends the run.
    /// </summary>
    private void _modificationsTimer_Activated()
    {
        if (_processingRequests.Count != 0)
            return;

        if (!_isStarted)
            return;

        // The closing phase runs only for a replay, so a run without a replayed state goes
        // straight to completion.
        if (!_isRealTime && IsReplayEnabled)
        {
            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805324381));

            ReplayClosingCandles();
            _isRealTime = true;
            // Resetting here leaves a further timer period before completion, giving requests
            // issued by the newly raised candles a chance to register.
            _modificationsTimer.Reset();
            return;
        }

        // Flags are cleared before SetResult so code continuing from the task can start a new run.
        _isStarted = false;
        _cancellationToken = default;

        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805324295));

        _replayCompletionTask!.SetResult(null);
        _replayCompletionTask = null;
    }

    /// <summary>
    /// Feeds every trade from the replay connector into aggregators built per buffered candles
    /// request, grouped by contract, and raises the combined candles. In the same pass each
    /// contract gets a 365-day time-frame creator, so all its trades fold into one candle stored in
    /// _closeCandles.
    /// </summary>
    private void ReplayClosingCandles()
    {
        var aggregatorsByContract = new Dictionary<Contract, Dictionary<CandlesMarketDataRequest, CandleAggregator>>();
        var lastCandleCreators = new Dictionary<Contract, ICandleCreator<Trade>>();

        foreach (var (request, candles) in _requestCandles)
        {
            var aggregator = new CandleAggregator(CandleExtensions.CreateCandleCreator(request), candles);
            aggregatorsByContract.GetOrAdd(request.Contract).Add(request, aggregator);
        }

        // Trades for contracts with no buffered candles request still build a close candle.
        foreach (var trade in _dataFeed.GetTrades(_cancellationToken))
        {
            if (aggregatorsByContract.TryGetValue(trade.Contract, out var aggregators))
            {
                foreach (var (_, aggregator) in aggregators)
                {
                    aggregator.ProcessTrade(trade);
                }
            }

            if (!lastCandleCreators.TryGetValue(trade.Contract, out var candleCreator))
            {
                candleCreator = new TimeFrameCandleCreator(trade.Contract, TimeSpan.FromDays(365));
                lastCandleCreators.Add(trade.Contract, candleCreator);
            }

            candleCreator.Process(trade);
        }

        foreach (var (_, dictionary) in aggregatorsByContract)
        {
            foreach (var (request, aggregator) in dictionary)
            {
                // GetCandles is an iterator, so the end-of-session flush and the yielding of
                // candles happen only when the consumer enumerates the sequence.
                RaiseNewCandles(request, aggregator.GetCandles());
            }
        }

        foreach (var (contract, candleCreator) in lastCandleCreators)
        {
            // Only contracts that had at least one trade get a close candle; others keep no entry.
            _closeCandles[contract] = candleCreator.LastCandle!;
        }

        aggregatorsByContract.Clear();
        lastCandleCreators.Clear();
        // The buffered history is consumed once. Candles that arrive after this point pass straight
        // through until a new run starts.
        _requestCandles.Clear();
    }

    /// <summary>
    /// Non-minute intervals during a replay with a start time are rebuilt from one-minute data up
    /// to the replay time; one-minute requests and runs without a start time pass through
    /// unchanged.
    /// </summary>
    private void RequestAllPrices(AllPricesMarketDataRequest request)
    {
        if (request.Interval != AllPriceIntervals.OneMinute && _currentTime != null)
        {
            var contract = request.Contract;
            var exchange = contract.Instrument.Exchange;
            var feed = _contractManager.GetSecurity(contract);
            // The session is taken at the feed's current time, while the working period below is
            // taken at the replay time.
            var sessionTime = exchange.GetSessionWorkingTime(feed.GetCurrentTime(), true);
            var (from, to) = WorkingTimeExtensions.GetWorkingPeriod(exchange, _currentTime.GetValueOrDefault(), request.Interval);

            // If the period starts after the session ends, or is exactly the current session, no
            // history is requested: the close candle, or an empty candle when none exists, is the
            // whole answer.
            if (from > sessionTime.Item2 || (sessionTime.Item1 == from && sessionTime.Item2 == to))
            {
                if (_closeCandles.TryGetValue(request.Contract, out var closeCandle))
                    RaiseNewAllPrices(request, closeCandle);
                else
                    RaiseNewAllPrices(request, new VolumeCandle());

                // Ending here removes the original request from _processingRequests, since no
                // substituted request was sent.
                OnDataProviderEndData(request);
                return;
            }

            bool isScaled;
            // A period that runs past the session end is clipped and flagged, so its result is
            // later combined with the close candle. Example: a weekly period ending after today's
            // session end is cut to that end and marked scaled.
            if (to >= sessionTime.Item2)
            {
                to = sessionTime.Item2;
                isScaled = true;
            }
            else
            {
                isScaled = false;
            }

            var allPricesRequest = new AllPricesMarketDataRequest
            {
                RequestId = request.RequestId,
                Contract = contract,
                ContinuousProfileSource = request.ContinuousProfileSource,
                Interval = AllPriceIntervals.OneMinute,
                From = from,
                To = to,
            };
            // The substituted request keeps the caller's RequestId, and this entry is how results
            // and end-of-data are mapped back.
            _allPricesRequestInfos[allPricesRequest] = new PendingAllPricesRequest(request, isScaled);

            base.OnRequestMarketData(allPricesRequest);
            return;
        }

        base.OnRequestMarketData(request);
    }

    /// <summary>
    /// The first last trade of a contract registered by LoadHistoryAsync goes to that contract's
    /// feed and starts its panels instead of being forwarded; later trades are forwarded as normal.
    /// </summary>
    private void OnReplayStarting(MarketDataRequest request, Trade? trade)
    {
        var contract = request.Contract;
        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805324529), request, trade?.Time);

        if (_lastTradeContracts.TryGetValue(contract, out var feed))
        {
            _lastTradeContracts.Remove(contract);
            feed.OnTradeUpdate(trade);
            StartContractPanels(contract);
            return;
        }

        base.OnDataProviderNewLastTrade(request, trade);
    }

    /// <summary>
    /// Copies price, volume and direction onto the destination contract but sets the time one
    /// second before the rounded replay time, so the trade never appears after the replay point.
    /// </summary>
    private Trade ConvertTradeTime(Trade source, Contract destContract)
    {
        var exchange = destContract.Instrument.Exchange;
        var replayTime = _currentTime.GetValueOrDefault();

        var time = GetRoundedTime(exchange, replayTime);
        return new Trade
        {
            Contract = destContract,
            Time = time.AddSeconds(-1),
            Direction = source.Direction,
            Price = source.Price,
            Volume = source.Volume,
        };
    }

    /// <summary>
    /// Rounds back to the end of an earlier working or session period. If the time falls in working
    /// time, it returns the end of a previous working period. With no session that day, it walks
    /// back one day at a time to the last session and returns its end. After the session end, it
    /// returns that end.
    /// </summary>
    private DateTime GetRoundedTime(Exchange exchange, DateTime dateTime)
    {
        var workingTime = exchange.GetWorkingDateTime(dateTime, true);
        var sessionTime = exchange.GetSessionWorkingTime(dateTime, true);

        if (workingTime != null)
            return GetPreviousWorkingTime(exchange, dateTime);

        if (sessionTime == null)
        {
            do
            {
                dateTime = dateTime.AddDays(-1);
                sessionTime = exchange.GetSessionWorkingTime(dateTime, true);
            } while (sessionTime == null);

            return sessionTime.Item2;
        }

        if (dateTime > sessionTime.Item2)
            return sessionTime.Item2;

        // Inside a session but outside working time, the search starts one second before the
        // session end.
        return GetPreviousWorkingTime(exchange, sessionTime.Item2.AddSeconds(-1));
    }

    /// <summary>
    /// Steps back at least one whole day before checking, so the current day's working period is
    /// never returned.
    /// </summary>
    private static DateTime GetPreviousWorkingTime(Exchange exchange, DateTime dateTime)
    {
        Tuple<DateTime, DateTime>? workingTime;
        do
        {
            dateTime = dateTime.AddDays(-1);
            workingTime = exchange.GetWorkingDateTime(dateTime, true);
        } while (workingTime == null);

        return workingTime.Item2;
    }

    protected override void OnRequestMarketData(MarketDataRequest request)
    {
        if (IsEnabled)
        {
            LoggerHelper.LogInfo(this,
                EmbeddedStringLoader.Lookup(1805324501)
                + request.RequestId.ToString(EmbeddedStringLoader.Lookup(1805324452))
                + EmbeddedStringLoader.Lookup(1805328195)
                + request
                + EmbeddedStringLoader.Lookup(1805331924));
            // Tracked before dispatch, so even a request answered immediately is removed again by
            // OnDataProviderEndData.
            _processingRequests.Add(request);
            switch (request)
            {
                case AllPricesMarketDataRequest r:
                    RequestAllPrices(r);
                    return;
                case BaseBigTradesMarketDataRequest:
                case CandlesMarketDataRequest:
                case LastTradeMarketDataRequest:
                case MarketDepthsRequest:
                case SpreadCandlesMarketDataRequest:
                case TradesRequest:
                    base.OnRequestMarketData(request);
                    return;
                default:
                    // Request types not listed here are rejected while connected; when
                    // disconnected every request passes through below.
                    throw new ArgumentOutOfRangeException(EmbeddedStringLoader.Lookup(1805324461), request.GetTypeName(), null);
            }
        }
        base.OnRequestMarketData(request);
    }

    protected override void OnDataProviderEndData(MarketDataRequest request)
    {
        // A substituted one-minute request is reported as the caller's original request, and its
        // mapping is dropped.
        if (request is AllPricesMarketDataRequest r && _allPricesRequestInfos.TryGetValue(r, out var t))
        {
            _allPricesRequestInfos.Remove(r);
            request = t.GetRequest();
        }

        base.OnDataProviderEndData(request);

        // Only tracked requests reset the timer; end-of-data for untracked ones is just forwarded.
        if (_processingRequests.Remove(request))
        {
            _modificationsTimer.Reset();
        }
    }

    /// <summary>
    /// Last trades pass through unchanged when cancelled or disconnected. Without a replay time, or
    /// when the trade is newer than the replay time, they go through OnReplayStarting, the newer
    /// ones after their time is moved back.
    /// </summary>
    protected override void OnDataProviderNewLastTrade(MarketDataRequest request, Trade? trade)
    {
        var contract = request.Contract;

        if (_cancellationToken.IsCancellationRequested || !IsEnabled)
        {
            base.OnDataProviderNewLastTrade(request, trade);
            return;
        }

        if (_currentTime == null)
        {
            OnReplayStarting(request, trade);
            return;
        }

        if (trade != null && trade.Time > _currentTime)
        {
            var convertedTrade = ConvertTradeTime(trade, contract);
            OnReplayStarting(request, convertedTrade);
            return;
        }

        base.OnDataProviderNewLastTrade(request, trade);
    }

    protected override void OnDataProviderNewAllPrices(MarketDataRequest request, VolumeCandle candle)
    {
        if (IsEnabled && IsReplayEnabled)
        {
            AllPricesMarketDataRequest? allPricesRequest = request as AllPricesMarketDataRequest;
            if (allPricesRequest != null && _allPricesRequestInfos.TryGetValue(allPricesRequest, out PendingAllPricesRequest? requestInfo))
            {
                // A scaled result covers the period only up to the session end, so it is merged
                // with the contract's close candle when one exists.
                if (requestInfo.IsScaled())
                {
                    var contract = requestInfo.GetRequest().Contract;
                    var candleCreator = new ScaleCandleCreator(contract);
                    candleCreator.Process(candle);
                    if (_closeCandles.TryGetValue(contract, out var closeCandle))
                    {
                        candleCreator.Process(closeCandle);
                    }
                    RaiseNewAllPrices(requestInfo.GetRequest(), candleCreator.LastCandle!);
                }
                else
                {
                    RaiseNewAllPrices(requestInfo.GetRequest(), candle);
                }
                return;
            }
        }

        base.OnDataProviderNewAllPrices(request, candle);
    }

    /// <summary>
    /// While replaying and before the real-time switch, candles for a candles request are held
    /// instead of forwarded; Add throws if the same request key is already buffered.
    /// </summary>
    protected override void OnDataProviderNewCandles(MarketDataRequest request, IEnumerable<VolumeCandle> candles)
    {
        if (IsEnabled && IsReplayEnabled && !_isRealTime)
        {
            if (request is CandlesMarketDataRequest candlesRequest)
            {
                _requestCandles.Add(candlesRequest, candles);
                return;
            }
        }

        base.OnDataProviderNewCandles(request, candles);
    }

    /// <summary>
    /// Pairs the caller's all-prices request with the flag saying its substituted result was
    /// clipped at the session end.
    /// </summary>
    private sealed class PendingAllPricesRequest
    {
        private readonly AllPricesMarketDataRequest _request;
        private readonly bool _isScaled;

        public PendingAllPricesRequest(AllPricesMarketDataRequest request, bool isScaled)
        {
            if (request == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805326286));

            _request = request;
            _isScaled = isScaled;
        }

        public AllPricesMarketDataRequest GetRequest()
        {
            return _request;
        }

        public bool IsScaled()
        {
            return _isScaled;
        }
    }

    /// <summary>
    /// Appends candles built from replayed trades after a request's buffered history candles.
    /// </summary>
    private sealed class CandleAggregator
    {
        private readonly ICandleCreator<Trade> _candleCreator;
        private readonly IEnumerable<VolumeCandle> _historyCandles;
        private readonly List<VolumeCandle> _finishedCandles = new();

        public CandleAggregator(ICandleCreator<Trade> candleCreator, IEnumerable<VolumeCandle> historyCandles)
        {
            if (candleCreator == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805326293));
            if (historyCandles == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805326240));

            _candleCreator = candleCreator;
            // Candles the creator completes during ProcessTrade or at end of session are collected
            // through this event.
            _candleCreator.CandleFinished += OnCandleFinished;
            _historyCandles = historyCandles;
        }

        public void ProcessTrade(Trade trade)
        {
            if (trade == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805326255));

            _candleCreator.Process(trade);
        }

        /// <summary>
        /// History candles come first, then the finished candles, which are cleared only after a
        /// full enumeration.
        /// </summary>
        public IEnumerable<VolumeCandle> GetCandles()
        {
            _candleCreator.ProcessEndOfSession();

            foreach (var candle in _historyCandles)
            {
                yield return candle;
            }

            foreach (var candle in _finishedCandles)
            {
                yield return candle;
            }

            _finishedCandles.Clear();
        }

        private void OnCandleFinished(VolumeCandle candle)
        {
            _finishedCandles.Add(candle);
        }
    }
}
