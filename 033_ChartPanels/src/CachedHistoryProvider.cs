/*
 * Serves last-trade, candle and all-prices requests for contracts with an outer identifier, when
 * the account has the default feature, from candle-capable connectors instead of the wrapped
 * worker. Anything these paths decline falls through to the base proxy. Candle requests are stored
 * in _candlesRequests, keyed by the outer request, and answered through the connector's
 * CandlesSnapshot event, which filters and trims the candles and then raises begin/data/end on the
 * queue thread. All-prices requests wait on a TaskCompletionSource that the same event completes
 * by merging per-price volumes into one candle. Ranges that came back empty are remembered per
 * contract, in memory and in a file of tick pairs, so a later request inside such a range is
 * answered empty without a connector call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Queue;
using Trade = BRARIVIA.Core.Models.Trade;

internal sealed class CachedHistoryProvider : ProxyMarketDataProvider, ICachedCandlesSource, ICachedHistoryMarketDataProvider
{
	private readonly IConnectorManager _connectorManager;

	private readonly ISecurityProvider _securityProvider;

	private readonly IDialogService2 _dialogService;

	private readonly IAccountInfoProvider _accountInfoProvider;

	/// <summary>
	/// Candle provider per contract, filled lazily by TryGetCandleProvider the first time a
	/// contract is resolved.
	/// </summary>
	private readonly ConcurrentDictionary<Contract, ICandleProvider> _candleProviders = new ConcurrentDictionary<Contract, ICandleProvider>();

	/// <summary>
	/// Maps each outstanding outer candle request back to the chart request it came from. Progress
	/// events look entries up here, and the snapshot handler removes them.
	/// </summary>
	private readonly ConcurrentDictionary<OuterCandlesRequest, MarketDataRequest> _candlesRequests = new ConcurrentDictionary<OuterCandlesRequest, MarketDataRequest>();

	/// <summary>
	/// Pending all-prices requests, each with the completion source and the inclusive from/to
	/// window used to filter the returned candles.
	/// </summary>
	private readonly ConcurrentDictionary<OuterCandlesRequest, (TaskCompletionSource<VolumeCandle>, DateTime, DateTime)> _allPricesRequests = new ConcurrentDictionary<OuterCandlesRequest, (TaskCompletionSource<VolumeCandle>, DateTime, DateTime)>();

	/// <summary>
	/// Per cache key, the time ranges already known to hold no candles. A key is loaded from its
	/// file on first lookup and then extended in memory.
	/// </summary>
	private readonly Dictionary<string, List<(DateTime, DateTime)>> _cachedRanges = new Dictionary<string, List<(DateTime, DateTime)>>();

	/// <summary>
	/// Used to move onto the queue thread before any event is raised to consumers.
	/// </summary>
	private readonly QueueAsyncWrap _queue;

	private readonly string _cachePath;

	private readonly PlatformSettings _settings;

	/// <summary>
	/// Every dependency except settings is checked for null, and cachePath is also rejected when
	/// empty or whitespace.
	/// </summary>
	public CachedHistoryProvider(IQueue queue, IHistoryMarketDataProvider worker, IConnectorManager connectorManager, ISecurityProvider securityProvider, IDialogService2 dialogService, string cachePath, IAccountInfoProvider accountInfoProvider, PlatformSettings settings)
		: base(worker)
	{
		if (queue == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805364414));
		}
		if (worker == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805364357));
		}
		if (connectorManager == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805364368));
		}
		if (securityProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805364383));
		}
		if (dialogService == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805364586));
		}
		if (accountInfoProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805364593));
		}
		if (string.IsNullOrWhiteSpace(cachePath))
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805364604));
		}
		_queue = new QueueAsyncWrap(queue);
		_connectorManager = connectorManager;
		_securityProvider = securityProvider;
		_dialogService = dialogService;
		_cachePath = cachePath;
		_accountInfoProvider = accountInfoProvider;
		_settings = settings;
		base.LoggerName = EmbeddedStringLoader.Lookup(1805364555);
	}

	/// <summary>
	/// The three handlers are tried in order, and the first that returns true owns the request. If
	/// none accepts it, a warning is logged and the request still goes to the wrapped worker.
	/// </summary>
	protected override void OnRequestMarketData(MarketDataRequest request)
	{
		if (AccountInfoExtensions.HasDefaultFeature(_accountInfoProvider) && request.Contract.Identifier.IsOuter())
		{
			if (TryRequestLastTrade(request))
			{
				return;
			}
			if (TryRequestCandles(request))
			{
				return;
			}
			if (TryRequestAllPrices(request))
			{
				return;
			}
			LoggerHelper.LogWarn(this, $"{EmbeddedStringLoader.Lookup(1805364574)}{request}");
		}
		base.OnRequestMarketData(request);
	}

	/// <summary>
	/// No connector is queried here: a trade carrying only contract and time is produced and raised
	/// asynchronously. It returns false only when the feed is unknown, so the base provider handles
	/// it.
	/// </summary>
	private bool TryRequestLastTrade(MarketDataRequest request)
	{
		if (request is LastTradeMarketDataRequest lastTradeMarketDataRequest)
		{
			InstrumentFeed feed = _securityProvider.GetSecurity(lastTradeMarketDataRequest.Contract);
			if (feed == null)
			{
				LoggerHelper.LogError(this, $"{EmbeddedStringLoader.Lookup(1805364708)}{lastTradeMarketDataRequest.Contract}");
				return false;
			}
			DateTime time = WorkingTimeExtensions.GetLastTradingTime(feed.CoreExchange, null);
			// The time is one hour before the last trading time. For example, 18:00 exchange-local
			// becomes 17:00; spot and crypto instruments get that instant converted to UTC, and
			// other types keep the local value.
			DateTime localTime = time.AddHours(-1.0);
			DateTime utcTime = feed.CoreExchange.ToUtcTime(localTime);
			switch (feed.GetContract().Type)
			{
			default:
				time = localTime;
				break;
			case InstrumentTypes.Spot:
			case InstrumentTypes.Crypto:
				time = utcTime;
				break;
			}
			Trade trade = new Trade
			{
				Contract = feed.GetContract(),
				Time = time
			};
			RaiseLastTradeAsync(request, trade);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resolves the connector-side Security first; if none is found, the chart request is closed
	/// with an empty candle list and nothing is registered.
	/// </summary>
	private async Task RequestCandlesAsync(InstrumentFeed feed, ICandleProvider provider, CandlesMarketDataRequest marketDataRequest)
	{
		Security security = await feed.RequestSecurity(provider);
		if ((object)security == null)
		{
			LoggerHelper.LogError(this, $"{EmbeddedStringLoader.Lookup(1805364446)}{provider}");
			await RaiseCandlesAsync(marketDataRequest, Array.Empty<VolumeCandle>());
			return;
		}
		// Price step of the requested scale: Step 4 with tick size 0.25 gives 1.00, and Step 0
		// falls back to a single tick.
		decimal value = (decimal)marketDataRequest.ScaleSettings.Step * (decimal)feed.TickSize;
		if (marketDataRequest.ScaleSettings.Step == 0)
		{
			value = (decimal)feed.TickSize;
		}
		// The size argument is the volume for volume candles and the period for every other candle
		// type.
		OuterCandlesRequest request = new OuterCandlesRequest(marketDataRequest.From, marketDataRequest.To, security, value, marketDataRequest.CandleType, (marketDataRequest.CandleType == CandleTypes.Volume) ? marketDataRequest.Volume : ((decimal)marketDataRequest.Period), marketDataRequest.RequestId);
		// Registered before RequestCandles so the snapshot handler can find the chart request
		// however soon the snapshot arrives.
		_candlesRequests.TryAdd(request, marketDataRequest);
		provider.RequestCandles(request);
	}

	/// <summary>
	/// Requests 60-second candles starting at from; the upper bound is not sent and is applied only
	/// when OnAllPricesCandles filters the result. A from of DateTime.MinValue is replaced by one
	/// year before now (UTC).
	/// </summary>
	private Task<VolumeCandle> RequestAllPricesCandleAsync(ICandleProvider provider, DateTime from, DateTime to, Security security, decimal tickSize, long requestId)
	{
		if (from == DateTime.MinValue)
		{
			from = DateTime.UtcNow.AddYears(-1);
		}
		OuterCandlesRequest outerCandlesRequest = new OuterCandlesRequest(from, security, tickSize, CandleTypes.Seconds, 60m, requestId);
		LoggerHelper.LogInfo(this, $"{EmbeddedStringLoader.Lookup(1805364690)}{from}{EmbeddedStringLoader.Lookup(1805364655)}{to}{EmbeddedStringLoader.Lookup(1805364660)}{outerCandlesRequest}");
		// The completion source is stored before RequestCandles is called, so a snapshot that
		// arrives synchronously inside that call still finds its entry.
		TaskCompletionSource<VolumeCandle> completionSource = new TaskCompletionSource<VolumeCandle>();
		_allPricesRequests.TryAdd(outerCandlesRequest, (completionSource, from, to));
		provider.RequestCandles(outerCandlesRequest);
		return completionSource.Task;
	}

	/// <summary>
	/// Runs for every snapshot and does nothing unless the outer request is a pending all-prices
	/// request. Removing the entry first means a second snapshot for the same request is ignored.
	/// </summary>
	private void OnAllPricesCandles(ICandleProvider provider, OuterCandles outerCandles)
	{
		if (!_allPricesRequests.TryRemove(outerCandles.OuterCandlesRequest, out (TaskCompletionSource<VolumeCandle>, DateTime, DateTime) tuple))
		{
			return;
		}
		provider.UnsubscribeCandles(outerCandles.OuterCandlesRequest);
		VolumeCandle volumeCandle = new VolumeCandle();
		// Candles are kept when OpenTime lies within from..to, both ends inclusive. Volumes and
		// ticks of equal prices are summed; for example, bid volumes 3 and 5 at price 100 give 8.
		foreach (VolumeCandle item in outerCandles.Candles.Where((VolumeCandle candle) => candle.OpenTime >= tuple.Item2 && candle.OpenTime <= tuple.Item3))
		{
			var priceInfos = item.PriceInfos;
			foreach (PriceInfo priceInfo in priceInfos)
			{
				PriceInfo existing = volumeCandle.TryGetPriceInfo(priceInfo.Price);
				if (existing != null)
				{
					existing.BidVolume += priceInfo.BidVolume;
					existing.AskVolume += priceInfo.AskVolume;
					existing.BetweenVolume += priceInfo.BetweenVolume;
					existing.Ticks += priceInfo.Ticks;
				}
				else
				{
					volumeCandle.AddPriceInfo(priceInfo);
				}
			}
		}
		tuple.Item1.SetResult(volumeCandle);
	}

	/// <summary>
	/// Returns false when no connector lists the contract, the candle type is unsupported or the
	/// feed is unknown, leaving the request to the base provider.
	/// </summary>
	private bool TryRequestCandles(MarketDataRequest request)
	{
		if (request is CandlesMarketDataRequest candlesMarketDataRequest)
		{
			if (!TryGetCandleProvider(candlesMarketDataRequest.Contract, out var provider))
			{
				return false;
			}
			if (!provider.SupportedCandleTypes.Contains(candlesMarketDataRequest.CandleType))
			{
				LoggerHelper.LogError(this, $"{candlesMarketDataRequest.CandleType}{EmbeddedStringLoader.Lookup(1805364609)}{string.Join(EmbeddedStringLoader.Lookup(1805331792), provider.SupportedCandleTypes)}");
				return false;
			}
			InstrumentFeed feed = _securityProvider.GetSecurity(candlesMarketDataRequest.Contract);
			if (feed == null)
			{
				LoggerHelper.LogError(this, $"{EmbeddedStringLoader.Lookup(1805364708)}{candlesMarketDataRequest.Contract}");
				return false;
			}
			// A range already known to be empty is answered at once with no candles.
			if (IsRangeCached(candlesMarketDataRequest.Contract, candlesMarketDataRequest.From, candlesMarketDataRequest.To))
			{
				LoggerHelper.LogDebug(this, $"{EmbeddedStringLoader.Lookup(1805324501)}{candlesMarketDataRequest}{EmbeddedStringLoader.Lookup(1805364808)}");
				RaiseCandlesAsync(request, Array.Empty<VolumeCandle>());
				return true;
			}
			// Runs without awaiting. On failure the continuation logs the error, marks the
			// exception handled and closes the chart request with an empty list, so the consumer
			// still receives begin/end.
			RequestCandlesAsync(feed, provider, candlesMarketDataRequest).ContinueWith(async delegate(Task task)
			{
				if (task.IsFaulted)
				{
					Exception ex = task.Exception?.InnerException;
					LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805366143), ex, true);
					task.Exception?.Handle((Exception _) => true);
					await RaiseCandlesAsync(request, Array.Empty<VolumeCandle>());
				}
			});
			return true;
		}
		return false;
	}

	private async Task RequestAllPricesAsync(AllPricesMarketDataRequest allPricesMarketDataRequest)
	{
		var exchange = allPricesMarketDataRequest.Contract.Instrument.Exchange;
		(DateTime from, DateTime to) = WorkingTimeExtensions.GetWorkingPeriod(exchange, exchange.ToLocalTime(DateTime.UtcNow), allPricesMarketDataRequest.Interval);
		allPricesMarketDataRequest.From = from;
		allPricesMarketDataRequest.To = to;
		if (!TryGetCandleProvider(allPricesMarketDataRequest.Contract, out var provider))
		{
			LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805364291));
			await RaiseAllPricesAsync(allPricesMarketDataRequest, new VolumeCandle());
			return;
		}
		InstrumentFeed feed = _securityProvider.GetSecurity(allPricesMarketDataRequest.Contract);
		if (feed == null)
		{
			LoggerHelper.LogWarn(this, $"{EmbeddedStringLoader.Lookup(1805364317)}{allPricesMarketDataRequest.Contract}");
			await RaiseAllPricesAsync(allPricesMarketDataRequest, new VolumeCandle());
			return;
		}
		Security security = await feed.RequestSecurity(provider);
		if ((object)security == null)
		{
			LoggerHelper.LogWarn(this, $"{EmbeddedStringLoader.Lookup(1805364233)}{allPricesMarketDataRequest.Contract}");
			await RaiseAllPricesAsync(allPricesMarketDataRequest, new VolumeCandle());
			return;
		}
		VolumeCandle candle = await RequestAllPricesCandleAsync(provider, from, to, security, allPricesMarketDataRequest.Contract.TickSize, allPricesMarketDataRequest.RequestId);
		// A null result only logs a warning and raises nothing for this request.
		if (candle == null)
		{
			LoggerHelper.LogWarn(this, $"{EmbeddedStringLoader.Lookup(1805364471)}{allPricesMarketDataRequest.Contract}");
			return;
		}
		await RaiseAllPricesAsync(allPricesMarketDataRequest, candle);
	}

	private bool TryRequestAllPrices(MarketDataRequest request)
	{
		if (request is AllPricesMarketDataRequest allPricesMarketDataRequest)
		{
			// Less-than-a-minute requests without a start time are declined and go to the base
			// provider.
			if (allPricesMarketDataRequest.Interval == AllPriceIntervals.Less1Min && allPricesMarketDataRequest.From == DateTime.MinValue)
			{
				return false;
			}
			// Same fire-and-forget pattern as candles: a faulted task is logged, its exception is
			// marked handled, and an empty VolumeCandle is raised.
			RequestAllPricesAsync(allPricesMarketDataRequest).ContinueWith(async delegate(Task task)
			{
				if (task.IsFaulted)
				{
					Exception ex = task.Exception?.InnerException;
					LoggerHelper.LogError(this, $"{EmbeddedStringLoader.Lookup(1805366107)}{allPricesMarketDataRequest}", ex, true);
					task.Exception?.Handle((Exception _) => true);
					await RaiseAllPricesAsync(allPricesMarketDataRequest, new VolumeCandle());
				}
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// On a cache miss, the first connector that implements ICandleProvider and lists the contract
	/// is chosen. Its three events are subscribed before it is cached for that contract.
	/// </summary>
	private bool TryGetCandleProvider(Contract contract, out ICandleProvider provider)
	{
		if (_candleProviders.TryGetValue(contract, out provider))
		{
			return true;
		}
		foreach (ICandleProvider item in _connectorManager.GetConnectors().OfType<ICandleProvider>())
		{
			if (!item.Contracts.Contains(contract))
			{
				continue;
			}
			item.CandlesSnapshot += OnCandlesSnapshot;
			item.CandlesError += OnCandlesError;
			item.ProgressChanged += OnProgressChanged;
			_candleProviders.TryAdd(contract, item);
			provider = item;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Progress is forwarded only for candle requests still outstanding, and only after switching
	/// to the queue thread.
	/// </summary>
	private async void OnProgressChanged(ICandleProvider provider, OuterCandlesRequest outerRequest, DateTime time)
	{
		if (_candlesRequests.TryGetValue(outerRequest, out var request))
		{
			await _queue.SwitchToQueueThreadAsync();
			RaiseProgressChanged(request, time);
		}
	}

	/// <summary>
	/// Each snapshot is first offered to the all-prices path. It continues here only if it belongs
	/// to a chart candle request, whose entry is removed so it is answered once.
	/// </summary>
	private async void OnCandlesSnapshot(ICandleProvider provider, OuterCandles candles)
	{
		LoggerHelper.LogDebug(this, $"{candles.OuterCandlesRequest}{EmbeddedStringLoader.Lookup(1805366072)}");
		OnAllPricesCandles(provider, candles);
		if (!_candlesRequests.TryRemove(candles.OuterCandlesRequest, out var request))
		{
			return;
		}
		await _queue.SwitchToQueueThreadAsync();
		// Half-open window: OpenTime from StartFrom inclusive up to the chart request's To
		// exclusive.
		Func<VolumeCandle, bool> isInRange = (VolumeCandle candle) => candle.OpenTime >= candles.OuterCandlesRequest.StartFrom && candle.OpenTime < request.To;
		VolumeCandle[] filtered;
		// The candle list is locked during both enumerations.
		lock (candles.Candles)
		{
			filtered = candles.Candles.Where(isInRange).ToArray();
		}
		IList<VolumeCandle> result = filtered;
		// When the filter dropped anything, each dropped candle is logged individually at debug
		// level.
		if (result.Count != candles.Candles.Count)
		{
			LoggerHelper.LogDebug(this, EmbeddedStringLoader.Lookup(1805366033));
			lock (candles.Candles)
			{
				foreach (VolumeCandle item in candles.Candles.Where((VolumeCandle candle) => !isInRange(candle)))
				{
					LoggerHelper.LogDebug(this, $"{EmbeddedStringLoader.Lookup(1805327433)}{item}");
				}
			}
		}
		if (result.Count > _settings.MaxCandlesPerChart)
		{
			LoggerHelper.LogWarn(this, $"{EmbeddedStringLoader.Lookup(1805366239)}{result.Count}{EmbeddedStringLoader.Lookup(1805366205)}{_settings.MaxCandlesPerChart}");
			// Skips the oldest candles so at most MaxCandlesPerChart remain. With 1200 filtered
			// and a limit of 1000 the offset is 200, so the segment covers indexes 200..1199 and
			// keeps the newest candle.
			int offset = result.Count - _settings.MaxCandlesPerChart;
			result = new ArraySegment<VolumeCandle>(filtered, offset, _settings.MaxCandlesPerChart);
		}
		await RaiseCandlesAsync(request, result);
		// Only an empty result with a known Stop is recorded, marking StartFrom..Stop as empty for
		// later IsRangeCached checks.
		if (result.Count == 0 && candles.OuterCandlesRequest.Stop.HasValue)
		{
			LoggerHelper.LogDebug(this, $"{EmbeddedStringLoader.Lookup(1805366168)}{request}");
			AddCachedRange(request.Contract, candles.OuterCandlesRequest.StartFrom, candles.OuterCandlesRequest.Stop.Value);
		}
	}

	/// <summary>
	/// Errors are handled like a snapshot carrying whatever candles the error holds, so the chart
	/// request is still answered, and then a confirmation dialog shows the exception message.
	/// </summary>
	private void OnCandlesError(ICandleProvider provider, OuterCandles candles, Exception exception)
	{
		OnCandlesSnapshot(provider, candles);
		_dialogService.ShowConfirmation(Strings.Error, Strings.CandlesReceiveError + EmbeddedStringLoader.Lookup(1805336453) + exception.Message, true, null);
	}

	/// <summary>
	/// The key combines contract code and exchange. The path is a fixed file name inside a folder
	/// named by that key under the cache root.
	/// </summary>
	private (string, string) GetCacheKeyAndPath(Contract contract)
	{
		string key = contract.Code + EmbeddedStringLoader.Lookup(1805348888) + contract.Exchange;
		string path = Path.Combine(_cachePath, key, EmbeddedStringLoader.Lookup(1805364788));
		return (key, path);
	}

	/// <summary>
	/// Each non-blank line of the file holds two tick counts separated by a comma. A stored range
	/// covers the request when it starts at or before from and ends at or after to: 09:00–17:00
	/// covers 10:00–12:00 but not 08:00–12:00.
	/// </summary>
	private bool IsRangeCached(Contract contract, DateTime from, DateTime to)
	{
		var (key, path) = GetCacheKeyAndPath(contract);
		try
		{
			if (!_cachedRanges.TryGetValue(key, out var ranges))
			{
				if (!File.Exists(path))
				{
					return false;
				}
				ranges = new List<(DateTime, DateTime)>();
				foreach (string line in File.ReadLines(path))
				{
					if (!string.IsNullOrWhiteSpace(line))
					{
						string[] parts = line.Split(',');
						ranges.Add((new DateTime(long.Parse(parts[0])), new DateTime(long.Parse(parts[1]))));
					}
				}
				_cachedRanges.Add(key, ranges);
			}
			foreach (var (start, end) in ranges)
			{
				if (start <= from && end >= to)
				{
					return true;
				}
			}
			return false;
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805364741), ex, true);
			return false;
		}
	}

	/// <summary>
	/// Memory is updated before the file write, so a failed write still suppresses repeat requests
	/// for as long as this instance lives.
	/// </summary>
	private void AddCachedRange(Contract contract, DateTime from, DateTime to)
	{
		var (key, path) = GetCacheKeyAndPath(contract);
		_cachedRanges.GetOrAdd(key).Add((from, to));
		try
		{
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrWhiteSpace(directory))
			{
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}
			// Appends exactly one line with both bounds as tick counts.
			File.AppendAllLines(path, $"{from.Ticks}{EmbeddedStringLoader.Lookup(1805364983)}{to.Ticks}".Yield());
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805364991), ex, true);
		}
	}

	/// <summary>
	/// The three Raise helpers share one pattern: they move to the queue thread and then wrap the
	/// payload in a begin/end pair for the request.
	/// </summary>
	private async Task RaiseLastTradeAsync(MarketDataRequest request, Trade trade)
	{
		await _queue.SwitchToQueueThreadAsync();
		RaiseBeginData(request);
		RaiseNewLastTrade(request, trade);
		RaiseEndData(request);
	}

	private async Task RaiseAllPricesAsync(MarketDataRequest request, VolumeCandle candle)
	{
		await _queue.SwitchToQueueThreadAsync();
		RaiseBeginData(request);
		RaiseNewAllPrices(request, candle);
		RaiseEndData(request);
	}

	private async Task RaiseCandlesAsync(MarketDataRequest request, IEnumerable<VolumeCandle> candles)
	{
		await _queue.SwitchToQueueThreadAsync();
		RaiseBeginData(request);
		RaiseNewCandles(request, candles);
		RaiseEndData(request);
	}

	/// <summary>
	/// Deletes only this contract's range file; entries already loaded into _cachedRanges are not
	/// touched.
	/// </summary>
	public void ClearCache(MarketDataRequest request)
	{
		string path = GetCacheKeyAndPath(request.Contract).Item2;
		try
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805364897), ex, true);
		}
	}

	/// <summary>
	/// Deletes the range file in each subdirectory of the cache root that matches the pattern. A
	/// single catch surrounds the loop, so the first failure ends it.
	/// </summary>
	public void ClearCache()
	{
		try
		{
			foreach (string directory in Directory.EnumerateDirectories(_cachePath, EmbeddedStringLoader.Lookup(1805364925)))
			{
				string path = Path.Combine(directory, EmbeddedStringLoader.Lookup(1805364788));
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805364897), ex, true);
		}
	}
}
