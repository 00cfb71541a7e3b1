/*
 * Serves historical market data requests from local storage where it can and forwards only the
 * missing time ranges to an inner history provider, whose events it intercepts.
 * OnRequestMarketData picks a per-type request state; DownloadData splits the period into exchange
 * sessions, marks sessions already in storage, and sends the rest as cloned sub-requests. Each
 * sub-request is mapped back to its state in _registeredRequests, so incoming data, progress and
 * end events are routed to the right state and reported under the caller's original request. When
 * no sub-request is outstanding, the state is handed to the queue, and Process merges cached and
 * downloaded data and raises EndData. A queue heartbeat prunes stored non-crypto data older than
 * the account's storage period.
 */
namespace BRARIVIA.Core.DataProvider
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BRARIVIA.Core.Candles;
    using BRARIVIA.Core.DataProvider.Requests;
    using BRARIVIA.Core.Models;
    using BRARIVIA.Core.Server;
    using BRARIVIA.Core.Storage;
    using Utils.Common;
    using Utils.Common.Collections;
    using Utils.Common.Logging;
    using Utils.Common.Queue;

    public sealed class CachedHistoryMarketDataProvider : BaseHistoryMarketDataProvider, ICachedHistoryMarketDataProvider, IQueueProcessor
    {
        private readonly IQueue _queue;
        private readonly IAccountInfoProvider _accountInfoProvider;
        private readonly IStorageProvider _storageProvider;
        private readonly IHistoryMarketDataProvider _dataProvider;
        private readonly IInstrumentsProvider _instrumentsProvider;
        /// <summary>
        /// Maps each sub-request forwarded to the inner provider to the state that owns it. Several
        /// keys can share one state, one per uncached run of sessions. Entries are added in
        /// DownloadData and removed in OnEndData; lookups also serve begin, progress and data
        /// events.
        /// </summary>
        private readonly Dictionary<MarketDataRequest, IRequestState> _registeredRequests = new Dictionary<MarketDataRequest, IRequestState>();

        /// <summary>
        /// Every dependency is required and null throws ArgumentNullException. Events of the inner
        /// provider are subscribed here, so all of its output passes through the On* handlers
        /// below. The instance is registered with the queue so it can receive completion items and
        /// heartbeats.
        /// </summary>
        public CachedHistoryMarketDataProvider(IQueue queue, IAccountInfoProvider accountInfoProvider, IHistoryMarketDataProvider dataProvider, IStorageProvider storageProvider, IInstrumentsProvider instrumentsProvider)
        {
            if (queue == null)
                throw new ArgumentNullException(nameof(queue));

            if (accountInfoProvider == null)
                throw new ArgumentNullException(nameof(accountInfoProvider));

            if (dataProvider == null)
                throw new ArgumentNullException(nameof(dataProvider));

            if (storageProvider == null)
                throw new ArgumentNullException(nameof(storageProvider));

            if (instrumentsProvider == null)
                throw new ArgumentNullException(nameof(instrumentsProvider));

            _queue = queue;
            _accountInfoProvider = accountInfoProvider;
            _storageProvider = storageProvider;
            _instrumentsProvider = instrumentsProvider;
            _dataProvider = dataProvider;
            _dataProvider.ParentLoggerSource = this;
            _dataProvider.ProgressChanged += this.OnProgressChanged;
            _dataProvider.BeginData += this.OnBeginData;
            _dataProvider.EndData += this.OnEndData;
            _dataProvider.NewBigTrades += this.OnNewBigTrades;
            _dataProvider.NewAllPrices += this.OnNewAllPrices;
            _dataProvider.NewCandles += this.OnNewCandles;
            _dataProvider.NewLastTrade += this.OnNewLastTrade;
            _dataProvider.NewMarketDepths += this.OnNewMarketDepths;
            _dataProvider.NewTrades += this.OnNewTrades;
            _storageProvider.SetParentLoggerSource(this);

            _queue.Register(this);

            this.LoggerName = nameof(CachedHistoryMarketDataProvider);
        }

        /// <summary>
        /// Non-crypto contracts first pass through TrimRequestPeriod with the account type and
        /// expiry date; crypto contracts keep their period as given. The request is then dispatched
        /// by runtime type, and any type not listed throws ArgumentOutOfRangeException.
        /// </summary>
        protected override void OnRequestMarketData(MarketDataRequest request)
        {
            this.LogInfo($"Request {request.RequestId} {request}");

            if (request.Contract.IsCrypto() == false)
                BRARIVIA.Core.ConvertExtensions.TrimRequestPeriod(this, request, this._accountInfoProvider.AccountType, this._accountInfoProvider.ExpiryDate);

            switch (request)
            {
                case BaseBigTradesMarketDataRequest r:
                    this.RequestMarketData(r);

                    break;
                case AllPricesMarketDataRequest r:
                    this.RequestMarketData(r);

                    break;
                case CandlesMarketDataRequest r:
                    this.RequestMarketData(r);

                    break;
                case LastTradeMarketDataRequest r:
                    this.RequestMarketData(r);

                    break;
                case MarketDepthsRequest r:
                    this.RequestMarketData(r);

                    break;
                case TradesRequest r:
                    this.RequestMarketData(r);

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(request), request.GetTypeName(), "Unknown request type");
            }
        }

        /// <summary>
        /// Big trades bypass storage: one non-cached entry covers the whole From..To range, so the
        /// inner provider is always asked for the full period and the data is kept in memory.
        /// </summary>
        private void RequestMarketData(BaseBigTradesMarketDataRequest request)
        {
            var requestInfo = new BigTradesRequestState(request, (g, d) => this.RaiseNewBigTrades(g, d));

            requestInfo.AddEntry(request.From, request.To, false);
            this.DownloadData(requestInfo);
        }

        /// <summary>
        /// All-prices requests are not cached and go straight to the inner provider; its events
        /// pass through OnNewAllPrices unchanged.
        /// </summary>
        private void RequestMarketData(AllPricesMarketDataRequest request)
        {
            this._dataProvider.RequestMarketData(request);
        }

        /// <summary>
        /// Time-frame candles with Period above 1440 use a state without storage and download the
        /// whole range. Every other candle request uses a storage chosen by the request's key
        /// string, so it can reuse cached sessions.
        /// </summary>
        private void RequestMarketData(CandlesMarketDataRequest request)
        {
            if (request.CandleType == CandleTypes.TimeFrame && request.Period > 1440)
            {
                var requestInfo = new CandlesRequestState(request, (g, d) => this.RaiseNewCandles(g, d));

                requestInfo.AddEntry(request.From, request.To, false);
                this.DownloadData(requestInfo);
            }
            else
            {
                var storage = this.GetStorage(request);
                var requestInfo = new CandlesRequestState(request, storage, (g, d) => this.RaiseNewCandles(g, d));

                this.DownloadData(requestInfo);
            }
        }

        /// <summary>
        /// Last-trade requests are passed through uncached, like all-prices requests.
        /// </summary>
        private void RequestMarketData(LastTradeMarketDataRequest request)
        {
            this._dataProvider.RequestMarketData(request);
        }

        /// <summary>
        /// Market depths are stored per contract only, so all depth requests for one contract share
        /// a single storage.
        /// </summary>
        private void RequestMarketData(MarketDepthsRequest request)
        {
            var storage = this.GetStorage(request);
            var requestInfo = new MarketDepthsRequestState(request, storage, (g, d) => this.RaiseNewMarketDepths(g, d));

            this.DownloadData(requestInfo);
        }

        /// <summary>
        /// Trades are stored per contract, the same way as market depths.
        /// </summary>
        private void RequestMarketData(TradesRequest request)
        {
            var storage = this.GetStorage(request);
            var requestInfo = new TradesRequestState(request, storage, (g, d) => this.RaiseNewTrades(g, d));

            this.DownloadData(requestInfo);
        }

        /// <summary>
        /// Forwards the clear to the inner provider when it is itself a cached provider, then
        /// deletes the request's From..To range from the matching local storage. Only big-trades
        /// and candle requests are handled; any other type throws after the inner provider has
        /// already been cleared.
        /// </summary>
        public void ClearCache(MarketDataRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            this.LogDebug("Clear Cache {0}", request);

            if (this._dataProvider is ICachedHistoryMarketDataProvider p)
                p.ClearCache(request);

            switch (request)
            {
                case BaseBigTradesMarketDataRequest r:
                    {
                        var storage = this.GetStorage(r);

                        storage.Delete(request.From, request.To);
                        break;
                    }

                case CandlesMarketDataRequest r:
                    {
                        var storage = this.GetStorage(r);

                        storage.Delete(request.From, request.To);
                        break;
                    }

                default:
                    throw new ArgumentOutOfRangeException(nameof(request), request.GetTypeName(), "Unknown request type");
            }
        }

        /// <summary>
        /// Clears the inner provider's cache if it has one, then deletes every stored key over the
        /// full DateTime range, since the predicate accepts all keys.
        /// </summary>
        public void ClearCache()
        {
            this.LogDebug("Clear Cache");

            if (this._dataProvider is ICachedHistoryMarketDataProvider p)
                p.ClearCache();

            this._storageProvider.Delete(DateTime.MinValue, DateTime.MaxValue, x => true);
        }

        /// <summary>
        /// Big-trade and aggressive-trade requests map to separate storages keyed by their own
        /// filter values, so different volume bounds never share cached data.
        /// </summary>
        private IEntityStorage<BigTrade> GetStorage(BaseBigTradesMarketDataRequest request)
        {
            switch (request)
            {
                case BigTradesMarketDataRequest r:
                    return this._storageProvider.GetBigTradeStorage(r.Contract, r.MinVolume, r.MaxVolume);

                case AgressiveTradesMarketDataRequest r:
                    return this._storageProvider.GetAgressiveTradeStorage(r.Contract, r.Luft, r.Min, r.Max);
            }

            throw new ArgumentOutOfRangeException(nameof(request), request.GetTypeName(), "Unknown request type");
        }

        /// <summary>
        /// The candle storage is keyed by contract plus the request's key string, so candle
        /// requests with different settings get separate caches.
        /// </summary>
        private IEntityStorage<VolumeCandle> GetStorage(CandlesMarketDataRequest request)
        {
            var cacheKey = RequestExtensions.ToKeyString(request);
            var storage = this._storageProvider.GetVolumeCandleStorage(request.Contract, cacheKey);

            return storage;
        }

        private IEntityStorage<MarketDepth> GetStorage(MarketDepthsRequest request)
        {
            return this._storageProvider.GetMarketDepthStorage(request.Contract);
        }

        private IEntityStorage<Trade> GetStorage(TradesRequest request)
        {
            return this._storageProvider.GetTradeStorage(request.Contract);
        }

        /// <summary>
        /// Begin events for a registered sub-request are reported with the caller's original
        /// request; events for unregistered (pass-through) requests are forwarded as they are.
        /// </summary>
        private void OnBeginData(MarketDataRequest request)
        {
            if (this._registeredRequests.TryGetValue(request, out var requestInfo))
                RaiseBeginData(requestInfo.GetRequest());
            else
                RaiseBeginData(request);
        }

        /// <summary>
        /// Removes the sub-request from the map and marks its entry finished. Completion is decided
        /// below; pass-through requests with no registered state have their end event forwarded
        /// directly.
        /// </summary>
        private void OnEndData(MarketDataRequest request)
        {
            var requestInfo = this._registeredRequests.TryGetAndRemove(request);

            if (requestInfo != null)
            {
                // After this, a normally ended entry counts as partial (done), while a cancelled
                // one stays non-partial. CompleteRequest later deletes storage for those
                // non-partial entries.
                requestInfo.MarkEntryPartial(request);

                // Completion is queued only once no entry is still outstanding. A cancelled
                // request reports no pending entries, so it completes once its last registered
                // sub-request has ended.
                if (requestInfo.HasPendingEntries() == false && this._registeredRequests.ContainsValue(requestInfo) == false)
                    this._queue.Process(this, requestInfo);
            }
            else
            {
                this.RaiseEndData(request);
            }
        }

        /// <summary>
        /// Big-trade, candle, depth and trade batches are routed into their request state;
        /// all-prices and last-trade values are forwarded without caching.
        /// </summary>
        private void OnNewBigTrades(MarketDataRequest request, IEnumerable<BigTrade> bigTrades)
        {
            this.RaiseInternal<BaseBigTradesMarketDataRequest, BigTrade, BigTradesRequestState>(request, bigTrades);
        }

        private void OnNewAllPrices(MarketDataRequest request, VolumeCandle allPrices)
        {
            RaiseNewAllPrices(request, allPrices);
        }

        private void OnNewCandles(MarketDataRequest request, IEnumerable<VolumeCandle> candles)
        {
            this.RaiseInternal<CandlesMarketDataRequest, VolumeCandle, CandlesRequestState>(request, candles);
        }

        private void OnNewLastTrade(MarketDataRequest request, Trade lastTrade)
        {
            RaiseNewLastTrade(request, lastTrade);
        }

        private void OnNewMarketDepths(MarketDataRequest request, IEnumerable<MarketDepth> marketDepths)
        {
            this.RaiseInternal<MarketDepthsRequest, MarketDepth, MarketDepthsRequestState>(request, marketDepths);
        }

        private void OnNewTrades(MarketDataRequest request, IEnumerable<Trade> trades)
        {
            this.RaiseInternal<TradesRequest, Trade, TradesRequestState>(request, trades);
        }

        /// <summary>
        /// Progress times outside the sub-request's own From..To are dropped. Times inside it are
        /// reported against the original request when the sub-request is registered.
        /// </summary>
        private void OnProgressChanged(MarketDataRequest request, DateTime time)
        {
            if (time < request.From || time > request.To)
                return;

            if (this._registeredRequests.TryGetValue(request, out var requestInfo))
                RaiseProgressChanged(requestInfo.GetRequest(), time);
            else
                RaiseProgressChanged(request, time);
        }

        /// <summary>
        /// Heartbeat timeout reported to the queue is one minute.
        /// </summary>
        TimeSpan IQueueProcessor.HeartbeatTimeout => TimeSpan.FromMinutes(1);

        /// <summary>
        /// The queue passes back the request state queued by OnEndData or DownloadData. It is
        /// completed first, so the caller gets its data before the EndData event.
        /// </summary>
        void IQueueProcessor.Process(IQueueItem item)
        {
            var requestInfo = (IRequestState) item;

            requestInfo.CompleteRequest();
            RaiseEndData(requestInfo.GetRequest());
        }

        /// <summary>
        /// Deletes stored data from DateTime.MinValue up to today minus the account's storage
        /// period. The filter keeps only keys with exactly one element that resolve to a known
        /// non-crypto contract. Crypto data, unknown ids and multi-part keys are never pruned here.
        /// </summary>
        void IQueueProcessor.ProcessHeartbeat()
        {
            var begin = DateTime.MinValue;
            var end = DateTime.Today.Subtract(this._accountInfoProvider.StoragePeriod);

            this.LogDebug("Delete {0:yyyy-MM-dd} - {1:yyyy-MM-dd}", begin, end);
            this._storageProvider.Delete(begin, end, k =>
            {
                if (k.Key.Length != 1)
                    return false;

                var contract = this._instrumentsProvider.TryGetContractBySecurityId(k.Key[0]);

                if (contract == null)
                    return false;

                return contract.IsCrypto() == false;
            });
        }

        #region ManagedDisposable

        /// <summary>
        /// Unregisters from the queue so no further items or heartbeats reach a disposed instance.
        /// </summary>
        protected override void OnDisposeManaged()
        {
            this._queue.UnRegister(this);
        }

        #endregion

        /// <summary>
        /// Casts the sub-request and looks up its state. The cast to TRequestInfo assumes the state
        /// registered for this request was built for the same data type. Data for an unregistered
        /// request is logged as a warning and discarded.
        /// </summary>
        private void RaiseInternal<TRequest, TData, TRequestInfo>(MarketDataRequest request, IEnumerable<TData> data) where TRequest : MarketDataRequest where TData : IEntity where TRequestInfo : CachedHistoryMarketDataProvider.RequestState<TRequest, TData>
        {
            var typedRequest = (TRequest) request;
            var requestInfo = (TRequestInfo) this._registeredRequests.TryGetValue(typedRequest);

            if (requestInfo != null)
            {
                requestInfo.AddData(typedRequest, data);
            }
            else
            {
                this.LogWarn("Request not found: {request}", request);
                return;
            }
        }

        /// <summary>
        /// Builds the state's entries and starts the download. With storage, each session run
        /// becomes one entry, cached runs marked partial so they are read back instead of
        /// downloaded. Without storage, the entries added by the caller are used. Only non-partial
        /// entries are registered and forwarded. When there are none, the state is queued for
        /// completion at once, because no EndData event will arrive for it.
        /// </summary>
        private void DownloadData<TRequest, TData>(RequestState<TRequest, TData> requestInfo) where TRequest : MarketDataRequest where TData : IEntity
        {
            var storage = requestInfo.GetStorage();
            var originalRequest = requestInfo.GetTypedRequest();

            if (storage != null)
            {
                // Storage dates are session start dates, matching the keys AddDataPerDay saves
                // under, so BreakPeriod can test cache presence per session.
                var dates = storage.Dates.CastToArray();

                foreach (var period in BreakPeriod(originalRequest, dates))
                {
                    this.LogInfo("Load {0} {1:yyyy-MM-dd HH:mm:ss.fff} - {2:yyyy-MM-dd HH:mm:ss.fff} {3}", originalRequest.RequestId, period.GetStart(), period.GetEnd(), period.IsPartial());
                    requestInfo.AddEntry(period.GetStart(), period.GetEnd(), period.IsPartial());
                }
            }

            {
                var requests = requestInfo.GetUnfinishedRequests().CastToArray();

                if (ArrayHelper.HasElements(requests))
                {
                    foreach (var request in requests)
                    {
                        // The map entry is added before the forward, so events raised during
                        // RequestMarketData can already find the state.
                        this._registeredRequests.Add(request, requestInfo);
                        this._dataProvider.RequestMarketData(request);
                    }
                }
                else
                {
                    this._queue.Process(this, requestInfo);
                }
            }
        }

        /// <summary>
        /// Walks each calendar day from From.Date to To.Date and groups sessions into alternating
        /// runs of cached (partial) and uncached sessions. Days without a session, or with a
        /// session entirely outside From..To, are skipped, so a run can span them. Each period
        /// spans from the first session's start to the last session's end. Example: Mon cached, Tue
        /// and Wed not, Thu cached gives [Mon] partial, [Tue..Wed] non-partial, [Thu] partial.
        /// </summary>
        private IEnumerable<SessionPeriod> BreakPeriod(MarketDataRequest request, ICollection<DateTime> cachedDates)
        {
            var exchange = request.Contract.Instrument.Exchange;
            var from = request.From;
            var to = request.To;
            SessionPeriod lastPeriod = null;
            var date = from.Date;

            while (date <= to.Date)
            {
                var sessionWorkingTime = exchange.GetSessionWorkingTime(date, false);
                {
                    this.LogDebug("Session working time {0:yyyy-MM-dd} {1}-{2}", date, sessionWorkingTime?.Item1, sessionWorkingTime?.Item2);
                }

                // exclude non trade day
                if (sessionWorkingTime != null && sessionWorkingTime.Item2 >= from && sessionWorkingTime.Item1 <= to)
                {
                    {
                        // The first session that qualifies opens the first period, with its cache
                        // flag taken from that session's date.
                        if (lastPeriod == null)
                        {
                            lastPeriod = new SessionPeriod();
                            lastPeriod.SetStart(sessionWorkingTime.Item1);
                            lastPeriod.SetEnd(sessionWorkingTime.Item2);
                            lastPeriod.SetPartial(cachedDates.Contains(sessionWorkingTime.Item1.Date));

                            this.LogDebug("New Period {0}", lastPeriod);
                        }
                    }

                    // A cached session after an uncached run closes that run and opens a new
                    // cached period; after a cached run it only extends the end.
                    if (cachedDates.Contains(sessionWorkingTime.Item1.Date))
                    {
                        if (!lastPeriod.IsPartial())
                        {
                            {
                                this.LogDebug("Return cached  NotExist period {0}", lastPeriod);
                            }

                            yield return lastPeriod;
                            lastPeriod = new SessionPeriod();
                            lastPeriod.SetStart(sessionWorkingTime.Item1);
                            lastPeriod.SetEnd(sessionWorkingTime.Item2);
                            lastPeriod.SetPartial(true);
                        }
                        else
                        {
                            lastPeriod.SetEnd(sessionWorkingTime.Item2);
                        }
                    }
                    else
                    {
                        // A start equal to the session's start means the period was opened in this
                        // same pass, so only the flag is set. Otherwise an uncached session either
                        // closes a cached run or extends an uncached one.
                        if (lastPeriod.GetStart() != sessionWorkingTime.Item1)
                        {
                            if (lastPeriod.IsPartial())
                            {
                                {
                                    this.LogDebug("Return cached  NotExist period {0}", lastPeriod);
                                }

                                yield return lastPeriod;
                                lastPeriod = new SessionPeriod();
                                lastPeriod.SetStart(sessionWorkingTime.Item1);
                                lastPeriod.SetEnd(sessionWorkingTime.Item2);
                                lastPeriod.SetPartial(false);
                            }
                            else
                            {
                                lastPeriod.SetEnd(sessionWorkingTime.Item2);
                            }
                        }
                        else
                        {
                            lastPeriod.SetPartial(false);
                        }
                    }

                    {
                        this.LogDebug("Finish {0}", lastPeriod);
                    }
                }

                date = date.AddDays(1);
            }

            // Nothing is yielded when no day in the range had a qualifying session, so
            // DownloadData adds no entries for that request.
            if (lastPeriod == null)
                yield break;

            yield return lastPeriod;
        }

        #region Nested RequestState

        /// <summary>
        /// Non-generic view of a request state, used by the shared map and by the queue, which
        /// handles states as queue items.
        /// </summary>
        private interface IRequestState : IQueueItem
        {
            bool HasPendingEntries();
            MarketDataRequest GetRequest();
            void MarkEntryPartial(MarketDataRequest request);
            void CompleteRequest();
        }

        /// <summary>
        /// Tracks one caller request split into entries, one per cloned sub-request. For entries,
        /// partial means no further download is expected: it was cached, or its download ended
        /// without cancellation. HasLoadedData means some of the entry's data is in storage rather
        /// than in memory.
        /// </summary>
        private abstract class RequestState<TRequest, TData> : IRequestState where TRequest : MarketDataRequest where TData : IEntity
        {
            private sealed class RequestEntry
            {
                private TRequest _key;
                private bool _isPartial;
                private bool _hasLoadedData;
                private readonly List<TData> _data = new List<TData>();

                public TRequest GetKey()
                {
                    return this._key;
                }

                public void SetKey(TRequest key)
                {
                    this._key = key;
                }

                public bool IsPartial()
                {
                    return this._isPartial;
                }

                public void SetPartial(bool isPartial)
                {
                    this._isPartial = isPartial;
                }

                public bool HasLoadedData()
                {
                    return this._hasLoadedData;
                }

                public void SetLoadedData(bool hasLoadedData)
                {
                    this._hasLoadedData = hasLoadedData;
                }

                public List<TData> GetData()
                {
                    return this._data;
                }
            }

            /// <summary>
            /// Entry per cloned sub-request, in the order AddEntry created them.
            /// </summary>
            private readonly Dictionary<TRequest, RequestEntry> _requests = new Dictionary<TRequest, RequestEntry>();
            /// <summary>
            /// Callback that receives the merged result for the original request in
            /// CompleteRequest.
            /// </summary>
            private readonly Action<TRequest, IEnumerable<TData>> _next;
            /// <summary>
            /// Session in progress when the state was created. Data in this session is kept in
            /// memory and not saved, so an unfinished session never lands in the cache.
            /// </summary>
            private readonly Tuple<DateTime, DateTime>? _workingTime;
            private readonly TRequest _originalRequest;
            private readonly IStorage<TData> _storage;

            protected RequestState(TRequest request, IStorage<TData> storage, Action<TRequest, IEnumerable<TData>> next)
            {
                this._originalRequest = request;
                this._storage = storage;
                this._next = next;

                var exchange = this.GetTypedRequest().Contract.Instrument.Exchange;

                // Taken once, at construction, with DateTime.UtcNow; a state that outlives the
                // session keeps this value.
                this._workingTime = exchange.GetSessionWorkingTime(DateTime.UtcNow, true);
            }

            public TRequest GetTypedRequest()
            {
                return this._originalRequest;
            }

            public IStorage<TData> GetStorage()
            {
                return this._storage;
            }

            /// <summary>
            /// Returns the entries still to download, as a materialised array.
            /// </summary>
            public IEnumerable<TRequest> GetUnfinishedRequests()
            {
                return this._requests.Values.Where(x => x.IsPartial() == false).Select(x => x.GetKey()).ToArray();
            }

            /// <summary>
            /// A cancelled request never reports pending entries, so it can complete once its
            /// registered sub-requests have ended.
            /// </summary>
            public bool HasPendingEntries()
            {
                return RequestExtensions.IsCancelled(this.GetTypedRequest()) == false && this._requests.Values.Any(x => x.IsPartial() == false);
            }

            public MarketDataRequest GetRequest()
            {
                return this.GetTypedRequest();
            }

            /// <summary>
            /// Clones the original request and narrows the copy to from..to. One flag sets both
            /// partial and loaded: a cached range needs no download and is read from storage.
            /// Adding a second entry with an equal key throws from Dictionary.Add.
            /// </summary>
            public void AddEntry(DateTime from, DateTime to, bool hasData)
            {
                var request = CommonExtensions.MemberwiseClone(this.GetTypedRequest());

                request.From = from;
                request.To = to;
                var value = new RequestEntry();

                value.SetKey(request);
                value.SetPartial(hasData);
                value.SetLoadedData(hasData);

                var dataInfo = value;

                this._requests.Add(request, dataInfo);
            }

            /// <summary>
            /// Keeps only items inside the sub-request's own From..To range. Then either splits
            /// them by session into storage or, without storage, keeps them in the entry's memory
            /// list. An unknown request throws InvalidOperationException.
            /// </summary>
            public void AddData(TRequest request, IEnumerable<TData> data)
            {
                var requestInfo = this._requests.TryGetValue(request) ?? throw new InvalidOperationException();

                data = data.Where(p => this.Contains(request, p));

                if (this.GetStorage() != null)
                {
                    this.AddDataPerDay(requestInfo, data);
                }
                else
                {
                    requestInfo.GetData().AddRange(data);
                }
            }

            /// <summary>
            /// An unknown request throws InvalidOperationException. Otherwise the entry becomes
            /// partial unless the request was cancelled.
            /// </summary>
            public void MarkEntryPartial(MarketDataRequest request)
            {
                var entry = this._requests.TryGetValue((TRequest) request) ?? throw new InvalidOperationException();

                entry.SetPartial(RequestExtensions.IsCancelled(request) == false);
            }

            /// <summary>
            /// A normal request gets the merged data, or an empty array when every entry is partial
            /// with nothing loaded and nothing in memory. A cancelled request gets an empty array
            /// after the storage ranges of its unfinished entries are deleted, which drops the
            /// incomplete download.
            /// </summary>
            public void CompleteRequest()
            {
                if (RequestExtensions.IsCancelled(this.GetTypedRequest()) == false)
                {
                    if (this._requests.Values.All(r => r.IsPartial() && r.HasLoadedData() == false && r.GetData().Count == 0) == false)
                    {
                        this._next(this.GetTypedRequest(), this.GetData());
                    }
                    else
                    {
                        this._next(this.GetTypedRequest(), Array.Empty<TData>());
                    }
                }
                else
                {
                    foreach (var requestInfo in this._requests.Values.Where(r => r.IsPartial() == false))
                        this.DeleteData(requestInfo);

                    this._next(this.GetTypedRequest(), Array.Empty<TData>());
                }
            }

            /// <summary>
            /// Groups items by the start date of their exchange session and saves each non-empty
            /// group under that date. The session is looked up again only when an item falls
            /// outside the last one found. Items with no session are dropped, and items in the
            /// current session stay in the entry's memory list. Saving any group marks the entry as
            /// having loaded data.
            /// </summary>
            private void AddDataPerDay(RequestEntry requestInfo, IEnumerable<TData> data)
            {
                var exchange = this.GetTypedRequest().Contract.Instrument.Exchange;
                var workingTimes = new Dictionary<DateTime, List<TData>>();
                Tuple<DateTime, DateTime>? lastWorkingTime = null;
                List<TData> lastList = null;

                foreach (var d in data)
                {
                    var time = this.GetEntryTime(d);

                    if (lastWorkingTime == null || time < lastWorkingTime.Item1 || time > lastWorkingTime.Item2)
                    {
                        lastWorkingTime = exchange.GetSessionWorkingTime(time, true);

                        if (lastWorkingTime == null)
                            continue;
                    
                        lastList = workingTimes.GetOrAdd(lastWorkingTime.Item1.Date, _ => new List<TData>(10000));
                    }

                    // When no current session is known, every item goes to storage.
                    if (this._workingTime == null || lastWorkingTime.Item1 != this._workingTime.Item1)
                        lastList.Add(d);
                    else
                        requestInfo.GetData().Add(d);
                }

                foreach (var (time, list) in workingTimes)
                {
                    if (list.Count == 0)
                        continue;

                    requestInfo.SetLoadedData(true);
                    this.GetStorage().Save(time, list, false);
                }

                (this.GetStorage() as IQueueContainer)?.Force();
            }

            /// <summary>
            /// Deletes from the session start at From to the session start at To, falling back to
            /// the raw From or To where no session is found. The range therefore reaches only the
            /// start of the last session.
            /// </summary>
            private void DeleteData(RequestEntry requestInfo)
            {
                var request = requestInfo.GetKey();
                var from = request.From;
                var to = request.To;
                var exchange = request.Contract.Instrument.Exchange;
                var beginWorkingTime = exchange.GetSessionWorkingTime(from, true);
                var endWorkingTime = exchange.GetSessionWorkingTime(to, true);
                var begin = beginWorkingTime?.Item1 ?? from;
                var end = endWorkingTime?.Item1 ?? to;

                this.GetStorage().Delete(begin, end);
            }

            /// <summary>
            /// Yields data lazily, entry by entry: stored data for entries that have it, then
            /// in-memory items. Both are filtered to the entry's own range, so items stored beyond
            /// it are left out.
            /// </summary>
            private IEnumerable<TData> GetData()
            {
                foreach (var requestInfo in this._requests.Values)
                {
                    var request = requestInfo.GetKey();

                    if (requestInfo.HasLoadedData())
                    {
                        foreach (var x in this.GetStorage().Load(request.From, request.To).Where(p => this.Contains(request, p)))
                            yield return x;
                    }

                    if (requestInfo.GetData() != null)
                    {
                        foreach (var d in requestInfo.GetData().Where(p => this.Contains(request, p)))
                            yield return d;
                    }
                }
            }

            private bool Contains(MarketDataRequest request, TData item)
            {
                var time = this.GetEntryTime(item);

                return time >= request.From && time <= request.To;
            }

            /// <summary>
            /// Each data type supplies the timestamp used for range filtering and session grouping.
            /// </summary>
            protected abstract DateTime GetEntryTime(TData item);
        }

        private sealed class MarketDepthsRequestState : CachedHistoryMarketDataProvider.RequestState<MarketDepthsRequest, MarketDepth>
        {
            public MarketDepthsRequestState(MarketDepthsRequest request, IStorage<MarketDepth> storage, Action<MarketDepthsRequest, IEnumerable<MarketDepth>> next)
                : base(request, storage, next)
            {
            }

            protected override DateTime GetEntryTime(MarketDepth item)
            {
                return item.Time;
            }
        }

        private sealed class TradesRequestState : CachedHistoryMarketDataProvider.RequestState<TradesRequest, Trade>
        {
            public TradesRequestState(TradesRequest request, IStorage<Trade> storage, Action<TradesRequest, IEnumerable<Trade>> next)
                : base(request, storage, next)
            {
            }

            protected override DateTime GetEntryTime(Trade item)
            {
                return item.Time;
            }
        }

        /// <summary>
        /// Two constructors: without storage for the long time-frame case in RequestMarketData,
        /// with storage otherwise. Candles are placed by their open time.
        /// </summary>
        private sealed class CandlesRequestState : CachedHistoryMarketDataProvider.RequestState<CandlesMarketDataRequest, VolumeCandle>
        {
            public CandlesRequestState(CandlesMarketDataRequest request, Action<CandlesMarketDataRequest, IEnumerable<VolumeCandle>> next)
                : base(request, null, next)
            {
            }

            public CandlesRequestState(CandlesMarketDataRequest request, IStorage<VolumeCandle> storage, Action<CandlesMarketDataRequest, IEnumerable<VolumeCandle>> next)
                : base(request, storage, next)
            {
            }

            protected override DateTime GetEntryTime(VolumeCandle item)
            {
                return item.OpenTime;
            }
        }

        /// <summary>
        /// Big-trade states never have storage, so all their data is kept in memory.
        /// </summary>
        private sealed class BigTradesRequestState : CachedHistoryMarketDataProvider.RequestState<BaseBigTradesMarketDataRequest, BigTrade>
        {
            public BigTradesRequestState(BaseBigTradesMarketDataRequest request, Action<BaseBigTradesMarketDataRequest, IEnumerable<BigTrade>> next)
                : base(request, null, next)
            {
            }

            protected override DateTime GetEntryTime(BigTrade item)
            {
                return item.Time;
            }
        }

        /// <summary>
        /// One run of consecutive sessions built by BreakPeriod, where partial means the run's
        /// dates are already in storage.
        /// </summary>
        private sealed class SessionPeriod
        {
            private DateTime _start;
            private DateTime _end;
            private bool _isPartial;

            public DateTime GetStart()
            {
                return this._start;
            }

            public void SetStart(DateTime start)
            {
                this._start = start;
            }

            public DateTime GetEnd()
            {
                return this._end;
            }

            public void SetEnd(DateTime end)
            {
                this._end = end;
            }

            public bool IsPartial()
            {
                return this._isPartial;
            }

            public void SetPartial(bool isPartial)
            {
                this._isPartial = isPartial;
            }

            public override string ToString()
            {
                return $"{this.GetStart():yyyy-MM-dd HH:mm:ss.fff} - {this.GetEnd():yyyy-MM-dd HH:mm:ss.fff} {this.IsPartial()}";
            }
        }

        #endregion
    }
}
