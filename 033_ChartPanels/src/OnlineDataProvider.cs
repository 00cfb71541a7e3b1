/*
 * Adapts one instrument feed and a cumulative trade provider into the events and queries an
 * indicator consumes. Subscribe registers private relay handlers on both sources, each of which
 * re-raises the matching public event, and Unsubscribe removes those same handlers, so the two
 * calls belong together. Fixed profile requests are queued under a lock and sent to the feed. They
 * are settled when the feed reports a candle for their period, and that candle is scaled and
 * raised to listeners. Session, week and month boundary checks defer to the feed and fall back to
 * calendar comparisons when the feed field is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.Indicators;
using OBVENO.Indicators.Technical;
using OBVENO.Strategies.Chart;
using OBVENO.Types;
using Utils.Common.Collections;

internal sealed class OnlineDataProvider : IOnlineDataProvider, IKnowFixedProfiles {
	private readonly InstrumentFeed _clientSession;
	private readonly AlertSink _visualIndicatorsPesenter;
	private readonly IPriceScaler _priceScaler;
	private readonly IRedrawable _calculationsExecutor;
	private readonly MarketDepthGate _implementationsManager;
	private readonly CumulativeTradeProvider _dataUpdateManager;
	/// <summary>
	/// Computed once in the constructor and never changed; when true, depth batches skip the gate
	/// check in DataUpdateManagerOnMarketDepthsChanged.
	/// </summary>
	private readonly bool _fireMarketEvents;

	/// <summary>
	/// Pending fixed profile requests. GetFixedProfile and the feed callback SessionOnCandleFixed
	/// both lock on this list itself before touching it.
	/// </summary>
	private readonly List<FixedProfileRequest> fixedProfileRequests = new List<FixedProfileRequest>();


	/// <summary>
	/// Only indicatorType, priceScaler, implementationsManager and dataUpdateManager are
	/// null-checked. indicatorType is used only to compute the depth flag and is not stored.
	/// </summary>
	public OnlineDataProvider(Type indicatorType, InstrumentFeed clientSession, AlertSink visualIndicatorsPesenter, IPriceScaler priceScaler, IRedrawable calculationsExecutor, MarketDepthGate implementationsManager, CumulativeTradeProvider dataUpdateManager) {
		if (indicatorType is null) {
			throw new ArgumentNullException(nameof(indicatorType));
		}

		if (priceScaler is null) {
			throw new ArgumentNullException(nameof(priceScaler));
		}

		if (implementationsManager == null) {
			throw new ArgumentNullException(nameof(implementationsManager));
		}

		if (dataUpdateManager == null) {
			throw new ArgumentNullException(nameof(dataUpdateManager));
		}

		_calculationsExecutor = calculationsExecutor;
		_clientSession = clientSession;
		_visualIndicatorsPesenter = visualIndicatorsPesenter;
		_priceScaler = priceScaler;
		_implementationsManager = implementationsManager;
		_dataUpdateManager = dataUpdateManager;

		// Depth events pass through unconditionally for non-crypto instruments, for types from
		// this assembly or the chart strategy assembly, and for the listed depth indicators. Any
		// other indicator on a crypto instrument gets depth only while the chart data connector's
		// gate is off.
		_fireMarketEvents =
			// условие, чтобы избежать лишних запросов к истории торгов
			(clientSession.Type != SymbolType.Bitcoins ||
			indicatorType.Assembly == typeof(IOnlineDataProvider).Assembly ||
			indicatorType.Assembly == typeof(ChartStrategy).Assembly ||
			indicatorType == typeof(DOM) ||
			indicatorType == typeof(DomLevels)||
			indicatorType == typeof (DomPower) ||
			indicatorType == typeof(TradingDepthOfMarket));
	}

	public event Action<IEnumerable<MarketDataArg>> NewTrades;
	public event Action<MarketDataArg> BestBidAskChanged;
	public event Action<IEnumerable<MarketDataArg>> MarketDepthsChanged;
	public event Action<CumulativeTrade> NewCumulativeTrade;
	public event Action<CumulativeTrade> UpdateCumulativeTrade;
	public event Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> HistoricalCumulativeTrades;

	public decimal CumulativeDomAsks => _dataUpdateManager.GetCumulativeAsksVolume();

	public decimal CumulativeDomBids => _dataUpdateManager.GetCumulativeBidsVolume();

	/// <summary>
	/// Registers every relay handler; Unsubscribe removes the same method-group handlers from the
	/// same sources.
	/// </summary>
	public void Subscribe() {
		_clientSession.AddFixedProfileHandler(SessionOnCandleFixed);

		_dataUpdateManager.AddBatchDataHandler(DataUpdateManagerOnNewTrades);
		_dataUpdateManager.AddDataHandler(DataUpdateManagerOnBestBidAskChanged);
		_dataUpdateManager.AddDepthBatchHandler(DataUpdateManagerOnMarketDepthsChanged);

		_dataUpdateManager.AddTradeHandler(DataUpdateManagerOnNewCumulativeTrade);
		_dataUpdateManager.AddTradeChangedHandler(DataUpdateManagerOnUpdateCumulativeTrade);
		_dataUpdateManager.AddRequestHandler(DataUpdateManagerOnHistoricalCumulativeTrades);
	}

	public void Unsubscribe() {
		_clientSession.RemoveFixedProfileHandler(SessionOnCandleFixed);

		_dataUpdateManager.RemoveBatchDataHandler(DataUpdateManagerOnNewTrades);
		_dataUpdateManager.RemoveDataHandler(DataUpdateManagerOnBestBidAskChanged);
		_dataUpdateManager.RemoveDepthBatchHandler(DataUpdateManagerOnMarketDepthsChanged);

		_dataUpdateManager.RemoveTradeHandler(DataUpdateManagerOnNewCumulativeTrade);
		_dataUpdateManager.RemoveTradeChangedHandler(DataUpdateManagerOnUpdateCumulativeTrade);
		_dataUpdateManager.RemoveRequestHandler(DataUpdateManagerOnHistoricalCumulativeTrades);
	}

	public void RedrawChart(RedrawArg arg) => _calculationsExecutor.Redraw(arg);
	
	/// <summary>
	/// Results come back through the handler registered with AddRequestHandler, which re-raises
	/// them with their request as HistoricalCumulativeTrades.
	/// </summary>
	public void RequestCumulativeTrades(CumulativeTradesRequest request) {
		_dataUpdateManager.RequestBigTrades(request);
	}

	/// <summary>
	/// Добавить всплывающий алерт
	/// </summary>
	public void AddAlert(string alertId, string alertName, string alertText, System.Windows.Media.Color cryptoMonthAlertColor, System.Windows.Media.Color chartIndicatorAlertColor) {
		_visualIndicatorsPesenter.ShowAlert(alertId, alertName, alertText, cryptoMonthAlertColor, chartIndicatorAlertColor);
	}

	/// <summary>
	/// The fallback compares only the day of the month, so Jan 5 against Feb 5 gives false.
	/// </summary>
	public bool IsNewSession(DateTime time, DateTime prevBarDate) =>
		!(_clientSession is null)
			? _clientSession.IsNewSession(time, prevBarDate)
			: time.Day != prevBarDate.Day;

	public bool IsNewWeek(DateTime time, DateTime prevBarDate) =>
		!(_clientSession is null)
			? _clientSession.IsNewWeek(time, prevBarDate)
			: TimeHelper.WeekNumber(time) != TimeHelper.WeekNumber(prevBarDate);

	/// <summary>
	/// The fallback compares only the month, so March of one year against March of the next gives
	/// false.
	/// </summary>
	public bool IsNewMonth(DateTime time, DateTime prevBarDate) =>
		!(_clientSession is null)
			? _clientSession.IsNewMonth(time, prevBarDate)
			: time.Month != prevBarDate.Month;

	public IEnumerable<MarketDataArg> GetMarketDepthSnapshot() {
		var result = _dataUpdateManager.GetDepthSnapshot();
		return result;
	}

	public event Action<IndicatorCandle, FixedProfilePeriods> FixedProfileReceived;
	public event Action<IndicatorCandle, IndicatorCandle, FixedProfilePeriods> FixedProfileBothCandlesReceived;

	/// <summary>
	/// The request is queued before it is sent, so a reply raised while RequestFixedProfile is
	/// still running can still find it.
	/// </summary>
	public void GetFixedProfile(FixedProfileRequest request){
		lock (fixedProfileRequests) {
			fixedProfileRequests.Add(request);
		}

		_clientSession.RequestFixedProfile(request);
	}

	/// <summary>
	/// Takes and removes, within one lock, every pending request whose Period matches. For example,
	/// two queued requests for the same period are both cleared, yet each event fires only once. A
	/// candle with no matching request raises nothing.
	/// </summary>
	private void SessionOnCandleFixed(Candle candle, FixedProfilePeriods profilePeriods) {
		FixedProfileRequest[] requests;
		lock (fixedProfileRequests) {
			requests = fixedProfileRequests.Where(x => x.Period == profilePeriods).ToArray();
			fixedProfileRequests.RemoveWhere(x => x.Period == profilePeriods);
		}

		if (!requests.Any())
			return;

		// Price scaling is applied before conversion at the feed's tick size.
		// FixedProfileBothCandlesReceived also receives the unscaled candle, converted at the same
		// tick size.
		var indicatorCandle = candle.ScaleIt(_priceScaler.ScaleValue, _priceScaler.ScaleToLower, true).IndicatorCandle((decimal)_clientSession.TickSize);
		FixedProfileReceived?.Invoke(indicatorCandle, profilePeriods);
		FixedProfileBothCandlesReceived?.Invoke(indicatorCandle, candle.IndicatorCandle((decimal)_clientSession.TickSize), profilePeriods);
	}


	/// <summary>
	/// Each relay copies the event to a local before invoking it, so a listener removed between the
	/// null check and the call cannot cause a null dereference.
	/// </summary>
	private void DataUpdateManagerOnNewTrades(IEnumerable<MarketDataArg> trades) {
		var handler = NewTrades;
		handler?.Invoke(trades);
	}

	private void DataUpdateManagerOnBestBidAskChanged(MarketDataArg bestBidAsk) {
		var handler = BestBidAskChanged;
		handler?.Invoke(bestBidAsk);
	}

	private void DataUpdateManagerOnMarketDepthsChanged(IEnumerable<MarketDataArg> marketDepth) {
		// When _fireMarketEvents is false, a batch is dropped whenever the gate's IsEnabled()
		// returns true, and those updates are not replayed later.
		if (_fireMarketEvents || !_implementationsManager.IsEnabled()) {
			var handler = MarketDepthsChanged;
			handler?.Invoke(marketDepth);
		}
	}

	private void DataUpdateManagerOnNewCumulativeTrade(CumulativeTrade trade) {
		var handler = NewCumulativeTrade;
		handler?.Invoke(trade);
	}

	private void DataUpdateManagerOnUpdateCumulativeTrade(CumulativeTrade trade) {
		var handler = UpdateCumulativeTrade;
		handler?.Invoke(trade);
	}

	private void DataUpdateManagerOnHistoricalCumulativeTrades(CumulativeTradesRequest request, IEnumerable<CumulativeTrade> cumulativeTrades) {
		var handler = HistoricalCumulativeTrades;
		handler?.Invoke(request, cumulativeTrades);
	}
}
