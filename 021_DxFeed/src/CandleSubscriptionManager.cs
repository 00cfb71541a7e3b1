/*
 * Lets requests that DxFeedEqualityComparer treats as equal share one native dxFeed candle
 * subscription. The first such request builds the candle symbols and opens the subscription. Later
 * equal requests join that bundle and get a replay of recently buffered candles. Listener events
 * drain into the bundle's queue, skipping remove-flagged candles, and each candle goes to every
 * attached request through the connector. Unsubscribing detaches one request and disposes the
 * native subscription once none remain. SetNativeConnection must be called before
 * SubscribeCandles, and passing a different connection object drops all bundles.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;

using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.DxFeed;

using Utils.Common.Logging;

using com.dxfeed.native;
using com.dxfeed.api;
using com.dxfeed.api.candle;
using com.dxfeed.api.events;

internal sealed partial class CandleSubscriptionManager : BaseLoggerSource
{
    #region Fields

    /// <summary>
    /// Supplies the feed list and the AlignToSession flag used to build candle symbols, and
    /// receives every CandleUpdate through EnqueueMarketEvent.
    /// </summary>
    private readonly DxFeedConnector _connector;

    /// <summary>
    /// Stays null until SetNativeConnection is called; SubscribeCandles throws
    /// InvalidOperationException while it is null.
    /// </summary>
    private NativeConnection _connection;

    /// <summary>
    /// Keyed by DxFeedEqualityComparer, so requests that comparer treats as equal land in one
    /// bundle; the dictionary itself is the lock for every lookup, insert, clear and removal.
    /// </summary>
    private readonly Dictionary<OuterCandlesRequest, CandleSubscription> _bundledSubscriptions
        = new(OuterCandlesRequest.DxFeedEqualityComparer);
    #endregion

    #region Constructor

    public CandleSubscriptionManager(DxFeedConnector connector) => _connector = connector;

    #endregion

    /// <summary>
    /// A native subscription shared by several requests: its listener, the requests currently
    /// attached, and every non-removed candle delivered so far. The queue and the request list are
    /// guarded by the lock returned from GetSyncLock.
    /// </summary>
    private sealed class CandleSubscription
    {
        private CandleListener _listener;
        private IDxSubscription _subscription;
        private List<OuterCandlesRequest> _requests;
        private readonly Queue<IDxCandle> _queue = new();
        private readonly object _lock = new();

        public CandleListener GetListener()
        {
            return _listener;
        }

        public void SetListener(CandleListener listener)
        {
            _listener = listener;
        }

        public IDxSubscription GetSubscription()
        {
            return _subscription;
        }

        public void SetSubscription(IDxSubscription subscription)
        {
            _subscription = subscription;
        }

        public List<OuterCandlesRequest> GetRequests()
        {
            return _requests;
        }

        public void SetRequests(List<OuterCandlesRequest> requests)
        {
            _requests = requests;
        }

        public Queue<IDxCandle> GetCandleQueue()
        {
            return _queue;
        }

        public object GetSyncLock()
        {
            return _lock;
        }
    }

    #region Public methods

    public void SetNativeConnection(NativeConnection nativeConnection)
    {
        // Если новое подключение не равно предыдущему, следует удалить все подписки
        if (!ReferenceEquals(_connection, nativeConnection))
        {
            // The comparison is by reference, so passing the same instance again keeps the
            // bundles, while any other object, null included, drops them; the count is logged
            // before the clear, so it shows how many bundles were dropped.
            LoggerHelper.LogDebug(this, $"Candles pool was cleared {System.Environment.NewLine} Count: {_bundledSubscriptions.Count}");

            lock (_bundledSubscriptions)
                _bundledSubscriptions.Clear();
        }

        _connection = nativeConnection;
    }

    /// <summary>
    /// Attaches the request to a matching bundle if there is one; otherwise it builds candle
    /// symbols and opens a new native subscription.
    /// </summary>
    public void SubscribeCandles(OuterCandlesRequest request)
    {
        if (request is null)
            throw new ArgumentNullException(nameof(request));

        if (_connection is null)
            throw new InvalidOperationException("connection is null");

        LoggerHelper.LogDebug(this, "Going to subscribe candles {Request}", request);

        if (TryGetBundledSubscription(request, out var bundledSubscriptions))
        {
            // Запрашиваемый период, данные по которому уже запрошены
            lock (bundledSubscriptions.GetSyncLock())
            {
                // A late joiner gets only buffered candles whose Time is later than one minute
                // ago. Replay and Add run under the same bundle lock that the event handler uses,
                // so a candle arriving meanwhile reaches this request exactly once, either by
                // replay or by fan-out.
                var minTime = DateTime.UtcNow.AddMinutes(-1);

                foreach (var candle in bundledSubscriptions.GetCandleQueue().Where(bar => bar.Time > minTime))
                    _connector.EnqueueMarketEvent(new CandleUpdate(request, candle));

                bundledSubscriptions.GetRequests().Add(request);
            }

            LoggerHelper.LogDebug(this, "Candles queue was got {Request}", request);

            return;
        }

        // A settlement code found among the connector's feeds selects that exchange attribute;
        // without one the default exchange is used.
        var settlementCode = ProfileExtensions.GetSettlementCode(request.Security, _connector.AvailableFeeds);

        ICandleSymbolAttribute exchange = settlementCode.HasValue
            ? CandleSymbolAttributes.Exchange.NewExchange(settlementCode.Value)
            : CandleSymbolAttributes.Exchange.DEFAULT;

        var period = ProfileExtensions.ToCandlePeriod(request);
        var price = CandleSymbolAttributes.Price.DEFAULT;
        var session = CandleSymbolAttributes.Session.DEFAULT;

        ICandleSymbolAttribute alignment = _connector.AlignToSession
            ? CandleSymbolAttributes.Alignment.SESSION
            : CandleSymbolAttributes.Alignment.DEFAULT;

        // Only the aggregated symbol below carries this price level.
        var priceLevel = CandlePriceLevel.ValueOf((double)request.PriceLevel);

        var candleSymbol = CandleSymbol.ValueOf(request.Security.ConnectorId, exchange, period, price, session, alignment);
        var aggregatedCandleSymbol = CandleSymbol.ValueOf(request.Security.ConnectorId, exchange, period, price, session, alignment, priceLevel);

        // One listener per bundle; its CandlesReceived event is handled by
        // OnDxFeedCandleEventReceived.
        var listener = new CandleListener(request);

        listener.CandlesReceived += OnDxFeedCandleEventReceived;

        // Sets how far back history starts: minute candles look back one period, any other type
        // one minute. For example, a 5-minute request subscribes from now minus 5 minutes.
        var listenTime = DateTime.UtcNow - (request.CandleType == CandleTypes.Minutes
            ? TimeSpan.FromMinutes((double)request.Period)
            : TimeSpan.FromMinutes(1));

        var subscription = _connection.CreateSubscription(listenTime, listener);

        var newBundledSubscription = new CandleSubscription();
        newBundledSubscription.SetRequests(new List<OuterCandlesRequest> { request });
        newBundledSubscription.SetSubscription(subscription);
        newBundledSubscription.SetListener(listener);

        // The bundle is registered before any symbol is added, so candles that arrive once
        // AddSymbol runs already find it in the map. The key is a Clone of the request, not the
        // caller's instance.
        lock (_bundledSubscriptions)
            _bundledSubscriptions.Add(request.Clone(), newBundledSubscription);

        subscription.AddSymbol(candleSymbol);

        LoggerHelper.LogDebug(this, "Symbol was subscribed {Candle} {Request}", candleSymbol, request);

        // Both symbols share one subscription and listener, so plain and aggregated candles go
        // into the same bundle queue.
        if (request.AggregatedCandles)
        {
            subscription.AddSymbol(aggregatedCandleSymbol);

            LoggerHelper.LogDebug(this, "Symbol was subscribed {Candle} {Request}", aggregatedCandleSymbol, request);
        }

        LoggerHelper.LogDebug(this, "Candles query was created {Request}", request);
    }

    /// <summary>
    /// Drains the listener's queue one candle at a time, taking the bundle lock for each candle. If
    /// the bundle has already left the map, it returns at once, leaving the queue undrained and
    /// sending nothing.
    /// </summary>
    private void OnDxFeedCandleEventReceived(OuterCandlesRequest request, ConcurrentQueue<IDxCandle> queue)
    {
        if (!TryGetBundledSubscription(request, out var bundledSubscriptions))
            return;

        while (queue.TryDequeue(out var candle))
        {
            // Candles flagged RemoveEvent are neither buffered nor forwarded.
            if ((candle.EventFlags & EventFlag.RemoveEvent) == EventFlag.RemoveEvent)
                continue;

            lock (bundledSubscriptions.GetSyncLock())
            {
                // Each candle is buffered for later replay, then sent once per attached request,
                // so three attached requests turn one candle into three updates.
                bundledSubscriptions.GetCandleQueue().Enqueue(candle);

                foreach (var subsequentRequest in bundledSubscriptions.GetRequests()) // отдача свечей по подпискам
                {
                    _connector.EnqueueMarketEvent(new CandleUpdate(subsequentRequest, candle));
                }
            }
        }
    }

    /// <summary>
    /// Detaches one request; the bundle and its native subscription are torn down only when its
    /// request list becomes empty.
    /// </summary>
    public void UnsubscribeCandles(OuterCandlesRequest request)
    {
        LoggerHelper.LogDebug(this, "Unsubscribe candles {Request}", request);

        if (!TryGetBundledSubscription(request, out var bundledSubscriptions))
        {
            LoggerHelper.LogDebug(this, "Unsubscription was not applied {Request}", request);

            return;
        }

        // List.Remove uses the request type's own equality, not the map comparer, and removes at
        // most one entry; a request with no match leaves the list unchanged.
        lock (bundledSubscriptions.GetSyncLock())
            bundledSubscriptions.GetRequests().Remove(request);

        if (bundledSubscriptions.GetRequests().Count == 0)
        {
            // The map entry goes before the native subscription is disposed, so later lookups no
            // longer find this bundle.
            lock (_bundledSubscriptions)
                _bundledSubscriptions.Remove(request);
            bundledSubscriptions.GetSubscription().Dispose();
        }
    }

    #endregion

    /// <summary>
    /// Returns false when no request equal under the map comparer is registered.
    /// </summary>
    private bool TryGetBundledSubscription(OuterCandlesRequest request, out CandleSubscription subscription)
    {
        lock (_bundledSubscriptions)
            return _bundledSubscriptions.TryGetValue(request, out subscription);
    }

    private sealed partial class CandleListener : IDxCandleListener, IDxCandleSnapshotListener
    {
        private readonly OuterCandlesRequest _request;
        private readonly ConcurrentQueue<IDxCandle> _bars = new();

        public CandleListener(OuterCandlesRequest request) => _request = request;

        private ConcurrentQueue<IDxCandle> Bars => _bars;

        public event Action<OuterCandlesRequest, ConcurrentQueue<IDxCandle>> CandlesReceived;

        /// <summary>
        /// This listener does not handle snapshot buffers; a call here throws
        /// NotSupportedException.
        /// </summary>
        public void OnCandleSnapshot<TB, TE>(TB eventBuf) where TB : IDxEventBuf<TE> where TE : IDxCandle
        {
            throw new NotSupportedException();
        }
    }
}
