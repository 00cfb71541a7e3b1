/*
 * Keeps one instrument's live and historical market data and hands it to chart consumers.
 * Connector trades and depth levels are appended to locked lists, and an AsyncQueueProcessor
 * drains them in FlushQueue: trades go through the big-trade aggregator, whose ticks update the
 * day, week, month and contract candles, and depth goes into the DOM managers. Period candles are
 * requested lazily from the history source, and requests made before OnTradeReceived first
 * initializes the feed are held and sent at that point. Big-trade history is answered from a local
 * store, a per-session cache or the server. Security lookup per connector ends in awaitable tasks,
 * and OnTradeUpdate resets all of this state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SyveFen;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using BigTrade = OBVENO.Types.BigTrade;
using Candle = OBVENO.Types.Candle;
using Contract = BRARIVIA.Core.Models.Contract;
using Exchange = OBVENO.DataFeedsCore.Exchange;
using IEntity = OBVENO.DataFeedsCore.Extensions.IEntity;
using InstrumentType = SyveFen.InstrumentType;
using MarketDepth = OBVENO.DataFeedsCore.MarketDepth;
using Security = OBVENO.DataFeedsCore.Security;
using Tick = OBVENO.Types.Tick;
using Trade = BRARIVIA.Core.Models.Trade;

/// <summary>
/// One instance per contract; the static InstrumentUsages map links each bound connector Security
/// back to the feed that claimed it.
/// </summary>
public sealed class InstrumentFeed : ILoggerSource, IKnowSession, IInstrument
{
    /// <summary>
    /// At most one pending TaskCompletionSource per connector; it is created on demand through
    /// FetchTasks and removed when completed with a Security or with null.
    /// </summary>
    private ConcurrentDictionary<IDataFeedConnector, TaskCompletionSource<Security>> fetch_tasks;
    /// <summary>
    /// Each bool/lock/value triple backs one LazyInitializer.EnsureInitialized property; without a
    /// factory the value is built with its parameterless constructor on first read, and the lock
    /// object is created by LazyInitializer itself.
    /// </summary>
    private bool _bigTradeHistoryInitialized;
    private object _bigTradeHistoryLock;
    private BigTradeStore _bigTradeHistory;
    private bool _bigTradeBatchesInitialized;
    private object _bigTradeBatchesLock;
    private List<BigTradeBatch> _bigTradeBatches;
    private bool _bigTradeSlotsInitialized;
    private object _bigTradeSlotsLock;
    private BigTradeIndex _bigTradeSlots;
    private bool _todayBigTradesInitialized;
    private object _todayBigTradesLock;
    private BigTradeCache _todayBigTrades;
    private bool _aggregatorInitialized;
    private object _aggregatorLock;
    private BigTradeAggregator _aggregator;

    /// <summary>
    /// Byte counter for IncDataTransactionId; in an unchecked context it wraps from 255 back to 0.
    /// </summary>
    private byte _cur;

    /// <summary>
    /// Created with FlushQueue as the drain routine and AllowFlush as the pending-work check; every
    /// enqueue method calls FlushAsync after appending.
    /// </summary>
    private readonly AsyncQueueProcessor _queueProcessor;

    /// <summary>
    /// Trades and depth levels from connectors, in arrival order, waiting for ProcessEntities; the
    /// list object is its own lock.
    /// </summary>
    private bool _cachedEntitiesInitialized;
    private object _cachedEntitiesLock;
    private List<IEntity> _cachedEntities;
    private bool _domInitialized;
    private object _domLock;
    private DomManager _dom;
    private bool _limitDomInitialized;
    private object _limitDomLock;
    private LimitDomManager<MarketDepth> _limitDom;
    private bool _cachedTicksInitialized;
    private object _cachedTicksLock;
    private List<Tick> _cachedTicks;
    private bool _cachedMarketDepthsInitialized;
    private object _cachedMarketDepthsLock;
    private List<OBVENOMarketDepthEventArgs> _cachedMarketDepths;
    private bool _tickBufferInitialized;
    private object _tickBufferLock;
    private List<Tick> _tickBuffer;

    /// <summary>
    /// Set once by StartFeed; OnTradeUpdate does nothing until it is true.
    /// </summary>
    private bool _feedStarted;
    private SymbolType _type;
    private IServerConnector _serverConnector;

    /// <summary>
    /// A requested flag is set when a period candle getter first issues its history request;
    /// clearing it makes the next read request again.
    /// </summary>
    private bool _currDayRequested;
    private bool _contractRequested;
    private bool _currMonthRequested;
    private bool _currWeekRequested;
    private bool _lastDayRequested;
    private bool _lastMonthRequested;
    private bool _lastWeekRequested;

    /// <summary>
    /// A ready flag means the period candle holds history (from ProcessCandle) or was rolled over
    /// at a session change, so live ticks may be added to it.
    /// </summary>
    private bool _todayReady;
    private bool _contractReady;
    private bool _currMonthReady;
    private bool _currWeekReady;
    private bool _lastDayReady;
    private bool _lastMonthReady;
    private bool _lastWeekReady;

    /// <summary>
    /// Continuous contracts switch UniqueName to its trimmed form and DisplayName to the
    /// class-based form.
    /// </summary>
    private bool _continuous;
    private DateTime _expirationDate;
    private readonly string _basicInstrumentInfo;
    private readonly Contract _coreContract;

    public int InstrumentId;

    private bool _initialized;
    private bool _registered;
    private bool _defaultMode;
    /// <summary>
    /// Defaults; the Type setter lowers the unit cost for crypto types.
    /// </summary>
    private double _tickMultiplier = 1d;
    private decimal _unitCost = 1m;

    private bool _securityFiltersInitialized;
    private object _securityFiltersLock;
    private Dictionary<SecurityFilter, IDataFeedConnector> _securityFilters;
    private bool _securitiesInitialized;
    private object _securitiesLock;
    private SyncDictionary<IDataFeedConnector, Security> _securities;
    private bool _pendingConnectorsInitialized;
    private object _pendingConnectorsLock;
    private List<IDataFeedConnector> _pendingConnectors;

    /// <summary>
    /// Copied into LimitDom when it is first built and pushed into it afterwards by SetDepthLevels.
    /// </summary>
    private int _depthLevels;
    private string _priceFormat;
    /// <summary>
    /// Latest market time seen; moved by trades, by the last tick of each processed batch, and by
    /// candles only when they are newer.
    /// </summary>
    private DateTime _currentTime;

    /// <summary>
    /// Serializes candle events, initialization and the choice in UpdateTimeframe between sending
    /// and caching a request, so none is added to _cachedRequestsL after SendCachedRequests has
    /// drained it.
    /// </summary>
    private readonly object _candleLock = new();
    /// <summary>
    /// Held for the whole of GetBigTrades, including its wait for initialization, so big-trade
    /// requests run one at a time.
    /// </summary>
    private readonly object _bigTradeRequestLock = new();
    private readonly SyncRoot _syncRoot = new();
    /// <summary>
    /// History requests made before initialization; guarded by _candleLock and sent in order by
    /// SendCachedRequests.
    /// </summary>
    private readonly List<MarketDataRequest> _cachedRequestsL = new();

    private InstrumentType _instrumentType = InstrumentType.America;

    /// <summary>
    /// Type is assigned before SetDefaultMode and SetInstrumentType because both read it through
    /// properties, and its setter can also change the unit cost. The queue processor is created
    /// last, after all the state it drains from.
    /// </summary>
    internal InstrumentFeed(Contract contract, Exchange exchange)
    {
        if (contract == null)
            throw new ArgumentNullException("contract");
        if (exchange == null)
            throw new ArgumentNullException("exchange");

        _coreContract = contract;
        var instrument = contract.Instrument;
        var step = (double)contract.TickSize;
        var digits = contract.TickSize.GetDigits();

        SetTickMultiplier(1);

        Exchange = exchange;
        SetContinuous(contract.IsContinuos);
        SetRegistered(false);
        Type = ConvertSymbolType(contract);
        // Default mode is on only for US futures whose instrument code is a rolling-contract
        // symbol.
        SetDefaultMode(Type == SymbolType.USFutures && InstrumentExtensions2.IsRollingContractSymbol(instrument.Code));
        SecurityType = BRARIVIA.Core.ConvertExtensions.ToSecType(contract.Type);
        // A contract without expiration stores DateTime.MinValue; later checks treat Year == 1 as
        // "no expiration".
        SetExpirationDate(contract.Expiration ?? DateTime.MinValue);
        Digits = digits;
        TickSize = step;
        TickCost = contract.TickCost;
        InstrumentId = (int)contract.Id;
        SetCurrentTime(DateTime.MinValue);
        SetInstrumentType(IsRussianInstrument ? InstrumentType.Russia : InstrumentType.America);
        _basicInstrumentInfo = $"{GetContract().SecurityCode}.{GetContract().Instrument.ExchangeCode}";
        // UniqueName returns _basicInstrumentInfo, which was set on the line above, so this drops
        // its first character: "ABC.XYZ" becomes "BC.XYZ".
        if (IsUniqueNameEnabled())
            _basicInstrumentInfo = UniqueName.Remove(0, 1);
        _queueProcessor = new AsyncQueueProcessor(FlushQueue, AllowFlush);
    }

    /// <summary>
    /// Shared by all feeds and locked on itself where it is written and in GetInstrumentFor; the
    /// first feed to bind a Security keeps it.
    /// </summary>
    private static readonly Dictionary<Security, InstrumentFeed> InstrumentUsages = new Dictionary<Security, InstrumentFeed>();

    #region Fields
    private ConcurrentDictionary<IDataFeedConnector, TaskCompletionSource<Security>> FetchTasks => fetch_tasks ?? (fetch_tasks = new());

    /// <summary>
    /// Returns a finished task when the dictionary already holds a non-null Security for the
    /// connector. Otherwise every caller for that connector gets the same pending task, which
    /// NotifySecurityFetched completes with the Security or OnSecurityFetchError completes with
    /// null. A null placeholder entry counts as not fetched.
    /// </summary>
    public Task<Security> RequestSecurity(IDataFeedConnector connector)
    {
        var sec = GetSecurityDictionary().TryGetValue(connector);
        if (sec != null)
            return Task.FromResult(sec);
        var fetch_task = FetchTasks.GetOrAdd(connector, _ => new TaskCompletionSource<Security>());
        return fetch_task.Task;
    }

    /// <summary>
    /// The event fires on every successful lookup, while the pending task, if any, is removed and
    /// completed only once.
    /// </summary>
    private void NotifySecurityFetched(Security sec, IDataFeedConnector connector)
    {
        OnSecurityFetched?.Invoke(this, sec, connector);
        if (FetchTasks.TryRemove(connector, out var fetch_task))
        {
            fetch_task.SetResult(sec);
        }
    }

    /// <summary>
    /// Failure completes the task with null rather than an exception, so awaiting callers must
    /// check the result for null.
    /// </summary>
    private void OnSecurityFetchError(IDataFeedConnector connector)
    {
        if (FetchTasks.TryRemove(connector, out var fetch_task))
        {
            fetch_task.SetResult(null);
        }
    }
    #endregion

    #region Queue processing

    /// <summary>
    /// Reports whether any buffer holds work: entities and big-trade batches are checked under
    /// their locks, ticks by a plain count. The depth list is only tried: if another thread holds
    /// it, the method answers false instead of waiting.
    /// </summary>
    private bool AllowFlush()
    {
        var entities = CachedEntities;
        lock (entities)
            if (entities.Count > 0) return true;
        lock (_syncRoot)
            if (BigTradeBatches.Count > 0) return true;
        if (CachedTicks.Count > 0) return true;
        var depths = CachedMarketDepths;
        if (!Monitor.TryEnter(depths))
            return false;
        try
        {
            if (depths.Count > 0) return true;
        }
        finally
        {
            Monitor.Exit(depths);
        }

        return false;
    }

    private byte IncDataTransactionId()
    {
        _cur ++;
        return _cur;
    }
    #endregion

    /// <summary>
    /// The aggregator is the only lazy member built with a factory, because it needs this feed.
    /// </summary>
    private BigTradeAggregator Aggregator =>
        LazyInitializer.EnsureInitialized(ref _aggregator, ref _aggregatorInitialized, ref _aggregatorLock,
            () => new BigTradeAggregator(this));

    private BigTradeStore BigTradeHistory =>
        LazyInitializer.EnsureInitialized(ref _bigTradeHistory, ref _bigTradeHistoryInitialized, ref _bigTradeHistoryLock);

    private List<BigTradeBatch> BigTradeBatches =>
        LazyInitializer.EnsureInitialized(ref _bigTradeBatches, ref _bigTradeBatchesInitialized, ref _bigTradeBatchesLock);

    private BigTradeIndex BigTradeSlots =>
        LazyInitializer.EnsureInitialized(ref _bigTradeSlots, ref _bigTradeSlotsInitialized, ref _bigTradeSlotsLock);

    private BigTradeCache TodayBigTrades =>
        LazyInitializer.EnsureInitialized(ref _todayBigTrades, ref _todayBigTradesInitialized, ref _todayBigTradesLock);

    public event Action<List<BigTrade>, int>? OnHistoryBigTrades;

    public event Action<List<BigTrade>>? OnNewBigTrades;

    public event Action<BigTrade>? OnUpdateBigTrade;

    /// <summary>
    /// Maps the time to its exchange working session and serves big trades for that session to
    /// requestId. A finished session is cached in BigTradeSlots keyed by session start, and the
    /// current session in TodayBigTrades. The first caller starts the fetch, callers arriving while
    /// it is outstanding join a pending list, and later callers get the stored trades queued for
    /// them.
    /// </summary>
    public void GetTodayBigTrades(DateTime time, int requestId)
    {
        var end = time;
        // Null when there is no exchange or no working session for the time; the request is then
        // logged and dropped.
        var workingTime = Exchange?.GetWorkingDateTime(end);
        if (workingTime == null)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805338365), Name, time);
            return;
        }

        var start = workingTime.Item1;
        end = workingTime.Item2;

        // The session ended before the latest market time, so its trades cannot change any more.
        if (GetCurrentTime() > end)
        {
            var slots = BigTradeSlots;
            var slot = slots.FindBlock(start);
            if (slot == null)
            {
                // The slot is registered before the fetch so that concurrent callers for the same
                // start find it and wait on it.
                slots.AddBlock(requestId, start);
                GetBigTrades(start, end, requestId, 0, 0);
                return;
            }

            if (!slot.IsUsed())
            {
                slot.GetBlockIds().Add(requestId);
                return;
            }

            QueueBigTrades(slot.bigTrades, requestId);
            return;
        }

        // Current session: blockId -1 means no history request has been made yet.
        var cache = TodayBigTrades;
        lock (cache.syncLock)
        {
            if (cache.blockId == -1)
            {
                cache.blockId = requestId;
                GetBigTrades(start, end, requestId, 0, 0);
                return;
            }

            if (!cache.isFinalized)
            {
                cache.GetBlockIds().Add(requestId);
                return;
            }

            // Finalized cache: this caller gets a copy of the merged history and live trades.
            QueueBigTrades(cache.GetTradesSnapshot(), requestId);
        }
    }

    /// <summary>
    /// Waits in 200 ms steps until the feed is initialized, then picks one of three routes. The
    /// second route answers a closed range that starts after the store's lastTime and ends before
    /// the current time, for example lastTime 10:00, from 10:05 to 10:20, current 10:30. Local
    /// answers are queued like server replies and reach OnHistoryBigTrades on the flush path.
    /// </summary>
    public void GetBigTrades(DateTime from, DateTime to, int requestId, decimal minVolume, decimal maxVolume)
    {
        lock (_bigTradeRequestLock)
        {
            try
            {
                while (!IsInitialized())
                    Thread.Sleep(200);

                var store = BigTradeHistory;
                // The store keeps trades from lastTime onward, so it answers locally when the
                // request starts no more than one minute before that point and is open-ended. For
                // example, with lastTime 10:00, a request from 09:59:30 qualifies and one from
                // 09:58 goes to the server. A store that has never been filled keeps lastTime at
                // DateTime.MinValue, so its open-ended requests go to the server.
                if (store.lastTime.Year != 1 && from.AddMinutes(1) > store.lastTime && to > GetCurrentTime())
                {
                    QueueBigTrades(store.GetBigTradesByPrice(from, minVolume, maxVolume), requestId);
                }
                else if (store.lastTime.Year != 1 && from > store.lastTime && to < GetCurrentTime())
                {
                    QueueBigTrades(store.GetBigTradesByPrice(from, to, minVolume, maxVolume), requestId);
                }
                else
                {
                    var source = ResolveExtension.Resolve<HistoryMarketDataSource>(this);
                    var request = new BigTradesMarketDataRequest
                    {
                        RequestId = requestId,
                        Contract = GetContract(),
                        From = from,
                        To = to
                    };
                    // For the server request, -1 means no minimum, and -1 or 0 means no maximum;
                    // the local store treats only 0 as no maximum.
                    request.MinVolume = minVolume == -1 ? null : minVolume;
                    request.MaxVolume = maxVolume == -1 || maxVolume == 0 ? null : maxVolume;
                    source.RequestMarketData2(request);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, and no batch is queued for requestId in
                // that case.
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805338289), e, true);
            }
        }
    }

    /// <summary>
    /// Blocks the caller until initialization. The window starts minutes before the current time
    /// and ends five days after it, so to &gt; GetCurrentTime() holds and the open-ended local
    /// route can apply. For example, minutes 30 at 10:00 asks from 09:30.
    /// </summary>
    public void RequestBigTradesHistory(int minutes, int requestId, decimal minVolume, decimal maxVolume)
    {
        while (!IsInitialized())
            Thread.Sleep(100);

        var from = GetCurrentTime().AddMinutes(-minutes);
        GetBigTrades(from, GetCurrentTime().AddDays(5), requestId, minVolume, maxVolume);
    }

    /// <summary>
    /// Replies are delivered through the flush so that handlers run on the queue processor and not
    /// on the requesting thread.
    /// </summary>
    public void QueueBigTrades(List<BigTrade> trades, int requestId)
    {
        lock (_syncRoot)
            BigTradeBatches.Add(new BigTradeBatch(requestId, trades));

        _queueProcessor.FlushAsync();
    }

    /// <summary>
    /// For each batch, the trades first fill the today cache when the batch answers its request,
    /// then fill the slot whose Id matches. Each id waiting on either one gets the trades, and
    /// finally the batch's own id gets them. Pending lists are cleared after delivery. An empty
    /// reply leaves the cache unfinalized, so later callers for the current session are added to
    /// the pending list again instead of being served a snapshot.
    /// </summary>
    private void ProcessBigTradeBatches()
    {
        IEnumerable<BigTradeBatch> batches;
        lock (_syncRoot)
            batches = BigTradeBatches.CopyAndClear();

        var cache = TodayBigTrades;
        foreach (var batch in batches)
        {
            var id = batch.GetBlockId();
            var trades = batch.GetTrades();

            if (id == cache.blockId)
            {
                cache.AddBigTrade(trades);
                foreach (var pendingId in cache.GetBlockIds())
                    OnHistoryBigTrades?.Invoke(trades, pendingId);
                cache.GetBlockIds().Clear();
            }

            var slot = BigTradeSlots.MarkBlock(id, trades);
            if (slot != null)
            {
                foreach (var pendingId in slot.GetBlockIds())
                    OnHistoryBigTrades?.Invoke(trades, pendingId);
                slot.GetBlockIds().Clear();
            }

            OnHistoryBigTrades?.Invoke(trades, id);
        }
    }

    private List<IEntity> CachedEntities =>
        LazyInitializer.EnsureInitialized(ref _cachedEntities, ref _cachedEntitiesInitialized, ref _cachedEntitiesLock);

    private List<Tick> CachedTicks =>
        LazyInitializer.EnsureInitialized(ref _cachedTicks, ref _cachedTicksInitialized, ref _cachedTicksLock);

    private List<OBVENOMarketDepthEventArgs> CachedMarketDepths =>
        LazyInitializer.EnsureInitialized(ref _cachedMarketDepths, ref _cachedMarketDepthsInitialized, ref _cachedMarketDepthsLock);

    private IServerConnector ServerConnector => _serverConnector ??= ResolveExtension.Resolve<IServerConnector>(this);

    /// <summary>
    /// While the server connection is lost or logged out, FlushQueue does nothing and the buffers
    /// keep growing until a later flush.
    /// </summary>
    private bool IsServerUnavailable()
    {
        var connector = ServerConnector;
        return connector.State == ServerConnectorStates.ConnectionLost || connector.State == ServerConnectorStates.LoggedOut;
    }

    public InstrumentType InstrumentType => _instrumentType;

    public void SetInstrumentType(InstrumentType type) => _instrumentType = type;

    /// <summary>
    /// Время последнего обновления
    /// </summary>
    public DateTime GetCurrentTime() => _currentTime;

    public void SetCurrentTime(DateTime time) => _currentTime = time;

    public Trade? LastTrade { get; set; }

    /// <summary>
    /// DateTime.MinValue when no trade has been seen yet or after a reset with no trade.
    /// </summary>
    public DateTime GetLastTradeDate() => LastTrade?.Time ?? DateTime.MinValue;

    public bool IsTodayReady() => _todayReady;

    public void SetTodayReady(bool value) => _todayReady = value;

    public bool IsContractReady() => _contractReady;

    public void SetContractReady(bool value) => _contractReady = value;

    public bool IsCurrMonthReady() => _currMonthReady;

    public void SetCurrMonthReady(bool value) => _currMonthReady = value;

    public bool IsCurrWeekReady() => _currWeekReady;

    public void SetCurrWeekReady(bool value) => _currWeekReady = value;

    public bool IsLastDayReady() => _lastDayReady;

    public void SetLastDayReady(bool value) => _lastDayReady = value;

    public bool IsLastMonthReady() => _lastMonthReady;

    public void SetLastMonthReady(bool value) => _lastMonthReady = value;

    public bool IsLastWeekReady() => _lastWeekReady;

    public void SetLastWeekReady(bool value) => _lastWeekReady = value;

    // TrySubmit*: reading the period's candle issues its history request once; the result tells
    // whether that candle has already arrived.
    public bool TrySubmitCurrDay() { _ = CurrDay; return IsTodayReady(); }

    public bool TrySubmitLastDay() { _ = LastDay; return IsLastDayReady(); }

    public bool TrySubmitCurrWeek() { _ = CurrWeek; return IsCurrWeekReady(); }

    public bool TrySubmitLastWeek() { _ = LastWeek; return IsLastWeekReady(); }

    public bool TrySubmitCurrMonth() { _ = CurrMonth; return IsCurrMonthReady(); }

    public bool TrySubmitLastMonth() { _ = LastMonth; return IsLastMonthReady(); }

    public bool TrySubmitContract() { _ = Contract; return IsContractReady(); }

    private Candle _currDay;

    // сегодняшний день

    public Candle CurrDay
    {
        get
        {
            if (!_currDayRequested)
            {
                _currDayRequested = true;
                UpdateTimeframe(AllPriceInterval.CurrentDay);
            }

            return _currDay ??= new Candle(0);
        }
    }

    public void SetCurrDay(Candle candle) => _currDay = candle;

    private Candle _contract;

    public Candle Contract
    {
        get
        {
            if (!_contractRequested)
            {
                _contractRequested = true;
                UpdateTimeframe(AllPriceInterval.Contract);
            }

            // Installs a new empty candle only while the field is still null, so concurrent first
            // reads return the same instance.
            Interlocked.CompareExchange(ref _contract, new Candle(0), null);

            return _contract;
        }
        // OnTradeUpdate assigns null here, so the next read builds a new placeholder and requests
        // history again.
        set => _contract = value;
    }

    private Candle _currMonth; // текущий месяц

    public Candle CurrMonth
    {
        get
        {
            if (!_currMonthRequested)
            {
                _currMonthRequested = true;
                UpdateTimeframe(AllPriceInterval.CurrentMonth);
            }

            return _currMonth ??= new Candle(0);
        }
    }

    public void SetCurrMonth(Candle candle) => _currMonth = candle;

    private Candle _currWeek; // текущая неделя

    public Candle CurrWeek
    {
        get
        {
            if (!_currWeekRequested)
            {
                _currWeekRequested = true;
                UpdateTimeframe(AllPriceInterval.CurrentWeek);
            }

            return _currWeek ??= new Candle(0);
        }
    }

    public void SetCurrWeek(Candle candle) => _currWeek = candle;

    private Candle _lastDay;
    // последний день

    public Candle LastDay
    {
        get
        {
            if (!_lastDayRequested)
            {
                _lastDayRequested = true;
                UpdateTimeframe(AllPriceInterval.LastDay);
            }

            return _lastDay ??= new Candle(0);
        }
    }

    public void SetLastDay(Candle candle) => _lastDay = candle;

    private Candle _lastMonth;

    // последний месяц

    public Candle LastMonth
    {
        get
        {
            if (!_lastMonthRequested)
            {
                _lastMonthRequested = true;
                UpdateTimeframe(AllPriceInterval.LastMonth);
            }

            return _lastMonth ??= new Candle(0);
        }
    }

    public void SetLastMonth(Candle candle) => _lastMonth = candle;

    private Candle _lastWeek;

    // последняя неделя

    public Candle LastWeek
    {
        get
        {
            if (!_lastWeekRequested)
            {
                _lastWeekRequested = true;
                UpdateTimeframe(AllPriceInterval.LastWeek);
            }

            return _lastWeek ??= new Candle(0);
        }
    }

    public void SetLastWeek(Candle candle) => _lastWeek = candle;

    public BRARIVIA.Core.Models.Exchange CoreExchange => GetContract().Instrument.Exchange;

    // цифра точности цен

    public int Digits { get; set; }

    /// <summary>
    /// Joins two renderings of the expiration date with a separator; a contract without expiration
    /// formats DateTime.MinValue.
    /// </summary>
    public string DateTimeDescription()
    {
        return GetExpirationDate().ToString(EmbeddedStringLoader.Lookup(1805338254))
               + EmbeddedStringLoader.Lookup(1805336453)
               + GetExpirationDate().ToString(EmbeddedStringLoader.Lookup(1805338261));
    }

    public string Class => GetContract().Instrument.Code;

    /// <summary>
    /// Instrument code and exchange code joined with a dot, e.g. "ABC" and "XYZ" give "ABC.XYZ".
    /// </summary>
    public string ContractKey()
    {
        var instrument = GetContract().Instrument;
        return instrument.Code + "." + instrument.ExchangeCode;
    }

    public string Expiration => GetExpirationDate().ToString(EmbeddedStringLoader.Lookup(1805338464));

    public bool IsUniqueNameEnabled() => _continuous;

    public void SetContinuous(bool value) => _continuous = value;

    public DateTime GetExpirationDate() => _expirationDate;

    public void SetExpirationDate(DateTime date) => _expirationDate = date;

    public string Name => GetContract().Code;

    /// <summary>
    /// "SecurityCode.ExchangeCode", fixed at construction; for continuous contracts the first
    /// character is removed.
    /// </summary>
    public string UniqueName => _basicInstrumentInfo;

    /// <summary>
    /// Continuous contracts are shown by their instrument class wrapped in two embedded strings;
    /// others by contract code.
    /// </summary>
    public string DisplayName()
    {
        if (IsUniqueNameEnabled())
            return EmbeddedStringLoader.Lookup(1805338476) + Class + EmbeddedStringLoader.Lookup(1805320950);

        return Name;
    }

    /// <summary>
    /// The DOM manager gets true for every symbol type except US stocks.
    /// </summary>
    public DomManager Dom =>
        LazyInitializer.EnsureInitialized(ref _dom, ref _domInitialized, ref _domLock,
            () => new DomManager(Type != SymbolType.USStocks));

    public SecType SecurityType { get; private set; }

    /// <summary>
    /// Switching to a crypto type sets the unit cost to 0.00001; switching away from crypto does
    /// not restore the old value.
    /// </summary>
    public SymbolType Type
    {
        get => _type;
        set
        {
            _type = value;
            if (IsCrypto)
                SetUnitCost(0.00001m);
        }
    }

    public string GetExchangeCode() => Exchange.Code;

    public Exchange Exchange { get; set; }

    /// <summary>
    /// Built on first use with the depth-level count in effect at that moment.
    /// </summary>
    private LimitDomManager<MarketDepth> LimitDom =>
        LazyInitializer.EnsureInitialized(ref _limitDom, ref _limitDomInitialized, ref _limitDomLock,
            () => new LimitDomManager<MarketDepth> { DepthLevelsCount = _depthLevels });

    // получаем контракт

    public Contract GetContract() => _coreContract;

    public int GetDepthLevels() => _depthLevels;

    /// <summary>
    /// If LimitDom has not been built yet, only the field changes, and the value is used when it is
    /// created.
    /// </summary>
    public void SetDepthLevels(int levels)
    {
        _depthLevels = levels;
        if (_limitDomInitialized)
            _limitDom.DepthLevelsCount = levels;
    }

    public int WindowsUsedDom { get; set; }

    /// <summary>
    /// When the date text is non-empty, the result starts with a prefix holding the contract name
    /// (when present) and the expiration text. The mapped exchange code is appended in both cases.
    /// </summary>
    public string FullDescription()
    {
        string prefix;
        if (DateTimeDescription() != string.Empty)
        {
            var description = Description != string.Empty
                ? Description + EmbeddedStringLoader.Lookup(1805336453)
                : string.Empty;
            prefix = EmbeddedStringLoader.Lookup(1805344965) + description + DateTimeDescription() + EmbeddedStringLoader.Lookup(1805337752);
        }
        else
        {
            prefix = string.Empty;
        }

        return prefix + EmbeddedStringLoader.Lookup(1805344965) + ExchangeCodeMapped() + EmbeddedStringLoader.Lookup(1805338434);
    }

    public bool IsRussianInstrument =>
        Type is SymbolType.RUSFutures or SymbolType.RUSStocks or SymbolType.RUSCurrency or SymbolType.MoexOption;

    public bool IsCrypto => Type is SymbolType.Bitcoins or SymbolType.CryptoFutures;

    public string ExchangeCodeMapped() => MapExchangeCode(Exchange.ExchangeCode);

    public string InstrumentCode() => GetContract().Instrument.Code;

    public int LastPrice { get; set; }

    /// <summary>
    /// Computed from Digits on the first call and cached; later changes to Digits do not affect it
    /// unless SetPriceFormat replaces it.
    /// </summary>
    public string DigitsFormat() => _priceFormat ??= InstrumentExtensions2.ToIndentString(Digits);

    public void SetPriceFormat(string format) => _priceFormat = format;

    public bool IsInitialized() => _initialized;

    public void SetInitialized(bool value) => _initialized = value;

    /// <summary>
    /// Recent ticks kept for GetTicksForDate; ProcessTicks appends to it and trims it.
    /// </summary>
    public List<Tick> GetTickBuffer() =>
        LazyInitializer.EnsureInitialized(ref _tickBuffer, ref _tickBufferInitialized, ref _tickBufferLock);

    public double TickSize { get; set; }

    public decimal TickCost { get; set; }

    public int TimeZone { get; set; }

    public string Description => GetContract().Name;

    public string GroupName() => GetContract().Instrument.Group.Name;

    public bool IsRegistered() => _registered;

    public void SetRegistered(bool value) => _registered = value;

    public bool IsDefaultMode() => _defaultMode;

    public void SetDefaultMode(bool value) => _defaultMode = value;

    public double GetTickMultiplier() => _tickMultiplier;

    public void SetTickMultiplier(double value) => _tickMultiplier = value;

    public decimal GetUnitCost() => _unitCost;

    public void SetUnitCost(decimal value) => _unitCost = value;

    public int DefaultScale => GetContract().Instrument.DefaultScale;

    private event Action? CandleUpdated;

    public void AddCandleUpdated(Action handler) => CandleUpdated += handler;

    public void RemoveCandleUpdated(Action handler) => CandleUpdated -= handler;

    private event Action<InstrumentFeed, Security, IDataFeedConnector>? OnSecurityFetched;

    public void AddSecurityResultHandler(Action<InstrumentFeed, Security, IDataFeedConnector> handler) => OnSecurityFetched += handler;

    public void RemoveSecurityResultHandler(Action<InstrumentFeed, Security, IDataFeedConnector> handler) => OnSecurityFetched -= handler;

    public event Action<DateTime, int>? OnIntermediateResult;

    private event Action? FeedInitialized;

    public void AddCandleListener(Action handler) => FeedInitialized += handler;

    public void RemoveCandleListener(Action handler) => FeedInitialized -= handler;

    public event Action<List<Candle>, int>? OnHistoryCandles;

    public event Action<Candle, int>? OnAllPrice;

    public event Action<List<OBVENOMarketDepthEventArgs>>? OnNewDepthData;

    public event Action<List<Tick>>? OnNewTick;

    private event Action<MarketDepth>? DepthReceived;

    public void AddDepthHandler(Action<MarketDepth> handler) => DepthReceived += handler;

    public void RemoveDepthHandler(Action<MarketDepth> handler) => DepthReceived -= handler;

    /// <summary>
    /// Trades and depth levels share one list, so ProcessEntities sees them in arrival order.
    /// </summary>
    public void AddTrade(OBVENO.DataFeedsCore.Trade trade)
    {
        var entities = CachedEntities;
        lock (entities)
            entities.Add(trade);

        _queueProcessor.FlushAsync();
    }

    public void AddMarketDepth(MarketDepth depth)
    {
        var entities = CachedEntities;
        lock (entities)
            entities.Add(depth);

        _queueProcessor.FlushAsync();
    }

    /// <summary>
    /// If any level in the batch has IgnoreLimit set, the whole batch bypasses LimitDom. Otherwise
    /// only the changes LimitDom reports are published, and an empty change set publishes nothing.
    /// </summary>
    public void UpdateDepth(IReadOnlyCollection<MarketDepth> depths)
    {
        IReadOnlyCollection<MarketDepth> changes = depths.Any(d => d.IgnoreLimit) ? depths : LimitDom.Update(depths);
        if (changes.Count == 0)
            return;

        PublishDepth(changes);
    }

    private void PublishDepth(IReadOnlyCollection<MarketDepth> depths)
    {
        // Levels whose price in ticks would not fit an int are dropped; with TickSize 0.25 the cap
        // is 2147483647 × 0.25 = 536870911.75.
        var maxPrice = int.MaxValue * (decimal)TickSize;
        var args = depths
            .Where(d => d.Price <= maxPrice)
            .Select(CreateDepthArgs)
            .ToArray();
        EnqueueDepth(args);
    }

    /// <summary>
    /// Price becomes an int tick count for the given TickSize; every side other than Ask is mapped
    /// to Bid.
    /// </summary>
    private OBVENOMarketDepthEventArgs CreateDepthArgs(MarketDepth depth)
    {
        return new OBVENOMarketDepthEventArgs
        {
            time = depth.Time,
            OrdersCount = depth.OrdersCount,
            price = PriceExtensions.ToTicksInt32(depth.Price, TickSize),
            Volume = depth.Volume,
            type = depth.Type == OBVENO.DataFeedsCore.MarketDataType.Ask
                ? OBVENO.Types.MarketDataType.Ask
                : OBVENO.Types.MarketDataType.Bid
        };
    }

    private void EnqueueDepth(ICollection<OBVENOMarketDepthEventArgs> args)
    {
        var depths = CachedMarketDepths;
        lock (depths)
            depths.AddRange(args);

        _queueProcessor.FlushAsync();
    }

    /// <summary>
    /// Returns false on repeated calls, so handlers are attached only once. The aggregator's ticks
    /// go to CachedTicks for ProcessTicks. ProcessEntities uses the _aggregator field directly, so
    /// this method must have run before trades or depth levels are flushed.
    /// </summary>
    public bool StartFeed()
    {
        if (_feedStarted)
            return false;

        Dom.OnNewDepthData += OnDomDepthData;
        var aggregator = Aggregator;
        aggregator.AddTickHandler(tick =>
        {
            var ticks = CachedTicks;
            lock (ticks)
                ticks.Add(tick);
        });
        aggregator.AddBigTradeOpenedHandler(OnBigTradeOpened);
        aggregator.AddBigTradeUpdatedHandler(OnBigTradeUpdated);
        _feedStarted = true;
        return true;
    }

    /// <summary>
    /// Handler exceptions are logged and not passed back to the caller.
    /// </summary>
    public void RaiseIntermediateResult(DateTime time, int requestId)
    {
        try
        {
            OnIntermediateResult?.Invoke(time, requestId);
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, string.Empty, e, true);
        }
    }

    /// <summary>
    /// Runs under _candleLock so history candle delivery does not interleave with ProcessCandle or
    /// initialization.
    /// </summary>
    public void RaiseHistoryCandles(List<Candle> candles, int requestId)
    {
        lock (_candleLock)
            OnHistoryCandles?.Invoke(candles, requestId);
    }

    /// <summary>
    /// The first call initializes the feed: it records the trade, or with null falls back to
    /// today's UTC date and price 0, then sends cached history requests and marks the feed
    /// initialized. Pending connectors are subscribed and FeedInitialized is raised last. All of
    /// this runs under _candleLock, which UpdateTimeframe also takes, so no request is left in the
    /// cache after the drain. Later calls only record non-null trades.
    /// </summary>
    public void OnTradeReceived(Trade? trade)
    {
        lock (_candleLock)
        {
            if (IsInitialized())
            {
                if (trade != null)
                    UpdateLastPrice(trade);
                return;
            }

            UpdateLastPrice(trade);
            SendCachedRequests();
            SetInitialized(true);
            SubscribePendingConnectors();
            FeedInitialized?.Invoke();
        }
    }

    /// <summary>
    /// Current time and last price move only when the candle is newer than the current time.
    /// Replies with a non-zero requestId go to OnAllPrice only for the Custom interval; other
    /// intervals are logged by nothing and dropped. With requestId 0 the candle is a period
    /// snapshot and is completed as described below.
    /// </summary>
    public void ProcessCandle(Candle candle, int requestId, byte interval)
    {
        if (candle.LastTime > GetCurrentTime())
        {
            SetCurrentTime(candle.LastTime);
            LastPrice = candle.Close;
        }

        var period = (AllPriceInterval)interval;
        lock (_candleLock)
        {
            if (requestId != 0)
            {
                if (period == AllPriceInterval.Custom)
                {
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338557), requestId);
                    OnAllPrice?.Invoke(candle, requestId);
                }

                return;
            }

            // Buffered print ticks newer than the snapshot are applied first, so ticks that
            // arrived while the history request was outstanding are included. For example, a
            // snapshot ending 10:00:05 gets the buffered prints from 10:00:06 onward.
            foreach (var tick in GetTicksForDate(candle.LastTime))
            {
                if (tick.IsPrint)
                    candle.CalculateTick(tick);
            }

            // Reading a period property here sends a new history request if its requested flag was
            // cleared since, for example by OnTradeUpdate.
            if (period == AllPriceInterval.Contract)
            {
                SetContractReady(true);
                Contract.InsertCandle(candle);
                RaiseFixedProfile(Contract, FixedProfilePeriods.Contract);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338442));
            }

            if (period == AllPriceInterval.CurrentMonth)
            {
                SetCurrMonthReady(true);
                CurrMonth.InsertCandle(candle);
                RaiseFixedProfile(CurrMonth, FixedProfilePeriods.CurrentMonth);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338402));
            }

            if (period == AllPriceInterval.CurrentWeek)
            {
                SetCurrWeekReady(true);
                CurrWeek.InsertCandle(candle);
                RaiseFixedProfile(CurrWeek, FixedProfilePeriods.CurrentWeek);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338431));
            }

            if (period == AllPriceInterval.CurrentDay)
            {
                SetTodayReady(true);
                CurrDay.InsertCandle(candle);
                RaiseFixedProfile(CurrDay, FixedProfilePeriods.CurrentDay);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338395));
            }

            if (period == AllPriceInterval.LastDay)
            {
                SetLastDayReady(true);
                LastDay.InsertCandle(candle);
                RaiseFixedProfile(LastDay, FixedProfilePeriods.LastDay);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338614));
            }

            if (period == AllPriceInterval.LastMonth)
            {
                SetLastMonthReady(true);
                LastMonth.InsertCandle(candle);
                RaiseFixedProfile(LastMonth, FixedProfilePeriods.LastMonth);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338574));
            }

            if (period == AllPriceInterval.LastWeek)
            {
                SetLastWeekReady(true);
                LastWeek.InsertCandle(candle);
                RaiseFixedProfile(LastWeek, FixedProfilePeriods.LastWeek);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805338532));
            }

            CandleUpdated?.Invoke();
        }
    }

    /// <summary>
    /// Price is converted to whole ticks by truncation: 4500.60 with TickSize 0.25 gives 18002. A
    /// TickSize of 0 divides by 1. A null trade resets time to today's UTC date and price to 0.
    /// </summary>
    private void UpdateLastPrice(Trade? itrade)
    {
        if (itrade != null)
        {
            SetCurrentTime(itrade.Time);
            LastPrice = (int)(itrade.Price / (TickSize != 0 ? (decimal)TickSize : 1.0m));
            LastTrade = itrade;
            return;
        }

        SetCurrentTime(DateTime.UtcNow.Date);
        LastPrice = 0;
        LastTrade = null;
    }

    /// <summary>
    /// Called only from OnTradeReceived, under _candleLock.
    /// </summary>
    private void SendCachedRequests()
    {
        var source = ResolveExtension.Resolve<HistoryMarketDataSource>(this);
        foreach (var request in _cachedRequestsL)
            source.RequestMarketData2(request);

        _cachedRequestsL.Clear();
    }

    /// <summary>
    /// Only ticks strictly after the time are returned, copied under the buffer lock.
    /// </summary>
    public List<Tick> GetTicksForDate(DateTime time)
    {
        var buffer = GetTickBuffer();
        lock (buffer)
            return buffer.Where(t => t.Time > time).ToList();
    }

    /// <summary>
    /// Without an exchange, sessions are compared by day of month only, so the 5th of one month and
    /// the 5th of the next count as the same session.
    /// </summary>
    public bool IsNewSession(DateTime previous, DateTime current)
    {
        if (Exchange == null)
            return previous.Day != current.Day;

        return Exchange.IsNewSession(previous, current);
    }

    public bool IsNewWeek(DateTime previous, DateTime current)
    {
        if (Exchange == null)
            return TimeHelper.WeekNumber(previous) != TimeHelper.WeekNumber(current);

        return Exchange.IsNewWeek(previous, current);
    }

    public bool IsNewMonth(DateTime previous, DateTime current)
    {
        // Without an exchange, months are compared by month number only, so the same month in two
        // different years counts as the same month.
        if (Exchange == null)
            return previous.Month != current.Month;

        return Exchange.IsNewMonth(previous, current);
    }

    /// <summary>
    /// The default variants ignore the exchange calendar and use plain calendar fields.
    /// </summary>
    public bool IsNewDefaultSession(DateTime previous, DateTime current) => previous.Day != current.Day;

    public bool IsNewDefaultWeek(DateTime previous, DateTime current) => TimeHelper.WeekNumber(previous) != TimeHelper.WeekNumber(current);

    public bool IsNewDefaultMonth(DateTime previous, DateTime current) => previous.Month != current.Month;

    /// <summary>
    /// Entities are processed before ProcessTicks, which drains whatever the aggregator's tick
    /// handler has appended to CachedTicks by then. Exceptions from any step are logged, and the
    /// remaining steps of this pass are skipped.
    /// </summary>
    private void FlushQueue()
    {
        try
        {
            if (IsServerUnavailable())
                return;

            ProcessEntities();
            ProcessBigTradeBatches();
            ProcessTicks();
            ProcessDepth();
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805336683), e, true);
        }
    }

    /// <summary>
    /// If another thread holds the list, this pass leaves the depth data for a later flush. The
    /// copy is taken and the list cleared under the lock, and the DOM calculation runs outside it.
    /// </summary>
    private void ProcessDepth()
    {
        var depths = CachedMarketDepths;
        if (!Monitor.TryEnter(depths))
            return;

        var copy = depths.GetRange(0, depths.Count);
        depths.Clear();
        Monitor.Exit(depths);

        if (copy.Count == 0)
            return;

        Dom.CalculateDepth(copy);
    }

    private void SetBestBidAsk(MarketDepth depth)
    {
        Dom.SetBestBidAsk(CreateDepthArgs(depth));
    }

    /// <summary>
    /// Skipped until initialization. The session check runs only until the first tick that crosses
    /// into a new session, and month and week rollovers are checked only at that point. They
    /// compare against the current time, which ProcessTicks updates only after the batch.
    /// </summary>
    private void ProcessTickCandles(IEnumerable<Tick> ticks)
    {
        if (!IsInitialized())
            return;

        var sessionChecked = false;
        foreach (var tick in ticks)
        {
            if (!sessionChecked && IsNewSession(GetCurrentTime(), tick.Time))
            {
                sessionChecked = true;
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336642), tick.Time);

                // A ready day is kept as the last day. If today was not ready but an old last day
                // is, that last day is discarded and its requested flag cleared, so the next read
                // fetches it again.
                if (IsTodayReady())
                {
                    SetLastDay(CloneCandle(CurrDay));
                    SetLastDayReady(true);
                    _lastDayRequested = true;
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336664), LastDay.Volume);
                }
                else if (IsLastDayReady())
                {
                    SetLastDay(new Candle(0));
                    SetLastDayReady(false);
                    _lastDayRequested = false;
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336631));
                }

                // The new day starts empty and is marked ready, so live ticks build it without a
                // history request.
                SetCurrDay(new Candle(0));
                SetTodayReady(true);
                _currDayRequested = true;

                if (IsNewMonth(GetCurrentTime(), tick.Time))
                {
                    if (IsCurrMonthReady())
                    {
                        SetLastMonth(CloneCandle(CurrMonth));
                        SetLastMonthReady(true);
                        _lastMonthRequested = true;
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336591), LastMonth.Volume);
                    }
                    else if (IsLastMonthReady())
                    {
                        SetLastMonth(new Candle(0));
                        SetLastMonthReady(false);
                        _lastMonthRequested = false;
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336808));
                    }

                    SetCurrMonth(new Candle(0));
                    SetCurrMonthReady(true);
                    _currMonthRequested = true;
                }

                if (IsNewWeek(GetCurrentTime(), tick.Time))
                {
                    if (IsCurrWeekReady())
                    {
                        SetLastWeek(CloneCandle(CurrWeek));
                        SetLastWeekReady(true);
                        _lastWeekRequested = true;
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336774), LastWeek.Volume);
                    }
                    else if (IsLastWeekReady())
                    {
                        SetLastWeek(new Candle(0));
                        SetLastWeekReady(false);
                        _lastWeekRequested = false;
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336738));
                    }

                    SetCurrWeek(new Candle(0));
                    SetCurrWeekReady(true);
                    _currWeekRequested = true;
                }

                CandleUpdated?.Invoke();
            }

            // Ticks go only to candles that already hold their history, except CurrDay, which
            // always receives them; reading CurrDay here can also issue its request.
            if (IsContractReady())
                Contract.CalculateTick(tick);
            if (IsCurrWeekReady())
                CurrWeek.CalculateTick(tick);
            if (IsCurrMonthReady())
                CurrMonth.CalculateTick(tick);
            CurrDay.CalculateTick(tick);
        }
    }

    /// <summary>
    /// Trades outside the exchange's working time are skipped. Depth levels go to DepthReceived
    /// handlers, then to the aggregator, then to the DOM's best bid and ask.
    /// </summary>
    private void ProcessEntities()
    {
        var entities = CachedEntities;
        IEnumerable<IEntity> copy;
        lock (entities)
        {
            if (entities.Count == 0)
                return;

            copy = entities.CopyAndClear();
        }

        foreach (var entity in copy)
        {
            if (entity is OBVENO.DataFeedsCore.Trade trade)
            {
                if (GetContract().Instrument.Exchange.IsWorkingTime(trade.Time, true))
                    _aggregator.ProcessTrade(trade);
            }
            else if (entity is MarketDepth depth)
            {
                DepthReceived?.Invoke(depth);
                _aggregator.ProcessMarketDepth(depth);
                SetBestBidAsk(depth);
            }
        }
    }

    /// <summary>
    /// Blocks the caller, polling every 100 ms, until the feed is initialized. The reply arrives
    /// through ProcessCandle and reaches OnAllPrice only if requestId is non-zero.
    /// </summary>
    public void RequestAllPrices(DateTime from, DateTime to, int requestId)
    {
        while (!IsInitialized())
            Thread.Sleep(100);

        var source = ResolveExtension.Resolve<HistoryMarketDataSource>(this);
        var request = new AllPricesMarketDataRequest
        {
            RequestId = requestId,
            Contract = GetContract(),
            From = from,
            To = to,
            Interval = AllPriceIntervals.Custom
        };
        source.RequestMarketData2(request);
    }

    /// <summary>
    /// Relies on AllPriceInterval and AllPriceIntervals sharing numeric values. RequestId is left
    /// unset, and ProcessCandle sends replies with requestId 0 to the period candles.
    /// </summary>
    private void UpdateTimeframe(AllPriceInterval interval)
    {
        var request = new AllPricesMarketDataRequest
        {
            Contract = GetContract(),
            Interval = (AllPriceIntervals)interval
        };

        lock (_candleLock)
        {
            if (IsInitialized())
            {
                ResolveExtension.Resolve<HistoryMarketDataSource>(this).RequestMarketData2(request);
                return;
            }

            _cachedRequestsL.Add(request);
        }
    }

    private void OnBigTradeUpdated(BigTrade trade)
    {
        if (IsInitialized())
            OnUpdateBigTrade?.Invoke(trade);
    }

    /// <summary>
    /// Live big trades are ignored before initialization. After it, each one is published as a
    /// one-item list and recorded in the session cache and the history store.
    /// </summary>
    private void OnBigTradeOpened(BigTrade trade)
    {
        if (!IsInitialized())
            return;

        OnNewBigTrades?.Invoke(new List<BigTrade> { trade });
        TodayBigTrades.AddBigTrade(trade, TimeZone);
        BigTradeHistory.AddTrade(trade);
    }

    /// <summary>
    /// The unlocked count check is only a quick exit; the copy and clear run under the lock.
    /// Candles are updated before the current time moves to the batch's last tick, because
    /// ProcessTickCandles compares each tick against the previous time.
    /// </summary>
    private void ProcessTicks()
    {
        var ticks = CachedTicks;
        if (ticks.Count == 0)
            return;

        List<Tick> copy;
        lock (ticks)
        {
            copy = ticks.GetRange(0, ticks.Count);
            ticks.Clear();
        }

        try
        {
            ProcessTickCandles(copy);

            if (IsInitialized())
            {
                var stopwatch = StopwatchHelper.StartNew();
                // Handlers receive only print ticks; a call longer than 5 seconds is logged
                // through FloodProtector.
                OnNewTick?.Invoke(copy.Where(t => t.IsPrint).ToList());
                stopwatch.Stop();
                var elapsed = stopwatch.Elapsed;
                if (elapsed.TotalSeconds > 5)
                {
                    FloodProtector.NoFlood(this,
                        () => LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805338218) + elapsed + EmbeddedStringLoader.Lookup(1805338185)),
                        null);
                }
            }

            var buffer = GetTickBuffer();
            lock (buffer)
            {
                buffer.AddRange(copy);
                // Once the buffer passes 1000 ticks it is cut back to the newest 500: with 1003
                // ticks, 503 are removed.
                var excess = buffer.Count - 500;
                if (buffer.Count > 1000 && excess > 0)
                    buffer.RemoveRange(0, excess);
            }

            if (copy.Count != 0)
            {
                SetCurrentTime(copy[copy.Count - 1].Time);
                LastPrice = copy[copy.Count - 1].Price;
            }
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805336763), e, true);
        }
    }

    private Dictionary<SecurityFilter, IDataFeedConnector> SecurityFilters =>
        LazyInitializer.EnsureInitialized(ref _securityFilters, ref _securityFiltersInitialized, ref _securityFiltersLock);

    public SyncDictionary<IDataFeedConnector, Security> GetSecurityDictionary() =>
        LazyInitializer.EnsureInitialized(ref _securities, ref _securitiesInitialized, ref _securitiesLock);

    private List<IDataFeedConnector> PendingConnectors =>
        LazyInitializer.EnsureInitialized(ref _pendingConnectors, ref _pendingConnectorsInitialized, ref _pendingConnectorsLock);

    /// <summary>
    /// Before initialization the connector is queued and subscribed by SubscribePendingConnectors;
    /// after it, it is subscribed at once.
    /// </summary>
    public void RegisterConnector(IDataFeedConnector connector)
    {
        if (!IsInitialized())
        {
            var connectors = PendingConnectors;
            lock (connectors)
                connectors.Add(connector);
        }
        else
        {
            SubscribeConnector(connector);
        }
    }

    private void SubscribePendingConnectors()
    {
        var connectors = PendingConnectors;
        lock (connectors)
        {
            foreach (var connector in connectors)
                SubscribeConnector(connector);
        }
    }

    /// <summary>
    /// Skips contracts that expired more than five days ago in local time; Year 1 means no
    /// expiration. Skips disconnected connectors too. A known connector is resubscribed only when
    /// its Security is set, and a null entry means the lookup is still pending or was stopped. The
    /// null placeholder is written before the market-type and feature checks, so a connector
    /// rejected by them stays recorded and returns early on later calls.
    /// </summary>
    private void SubscribeConnector(IDataFeedConnector connector)
    {
        var expiration = GetExpirationDate();
        if (expiration.Year != 1 && GetExpirationDate() < DateTime.Now.AddDays(-5))
            return;

        if (!connector.IsConnected)
            return;

        if (GetSecurityDictionary().ContainsKey(connector))
        {
            if (GetSecurityDictionary()[connector] != null)
                ThreadPool.QueueUserWorkItem(_ => connector.SubscribeToMarketData(GetSecurityDictionary()[connector], SubscriptionType.All));
            return;
        }

        GetSecurityDictionary().Add(connector, null);

        switch (Type)
        {
            case SymbolType.USFutures:
                if (!connector.IsSupportedAmericanFutures)
                    return;
                break;
            case SymbolType.USStocks:
                if (!connector.IsSupportedAmericanStocks)
                    return;
                break;
            case SymbolType.RUSFutures:
            case SymbolType.RUSStocks:
            case SymbolType.RUSCurrency:
            case SymbolType.MoexOption:
                if (!connector.IsSupportedRussianMarket)
                    return;
                break;
            case SymbolType.Bitcoins:
            case SymbolType.CryptoFutures:
                if (!connector.IsSupportedCrypto)
                    return;
                break;
        }

        // Replay connectors skip the account feature check for the contract type.
        if (connector is not IReplayDataConnector
            && !ResolveExtension.Resolve<IAccountInfoProvider>(this).CheckFeature(StringExtensions.ToInvariantString(GetContract().Type)))
        {
            ResolveExtension.Resolve<IDialogService2>(this).ShowConfirmation(
                $"{Name}{EmbeddedStringLoader.Lookup(1805336727)}{connector}{EmbeddedStringLoader.Lookup(1805338434)}",
                Strings.InstrumentLicenseExpired, true, null);
            return;
        }

        // The filter object is the key that links the asynchronous search result back to this
        // connector.
        var filter = InstrumentExtensions2.CreateSecurityFilter(this, connector);
        var filters = SecurityFilters;
        lock (filters)
            filters.Add(filter, connector);

        connector.SearchSecuritiesResult += OnSearchSecuritiesResult;
        // Results for a Security claimed by another feed, or not claimed by any feed, are ignored.
        // An error that comes with a null Security is shown by every feed whose handler is
        // attached.
        connector.RegisterSecurityResult += (security, error) =>
        {
            if (security != null && InstrumentUsages.ContainsKey(security) && InstrumentUsages[security] != this)
                return;

            if (security != null && !InstrumentUsages.ContainsKey(security))
                return;

            if (error != null)
            {
                LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805336953), error.Message);
                ResolveExtension.Resolve<IDialogService2>(this).ShowConfirmation(EmbeddedStringLoader.Lookup(1805336927), error.Message, true, null);
            }
        };

        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336732), filter);
        connector.SearchSecurities(filter);
    }

    /// <summary>
    /// The connector's search event is shared, so results for filters that are not one of this
    /// feed's keys, matched by reference, are ignored. No match or several matches shows a message
    /// and completes the pending lookup with null. Exactly one match binds the Security unless one
    /// is already stored, in which case the stored one is reported again.
    /// </summary>
    private void OnSearchSecuritiesResult(SecurityFilter filter, Exception error, IEnumerable<Security> securities)
    {
        try
        {
            IDataFeedConnector connector;
            var filters = SecurityFilters;
            lock (filters)
            {
                var key = filters.Keys.FirstOrDefault(f => ReferenceEquals(f, filter));
                if (key == null)
                    return;

                connector = filters[key];
            }

            if (error == null)
            {
                if (!securities.Any())
                {
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336889));
                    ResolveExtension.Resolve<IDialogService2>(this).ShowConfirmation(
                        $"{Name}{EmbeddedStringLoader.Lookup(1805336727)}{connector}{EmbeddedStringLoader.Lookup(1805338434)}",
                        EmbeddedStringLoader.Lookup(1805337071), true, null);
                }
                else if (securities.Count() > 1)
                {
                    foreach (var security in securities)
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805337039), security.Instrument, security.Exchange);

                    ResolveExtension.Resolve<IDialogService2>(this).ShowConfirmation(
                        $"{Name}{EmbeddedStringLoader.Lookup(1805336727)}{connector}{EmbeddedStringLoader.Lookup(1805338434)}",
                        EmbeddedStringLoader.Lookup(1805336970), true, null);
                }
                else
                {
                    if (GetSecurityDictionary()[connector] != null)
                    {
                        NotifySecurityFetched(GetSecurityDictionary()[connector], connector);
                        return;
                    }

                    var security = securities.First();
                    // For crypto, the Security's tick size is replaced by the contract's TickSize.
                    if (IsCrypto)
                        security.TickSize = (decimal)TickSize;

                    lock (InstrumentUsages)
                    {
                        if (!InstrumentUsages.ContainsKey(security))
                            InstrumentUsages.Add(security, this);
                    }

                    GetSecurityDictionary()[connector] = security;
                    LoggerHelper.LogInfo(this, filter.ToString());
                    ResolveExtension.Resolve<IDataFeedHost>(this).BindSecurity(this, security);
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805337197), security);
                    // Market data subscription runs on the thread pool, so this handler does not
                    // wait for it.
                    ThreadPool.QueueUserWorkItem(_ => connector.SubscribeToMarketData(security, SubscriptionType.All));
                    NotifySecurityFetched(GetSecurityDictionary()[connector], connector);
                    return;
                }
            }
            else
            {
                ResolveExtension.Resolve<IDialogService2>(this).ShowConfirmation(
                    $"{Name}{EmbeddedStringLoader.Lookup(1805336727)}{connector}{EmbeddedStringLoader.Lookup(1805338434)}",
                    error.Message, true, null);
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805337123), error, true);
            }

            OnSecurityFetchError(connector);
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805337123), e, true);
        }
    }

    /// <summary>
    /// Returns the instrument feed by its active DataFeed Security
    /// </summary>
    /// <param name="security"></param>
    /// <returns>Instrument feed instance (null if subscription doesn't exist)</returns>
    public static InstrumentFeed? GetInstrumentFor(Security security)
    {
        lock (InstrumentUsages)
        {
            if (InstrumentUsages.ContainsKey(security))
                return InstrumentUsages[security];
        }

        return null;
    }

    private event Action<Candle, FixedProfilePeriods>? FixedProfileCalculated;

    public void AddFixedProfileHandler(Action<Candle, FixedProfilePeriods> handler) => FixedProfileCalculated += handler;

    public void RemoveFixedProfileHandler(Action<Candle, FixedProfilePeriods> handler) => FixedProfileCalculated -= handler;

    /// <summary>
    /// A ready period is raised at once with its current candle. Otherwise reading the property
    /// issues the history request, and ProcessCandle raises the profile when the data arrives.
    /// Unknown periods throw.
    /// </summary>
    public void RequestFixedProfile(FixedProfileRequest request)
    {
        switch (request.Period)
        {
            case FixedProfilePeriods.CurrentDay:
                if (IsTodayReady())
                {
                    RaiseFixedProfile(CurrDay, FixedProfilePeriods.CurrentDay);
                    return;
                }

                _ = CurrDay;
                return;
            case FixedProfilePeriods.LastDay:
                if (IsLastDayReady())
                {
                    RaiseFixedProfile(LastDay, FixedProfilePeriods.LastDay);
                    return;
                }

                _ = LastDay;
                return;
            case FixedProfilePeriods.CurrentWeek:
                if (IsCurrWeekReady())
                {
                    RaiseFixedProfile(CurrWeek, FixedProfilePeriods.CurrentWeek);
                    return;
                }

                _ = CurrWeek;
                return;
            case FixedProfilePeriods.LastWeek:
                if (IsLastWeekReady())
                {
                    RaiseFixedProfile(LastWeek, FixedProfilePeriods.LastWeek);
                    return;
                }

                _ = LastWeek;
                return;
            case FixedProfilePeriods.CurrentMonth:
                if (IsCurrMonthReady())
                {
                    RaiseFixedProfile(CurrMonth, FixedProfilePeriods.CurrentMonth);
                    return;
                }

                _ = CurrMonth;
                return;
            case FixedProfilePeriods.LastMonth:
                if (IsLastMonthReady())
                {
                    RaiseFixedProfile(LastMonth, FixedProfilePeriods.LastMonth);
                    return;
                }

                _ = LastMonth;
                return;
            case FixedProfilePeriods.Contract:
                if (IsContractReady())
                {
                    RaiseFixedProfile(Contract, FixedProfilePeriods.Contract);
                    return;
                }

                _ = Contract;
                return;
        }

        throw new ArgumentOutOfRangeException();
    }

    private void RaiseFixedProfile(Candle candle, FixedProfilePeriods period)
    {
        FixedProfileCalculated?.Invoke(candle, period);
    }

    /// <summary>
    /// Builds a separate Candle by inserting the source into an empty one; the rolled period then
    /// gets a fresh Candle of its own.
    /// </summary>
    private Candle CloneCandle(Candle candle)
    {
        var copy = new Candle(0);
        copy.InsertCandle(candle);
        return copy;
    }

    /// <summary>
    /// Crypto maps to Bitcoins; an unlisted contract type throws ArgumentOutOfRangeException.
    /// </summary>
    private static SymbolType ConvertSymbolType(Contract contract)
    {
        return contract.Type switch
        {
            InstrumentTypes.Unknown => SymbolType.Unknown,
            InstrumentTypes.UsFutures => SymbolType.USFutures,
            InstrumentTypes.UsStocks => SymbolType.USStocks,
            InstrumentTypes.RusFutures => SymbolType.RUSFutures,
            InstrumentTypes.RusStocks => SymbolType.RUSStocks,
            InstrumentTypes.RusCurrency => SymbolType.RUSCurrency,
            InstrumentTypes.Forex => SymbolType.Forex,
            InstrumentTypes.Crypto => SymbolType.Bitcoins,
            InstrumentTypes.CryptoFutures => SymbolType.CryptoFutures,
            InstrumentTypes.Option => SymbolType.Option,
            InstrumentTypes.Indexes => SymbolType.Indexes,
            InstrumentTypes.MoexOption => SymbolType.MoexOption,
            _ => throw new ArgumentOutOfRangeException(EmbeddedStringLoader.Lookup(1805321271), contract.Type, null)
        };
    }

    /// <summary>
    /// Replaces a few exchange codes with display codes from embedded strings; any other code is
    /// returned unchanged.
    /// </summary>
    private static string MapExchangeCode(string code)
    {
        if (code == EmbeddedStringLoader.Lookup(1805350827))
            return EmbeddedStringLoader.Lookup(1805350853);
        if (code == EmbeddedStringLoader.Lookup(1805350804))
            return EmbeddedStringLoader.Lookup(1805350833);
        if (code == EmbeddedStringLoader.Lookup(1805348985))
            return EmbeddedStringLoader.Lookup(1805348960);
        if (code == EmbeddedStringLoader.Lookup(1805348902))
            return EmbeddedStringLoader.Lookup(1805348933);
        if (code == EmbeddedStringLoader.Lookup(1805337115) || code == EmbeddedStringLoader.Lookup(1805337313))
            return EmbeddedStringLoader.Lookup(1805332268);

        return code;
    }

    #region Logger
    public Guid LoggerId { get; set; }

    /// <summary>
    /// Always reports the contract code; assignments are ignored.
    /// </summary>
    public string LoggerName { get => Name; set { } }

    public LoggingLevel LoggingLevel { get; set; }

    public ILoggerSource? ParentLoggerSource { get; set; }

    public ICachedCollection<ILoggerSource> ChildLoggerSources { get; private set; }

    public event Action? LoggerSettingsChanged;
    #endregion Logger

    #region TLS limits updates

    private event Action<InstrumentFeed, TPlusLimits?>? TPlusLimitChanged;

    public void AddTPlusLimitHandler(Action<InstrumentFeed, TPlusLimits?> handler) => TPlusLimitChanged += handler;

    public void RemoveTPlusLimitHandler(Action<InstrumentFeed, TPlusLimits?> handler) => TPlusLimitChanged -= handler;

    private TPlusLimits? _tplusLimit;

    public TPlusLimits? TPlusLimit
    {
        get => _tplusLimit;
        // Handlers are raised only when the value actually changes.
        set
        {
            if (_tplusLimit == value)
                return;

            _tplusLimit = value;
            TPlusLimitChanged?.Invoke(this, value);
        }
    }

    #endregion

    /// <summary>
    /// Ignored before StartFeed. Clears every ready and requested flag and nulls the period
    /// candles, so the next reads build placeholders and request history again. Buffers and
    /// big-trade stores are emptied only if they already exist, because the fields are read
    /// directly. _initialized stays true, so the new requests are sent at once instead of being
    /// cached.
    /// </summary>
    public void OnTradeUpdate(Trade? trade)
    {
        if (!_feedStarted)
            return;

        UpdateLastPrice(trade);
        SetTodayReady(false);
        _currDayRequested = false;
        SetCurrWeekReady(false);
        _currWeekRequested = false;
        SetCurrMonthReady(false);
        _currMonthRequested = false;
        SetContractReady(false);
        _contractRequested = false;
        SetLastDayReady(false);
        _lastDayRequested = false;
        SetLastWeekReady(false);
        _lastWeekRequested = false;
        SetLastMonthReady(false);
        _lastMonthRequested = false;
        SetCurrDay(null);
        SetLastDay(null);
        SetCurrWeek(null);
        SetLastWeek(null);
        SetCurrMonth(null);
        SetLastMonth(null);
        Contract = null;
        InitialClearing(_cachedEntities);
        InitialClearing(_tickBuffer);
        InitialClearing(_cachedTicks);
        InitialClearing(_cachedMarketDepths);
        _bigTradeHistory?.Clear5();
        _aggregator?.Reset();
        _bigTradeSlots?.Clear4();
        _todayBigTrades?.Clear3();
        lock (_syncRoot)
        {
            _bigTradeBatches?.Clear();
        }
        PurgeMarketDepth();
    }

    /// <summary>
    /// Every level held by LimitDom is republished with volume 0 so DOM consumers drop it, and then
    /// both DOM managers are cleared.
    /// </summary>
    private void PurgeMarketDepth()
    {
        if (_limitDom == null)
            return;

        var each = _limitDom.All.ToArray();
        foreach (var level in each)
            level.Volume = 0;

        PublishDepth(each);

        _limitDom.Clear();
        _dom.Clear();
    }

    /// <summary>
    /// Lists never created are skipped; the list itself is locked, as its other users do.
    /// </summary>
    private static void InitialClearing<T>(List<T>? list)
    {
        if (list == null)
            return;

        Monitor.Enter(list);
        try
        {
            list.Clear();
        }
        finally
        {
            Monitor.Exit(list);
        }
    }

    private void OnDomDepthData(List<OBVENOMarketDepthEventArgs> depth)
    {
        OnNewDepthData?.Invoke(depth);
    }

    /// <summary>
    /// Big trades of the current session. blockId -1 means no history request yet. isFinalized is
    /// set once a non-empty history reply has been merged, and pendingIds lists requests waiting
    /// for that reply.
    /// </summary>
    private sealed class BigTradeCache
    {
        public bool isFinalized;
        private readonly List<BigTrade> tradeBuffer = new List<BigTrade>();
        public readonly object syncLock = new object();
        public int blockId = -1;
        private List<int> pendingIds = new List<int>();

        public List<int> GetBlockIds() => pendingIds;

        public void SetBlockIds(List<int> ids) => pendingIds = ids;

        public List<BigTrade> GetTradesSnapshot()
        {
            lock (syncLock)
                return tradeBuffer.GetRange(0, tradeBuffer.Count);
        }

        /// <summary>
        /// The day of each trade is taken after shifting back by timeZone hours, and a new day
        /// clears the buffer. With timeZone 3, a last trade at 02:30 on day D falls on day D-1
        /// (23:30), and a new trade at 03:10 on day D falls on day D (00:10), so the buffer is
        /// cleared.
        /// </summary>
        public void AddBigTrade(BigTrade trade, int timeZone)
        {
            lock (syncLock)
            {
                if (tradeBuffer.Count > 0)
                {
                    var lastDate = tradeBuffer[tradeBuffer.Count - 1].Time.AddHours(-timeZone).Date;
                    if (lastDate != trade.Time.AddHours(-timeZone).Date)
                        tradeBuffer.Clear();
                }

                tradeBuffer.Add(trade);
            }
        }

        /// <summary>
        /// Merges the history reply once: live trades inside the reply's first-to-last time span
        /// are removed, so they are not held twice, and the reply is appended. An empty reply is
        /// ignored and does not finalize the cache.
        /// </summary>
        public void AddBigTrade(List<BigTrade> trades)
        {
            lock (syncLock)
            {
                if (isFinalized)
                    return;

                if (trades.Count != 0)
                {
                    var firstTime = trades[0].Time;
                    var lastTime = trades[trades.Count - 1].Time;
                    tradeBuffer.RemoveAll(t => t.Time >= firstTime && t.Time <= lastTime);
                    tradeBuffer.AddRange(trades);
                    isFinalized = true;
                }
            }
        }

        public void Clear3()
        {
            lock (syncLock)
                tradeBuffer.Clear();
        }
    }

    private sealed class BigTradeBatch
    {
        private readonly int requestIdValue;
        private readonly List<BigTrade> batchTrades;

        public BigTradeBatch(int requestId, List<BigTrade> trades)
        {
            requestIdValue = requestId;
            // A null trade list is rejected with ArgumentNullException.
            batchTrades = trades ?? throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338140));
        }

        public int GetBlockId() => requestIdValue;

        public List<BigTrade> GetTrades() => batchTrades;
    }

    /// <summary>
    /// Finished-session slots: FindBlock matches an exact session start, and MarkBlock matches the
    /// request id that created the slot. Both take the first match.
    /// </summary>
    private sealed class BigTradeIndex
    {
        private readonly List<BigTradeSlot> slots = new List<BigTradeSlot>();
        private readonly object slotLock = new object();

        public BigTradeSlot? FindBlock(DateTime time)
        {
            lock (slotLock)
                return slots.FirstOrDefault(s => s.Time == time);
        }

        public void AddBlock(int id, DateTime time)
        {
            lock (slotLock)
                slots.Add(new BigTradeSlot { Id = id, Time = time });
        }

        public BigTradeSlot? MarkBlock(int id, List<BigTrade> trades)
        {
            lock (slotLock)
            {
                var slot = slots.FirstOrDefault(s => s.Id == id);
                if (slot != null)
                {
                    // The slot keeps the reply list itself; later requesters are queued this same
                    // list.
                    slot.bigTrades = trades;
                    slot.SetUsed(true);
                }

                return slot;
            }
        }

        public void Clear4()
        {
            lock (slotLock)
                slots.Clear();
        }

        internal sealed class BigTradeSlot
        {
            private bool slotFlag;
            public List<BigTrade> bigTrades = new List<BigTrade>();
            private List<int> slotIds = new List<int>();

            public int Id { get; set; }

            public DateTime Time { get; set; }

            public bool IsUsed() => slotFlag;

            public void SetUsed(bool value) => slotFlag = value;

            public List<int> GetBlockIds() => slotIds;

            public void SetBlockIds(List<int> ids) => slotIds = ids;
        }
    }

    /// <summary>
    /// Live big trades in arrival order; lastTime is the time of the oldest trade still kept,
    /// DateTime.MinValue until the first add.
    /// </summary>
    private sealed class BigTradeStore
    {
        private readonly List<BigTrade> bigTradeList = new List<BigTrade>();
        private readonly object listLock = new object();
        public DateTime lastTime;

        /// <summary>
        /// Minimum volume is inclusive and maximum exclusive, with 0 meaning no maximum. With min
        /// 10 and max 50, a trade of 10 is kept and one of 50 is dropped.
        /// </summary>
        public List<BigTrade> GetBigTradesByPrice(DateTime from, decimal minVolume, decimal maxVolume)
        {
            lock (listLock)
            {
                return bigTradeList
                    .Where(t => t.Time >= from
                                && t.CumulativeVol >= minVolume
                                && (t.CumulativeVol < maxVolume || maxVolume == 0))
                    .ToList();
            }
        }

        public List<BigTrade> GetBigTradesByPrice(DateTime from, DateTime to, decimal minVolume, decimal maxVolume)
        {
            lock (listLock)
            {
                return bigTradeList
                    .Where(t => t.Time >= from
                                && t.Time <= to
                                && t.CumulativeVol >= minVolume
                                && (t.CumulativeVol < maxVolume || maxVolume == 0))
                    .ToList();
            }
        }

        public void AddTrade(BigTrade trade)
        {
            lock (listLock)
            {
                bigTradeList.Add(trade);
                // Past 10000 entries the list is cut back to the newest 5000: with 10001 entries,
                // 5001 are removed. lastTime then follows the oldest remaining trade.
                var excess = bigTradeList.Count - 5000;
                if (bigTradeList.Count > 10000 && excess > 0)
                    bigTradeList.RemoveRange(0, excess);

                if (bigTradeList.Count != 0)
                    lastTime = bigTradeList[0].Time;
            }
        }

        public void Clear5()
        {
            lock (listLock)
                bigTradeList.Clear();
        }
    }
}
