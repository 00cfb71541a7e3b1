/*
 * Holds the state behind one chart and turns incoming market data into chart updates. The chart
 * shows either an instrument feed or, when `marketFeed` is set, a spread feed.
 * `CreateCandleSeries` must run before `SubscribeCandles` and `LoadCandles`, because both read
 * `Series`. Ticks reach `Series` through `OnNewTicks` (attached by `SubscribeInstrument`) or
 * `OnFeedTicks` (attached by `LoadCandles` or `StartFeedTicks`). The series' events then call
 * `OnNewCandle`, `OnCandleRemoved` and `OnCandleChanged`, which refresh indicator panel bounds.
 * Every visible change is announced through `ChartChanged`, with an argument naming what to
 * redraw. Most panel work locks the `panels` list, and candle scans lock `Candles.SyncRoot`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using SyveFen;
using SyveFen.Chartingg;
using static SyveFen.Chartingg.ChartControl;
using OBVENO.DataFeedsCore.Statistics;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings.Charting;
using static BRARIVIA.Rendering.DrawingLayout;
using Utils.Common;
using Utils.Common.Logging;
using Candle = OBVENO.Types.Candle;
using ObsoleteHelper = Utils.Common.DelegateExtensions;
using IPanel = SyveFen.Indicators.other.IPanel;
using TimeFrameSelectorExtensions = BRARIVIA.Controls.Chart.TimeFrameSelector.TimeFrameParametersExtensions;

public sealed class ChartModel : BaseLoggerSource, AlertSink, IPriceScaler, IRedrawable
{
	private readonly PathProvider pathProvider;

	private readonly ChartParameters chartParameters;

	private readonly IIndicatorFactory indicatorFactory;

	private readonly ChartViewModel chartViewModel;

	private readonly ITradingManager tradingManager;

	private readonly IChartStrategyManager strategyManager;

	private readonly IDataFeedSession dataFeedSession;

	private InstrumentFeed instrument;

	private CumulativeTradeProvider cumulativeTrades;

	/// <summary>
	/// Subscription flag, 0 or 1, changed only through `Interlocked`. `SubscribeInstrument`
	/// attaches its handlers only when it flips the flag from 0 to 1. The `Instrument` setter and
	/// `UnsubscribeInstrument` set it back to 0.
	/// </summary>
	private int isSubscribed;

	/// <summary>
	/// Scaled copy of a big trade, used only when `ChartScale` is not 1. `ScaleBigTrade` replaces
	/// it for new trades and updates it in place for trade updates.
	/// </summary>
	private BigTrade scaledBigTrade;

	/// <summary>
	/// Time of the last tick handed to `Series`. In `OnNewTicks` this is the scaled tick's time.
	/// </summary>
	public DateTime lastTickTime;

	/// <summary>
	/// Running maxima of per-level cluster values over the candles scanned since the last
	/// `ResetLevels`. That method sets each of them to 1, and `UpdateCandleLevels` only raises
	/// them.
	/// </summary>
	private decimal maxVolume;

	private int maxIndex;

	private int minIndex;

	private decimal maxBid;

	private decimal maxAsk;

	/// <summary>
	/// Held as an absolute value: `UpdateCandleLevels` stores `Math.Abs` of the candle's most
	/// negative delta.
	/// </summary>
	private decimal maxNegativeDelta;

	private decimal maxPositiveDelta;

	private int maxTicks;

	private uint maxTime;

	/// <summary>
	/// Last price in scaled price levels. `OnNewTicks` scales the last tick's price, while
	/// `OnFeedTicks` takes the last candle's close. `UpdateAxisSizes` measures its formatted text
	/// to size the axis.
	/// </summary>
	public int scaledPrice;

	private DrawingObjectManager drawingObjects;

	private CandleCreator series;

	/// <summary>
	/// When non-null, the chart shows this spread feed instead of `Instrument`. `HasMarketFeed`
	/// tests it, and the price, time and format members read it first.
	/// </summary>
	public SpreadSeries marketFeed;

	/// <summary>
	/// In historical mode `FindBarIndex` rejects times more than a minute past the last candle,
	/// `LoadCandles` skips the tick replay, and the title gains a suffix.
	/// </summary>
	public bool isHistorical;

	public bool isFrozen;

	/// <summary>
	/// When set, the next `OnNewTicks` call first reloads the print ticks for this date from the
	/// instrument. It then appends only incoming ticks later than this time, and clears the field.
	/// </summary>
	public DateTime? pendingTickTime;

	/// <summary>
	/// The chart shows the continuous contract; kept with the chart's settings.
	/// </summary>
	public bool lll { get; set; }

	public bool IsLocked { get; set; }

	public BarStatistics defaultTemplate = new BarStatistics(new ChartParameters(new ChartTradingSettings()));

	/// <summary>
	/// Formatted with the feed's or instrument's tick size, not the chart `Step`.
	/// </summary>
	public string lastPriceText = string.Empty;

	/// <summary>
	/// The last trade's price in ticks, unscaled.
	/// </summary>
	public int LastPrice { get; private set; }

	/// <summary>
	/// `Firspos` and `Secondpos` are bar positions, with -1 meaning unset. `UpdateHistoryRange`
	/// turns them into times.
	/// </summary>
	public HistoryDiapason historyRange = new HistoryDiapason();

	/// <summary>
	/// Also the lock object for every panel operation in this class.
	/// </summary>
	public List<IPanel> panels = new List<IPanel>();

	public List<IPanel> Panels => panels;

	/// <summary>
	/// `LoadCandles` replaces this with the store owned by `Series`.
	/// </summary>
	private CandlesStore candles = new CandlesStore();

	/// <summary>
	/// Only `platform`, `drawingObjectsFactory` and `commandTemplateHandler` are checked for null.
	/// `chartViewModel` is used right away to get the data feed session.
	/// </summary>
	public ChartModel(ChartParameters parameters, IIndicatorFactory indicatorFactory, IAlertsSettingsProvider alertsSettings, PathProvider platform, IDrawingObjectStore drawingObjectsFactory, ChartViewModel chartViewModel, ITradingManager tradingManager, IChartStrategyManager commandTemplateHandler)
	{
		if (platform == null)
		{
			throw new ArgumentNullException("platform");
		}
		if (drawingObjectsFactory == null)
		{
			throw new ArgumentNullException("drawingObjectsFactory");
		}
		if (commandTemplateHandler == null)
		{
			throw new ArgumentNullException("commandTemplateHandler");
		}
		base.LoggerName = "Chart";
		chartParameters = parameters;
		this.indicatorFactory = indicatorFactory;
		pathProvider = platform;
		this.chartViewModel = chartViewModel;
		this.tradingManager = tradingManager;
		strategyManager = commandTemplateHandler;
		dataFeedSession = chartViewModel.GetChartStorage();
		chartParameters.PropertyChanged += OnChartParametersChanged;
		DrawingObjects = new DrawingObjectManager(drawingObjectsFactory);
		// The callback runs for any instrument's name. It redraws drawings only when the name
		// matches the instrument shown at the moment of the call.
		DrawingObject.AddInstrumentChangedHandler(new Action<string>(uniqueName =>
		{
			if (Instrument != null && Instrument.UniqueName == uniqueName)
			{
				ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Drawings);
			}
		}));
		// `scaledPrice` is still 0 here, so the axis is first sized from the formatted text of 0.
		UpdateAxisSizes();
	}

	public event Action<int, bool> BarCountChanged;

	public event EventHandler Refreshed;

	public event Action<DateTime, DateTime, bool> HistoryRangeChanged;

	public event Action<ChartChangedArgs> ChartChanged;

	public decimal GetMaxVolume()
	{
		return maxVolume;
	}

	private void SetMaxVolume(decimal value)
	{
		maxVolume = value;
	}

	public int GetMaxIndex()
	{
		return maxIndex;
	}

	public void SetMaxIndex(int value)
	{
		maxIndex = value;
	}

	public int GetMinIndex()
	{
		return minIndex;
	}

	public void SetMinIndex(int value)
	{
		minIndex = value;
	}

	public decimal GetMaxBid()
	{
		return maxBid;
	}

	private void SetMaxBid(decimal value)
	{
		maxBid = value;
	}

	public decimal GetMaxAsk()
	{
		return maxAsk;
	}

	private void SetMaxAsk(decimal value)
	{
		maxAsk = value;
	}

	public decimal GetMaxNegativeDelta()
	{
		return maxNegativeDelta;
	}

	private void SetMaxNegativeDelta(decimal value)
	{
		maxNegativeDelta = value;
	}

	public decimal GetMaxPositiveDelta()
	{
		return maxPositiveDelta;
	}

	private void SetMaxPositiveDelta(decimal value)
	{
		maxPositiveDelta = value;
	}

	public int GetMaxTicks()
	{
		return maxTicks;
	}

	private void SetMaxTicks(int value)
	{
		maxTicks = value;
	}

	public uint GetMaxTime()
	{
		return maxTime;
	}

	private void SetMaxTime(uint value)
	{
		maxTime = value;
	}

	/// <summary>
	/// Feed and order-book prices are in ticks, so they are multiplied by the tick size. For
	/// example, 4012 ticks at 0.25 gives 1003.00. If there is no spread feed and no best ask, or
	/// reading them throws (for example, `Instrument` is null), the result is 0.
	/// </summary>
	public decimal Ask
	{
		get
		{
			try
			{
				if (HasMarketFeed())
				{
					return (decimal)marketFeed.Ask * (decimal)marketFeed.TickSize;
				}
				if (Instrument.Dom.BestAsk != null)
				{
					return (decimal)Instrument.Dom.BestAsk.price * (decimal)Instrument.TickSize;
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogDebug(this, "get_Ask() Error has occurred.", ex);
			}
			return decimal.Zero;
		}
	}

	/// <summary>
	/// Same rules as `Ask`, using the bid side.
	/// </summary>
	public decimal Bid
	{
		get
		{
			try
			{
				if (HasMarketFeed())
				{
					return (decimal)marketFeed.Bid * (decimal)marketFeed.TickSize;
				}
				if (Instrument.Dom.BestBid != null)
				{
					return (decimal)Instrument.Dom.BestBid.price * (decimal)Instrument.TickSize;
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogDebug(this, "get_Bid() Error has occurred.", ex);
			}
			return decimal.Zero;
		}
	}

	/// <summary>
	/// Uses the spread feed's last bar time, otherwise the instrument's current time. Local
	/// `DateTime.Now` is the fallback when neither gives a value.
	/// </summary>
	public DateTime GetCurrentTime()
	{
		if (HasMarketFeed())
		{
			return marketFeed?.GetLastBarTime() ?? DateTime.Now;
		}
		return Instrument?.GetCurrentTime() ?? DateTime.Now;
	}

	public int Digits
	{
		get
		{
			if (HasMarketFeed())
			{
				return marketFeed?.Digits ?? 0;
			}
			return Instrument?.Digits ?? 0;
		}
	}

	/// <summary>
	/// A spread feed always reports a zero offset.
	/// </summary>
	public int TimeZone
	{
		get
		{
			if (HasMarketFeed())
			{
				return 0;
			}
			return Instrument?.TimeZone ?? 0;
		}
	}

	public DrawingObjectManager DrawingObjects
	{
		get
		{
			return drawingObjects;
		}
		set
		{
			drawingObjects = value;
		}
	}

	public InstrumentFeed Instrument
	{
		get
		{
			return instrument;
		}
		set
		{
			// The cast to object makes this a reference comparison. On change, the
			// cumulative-trade provider tied to the old instrument is dropped, and the
			// subscription flag is cleared so `SubscribeInstrument` attaches to the new feed. The
			// setter does not detach handlers from the old feed; `UnsubscribeInstrument` does that
			// for whichever instrument is current when it is called.
			if ((object)instrument != value)
			{
				ReleaseCumulativeTrades();
				Interlocked.Exchange(ref isSubscribed, 0);
				instrument = value;
				UpdateAxisSizes();
			}
		}
	}

	public CandleCreator Series
	{
		get
		{
			return series;
		}
		private set
		{
			series = value;
		}
	}

	public bool HasMarketFeed()
	{
		return marketFeed != null;
	}

	public bool IsRussianMarket()
	{
		InstrumentFeed feed = Instrument;
		return feed != null && feed.IsRussianInstrument;
	}

	public CandlesStore Candles
	{
		get
		{
			return candles;
		}
		set
		{
			candles = value;
		}
	}

	/// <summary>
	/// Hooks the panel's change event, so that moving an indicator re-homes it through
	/// `OnIndicatorPanelChanging`.
	/// </summary>
	public void AddPanel(IPanel panel)
	{
		lock (panels)
		{
			panel.OnChangingPanel += OnIndicatorPanelChanging;
			panels.Add(panel);
		}
	}

	/// <summary>
	/// Re-homes an indicator after its panel target changes. Empty panels are removed first, and
	/// their ids are taken out of the indicator's provider list, except id "0". Target "0" gets a
	/// new panel with id "0". Target "visual" gets a new panel whose id is one above the largest
	/// numeric id. Any other id adds the indicator to the existing panel with that id, unless it is
	/// already there. Errors are logged, not thrown.
	/// </summary>
	private void OnIndicatorPanelChanging(Indicator indicator)
	{
		try
		{
			// Off the UI thread this only logs; the work still runs on the calling thread.
			if (!System.Windows.Application.Current.Dispatcher.Thread.Equals(Thread.CurrentThread))
			{
				ChartPanels.ChartPanelViewModel2 host = chartViewModel.GetChartHost();
				LoggerHelper.LogDebug(host, "Platform.Chart.ChartControl.AddIndicatorToPanel Trying Invoke from another thread...", Array.Empty<object>());
			}
			lock (panels)
			{
				// `ToList` takes a snapshot because `RemovePanel` removes from `panels` while the
				// loop runs. `RemovePanel` takes the same lock again, which `Monitor` allows on
				// the same thread.
				foreach (IPanel emptyPanel in panels.Where(p => p.IsEmpty).ToList())
				{
					RemovePanel(emptyPanel);
					lock (indicator.DataProvider.Panels)
					{
						if (emptyPanel.Id != "0" && indicator.DataProvider.Panels.Contains(emptyPanel.Id))
						{
							indicator.DataProvider.Panels.Remove(emptyPanel.Id);
						}
					}
				}
			}
			string panelId = indicator.Panel;
			if (panelId == "0" || panelId == "visual")
			{
				IndicatorPanel newPanel;
				if (panelId == "0")
				{
					newPanel = new IndicatorPanel("0", indicatorFactory, strategyManager, chartViewModel);
				}
				else
				{
					// Example: panels with ids "0", "1" and "3" give a new id of "4". Ids that are
					// not numbers are logged and skipped.
					int maxId = 0;
					lock (panels)
					{
						foreach (IPanel item in panels)
						{
							try
							{
								int id = Convert.ToInt32(item.Id);
								if (id > maxId)
								{
									maxId = id;
								}
							}
							catch (Exception ex)
							{
								LoggerHelper.LogDebug(this, "AddIndicatorToPanel() Unable to convert panel id: ", ex);
							}
						}
					}
					maxId++;
					newPanel = new IndicatorPanel(indicatorFactory, strategyManager, chartViewModel);
					newPanel.Id = maxId.ToString();
				}
				// The id is registered only once in the indicator's provider list.
				if (!indicator.DataProvider.Panels.Contains(newPanel.Id))
				{
					indicator.DataProvider.Panels.Add(newPanel.Id);
				}
				indicator.Panel = newPanel.Id;
				newPanel.AddIndicator(indicator);
				AddPanel(newPanel);
			}
			else
			{
				IPanel panel = panels.FirstOrDefault(p => p.Id == panelId);
				if (panel != null && !panel.ContainsIndicator(indicator))
				{
					panel.AddIndicator(indicator);
				}
			}
			ChartChanged?.Invoke(ChartChangedArgs.Panels);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, "AddIndicatorToPanel() Error has occurred.", ex, true);
		}
	}

	/// <summary>
	/// Renumbers every panel except the one with id "0" and any with an empty id, as 1..n in the
	/// order of their current ids. The list order itself is unchanged. The ids are sorted as
	/// strings, so "1", "10", "2" become 1, 2, 3 in that order.
	/// </summary>
	public void SortPanels()
	{
		lock (panels)
		{
			List<IPanel> ordered = panels.Where(p => p.Id != string.Empty && p.Id != "0").OrderBy(p => p.Id).ToList();
			int nextId = 0;
			foreach (IPanel item in ordered)
			{
				nextId++;
				if (!(item.Id == nextId.ToString()))
				{
					item.Id = nextId.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Unlike `AddPanel`, this does not hook the panel's change event.
	/// </summary>
	public void InsertPanelFirst(IPanel panel)
	{
		lock (panels)
		{
			panels.Insert(0, panel);
		}
	}

	/// <summary>
	/// The panel is deleted even if it is not in the list. Its id is then removed from every
	/// remaining panel, and drawings placed on it are dropped.
	/// </summary>
	public void RemovePanel(IPanel panel)
	{
		lock (panels)
		{
			if (panels.Contains(panel))
			{
				panels.Remove(panel);
			}
			panel.Delete();
			foreach (IPanel item in panels)
			{
				item.RemovePanelId(panel.Id);
			}
			DrawingObjects.RemoveFromPanel(panel);
		}
	}

	/// <summary>
	/// If one panel's `Delete` throws, the rest are not processed, the list is not cleared, and the
	/// error is only logged.
	/// </summary>
	public void RemoveAllPanels()
	{
		try
		{
			lock (panels)
			{
				foreach (IPanel item in panels)
				{
					item.Delete();
					DrawingObjects.RemoveFromPanel(item);
				}
				panels.Clear();
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "ClearIndicatorPanels() Error has occurred.\n", ex);
		}
	}

	/// <summary>
	/// Returns the summed heights of bottom panels: horizontal panels first, vertical panels
	/// second. Overlay panels and panels not shown at the bottom are skipped.
	/// </summary>
	public Tuple<int, int> GetPanelsHeight(BarsType barsType)
	{
		int horizontalHeight = 0;
		int verticalHeight = 0;
		lock (panels)
		{
			foreach (IPanel item in panels)
			{
				if (!item.OverlayOnPrice && item.IsVisibleAtBottomPanels)
				{
					if (item.IsVerticalPanel)
					{
						verticalHeight += item.Height;
					}
					else
					{
						horizontalHeight += item.Height;
					}
				}
			}
		}
		return new Tuple<int, int>(horizontalHeight, verticalHeight);
	}

	public void SyncPanelsToDrawings()
	{
		DrawingObjects.AssignPanels(panels);
	}

	/// <summary>
	/// Hit-tests bottom panels. A horizontal panel matches `y` from its splitter's Y down to
	/// `Point.Y + Height`. A vertical panel matches `x` the same way, with `Height` acting as its
	/// width. The first match in list order wins, and the result is null when nothing matches.
	/// </summary>
	public IPanel FindPanel(int y, int x, BarsType barsType)
	{
		IPanel result;
		lock (panels)
		{
			result = panels.FirstOrDefault(p => !p.IsHidden && !p.OverlayOnPrice && ((!p.IsVerticalPanel && y >= p.Splitter.Y && y <= p.Point.Y + p.Height) || (p.IsVerticalPanel && x >= p.Splitter.X && x <= p.Point.X + p.Height)));
		}
		return result;
	}

	/// <summary>
	/// Inside the candle range, returns the bar whose begin time is at or before `time` and whose
	/// next bar begins after it. Outside the range, it extrapolates using the average seconds per
	/// bar. Example: 100 candles spanning 6000 s give 60 s per bar, so a time 300 s after the last
	/// begin gives 99 + 5 = 104. Times before the first candle give negative indices. No candles
	/// gives 0.
	/// </summary>
	public int GetBarIndexAt(DateTime time)
	{
		if (Candles.Count == 0)
		{
			return 0;
		}
		if (time > Candles.LastCandle.BeginTime || time < Candles[0].BeginTime)
		{
			int chartAccuracy;
			TimeSpan timeSpan = Candles.TotalTime;
			try
			{
				if (timeSpan.TotalSeconds == 0.0)
				{
					timeSpan = Candles.LastCandle.LastTime - Candles[0].BeginTime;
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogDebug(this, "Exception.\n", ex);
			}
			double totalSeconds = timeSpan.TotalSeconds;
			// Integer division, floored at 1 so the divisions below never divide by zero.
			chartAccuracy = Math.Max(1, (int)totalSeconds / Candles.Count);
			if (time > Candles.LastCandle.BeginTime)
			{
				int barsPastLast = Convert.ToInt32((time - Candles.LastCandle.BeginTime).TotalSeconds / chartAccuracy);
				return Candles.Count - 1 + barsPastLast;
			}
			return -Convert.ToInt32((Candles[0].BeginTime - time).TotalSeconds / chartAccuracy);
		}
		if (Candles.LastCandle.BeginTime == time)
		{
			return Candles.Count - 1;
		}
		// The last bar was handled above, so the scan starts one before it.
		lock (Candles.SyncRoot)
		{
			for (int bar = Candles.Count - 2; bar >= 0; bar--)
			{
				if (Candles[bar].BeginTime <= time && Candles[bar + 1].BeginTime > time)
				{
					return bar;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the last bar beginning at or before `time`. It returns -1 when `time` precedes every
	/// bar, when an exception is logged, or in historical mode when `time` is more than a minute
	/// past the last candle's `LastTime`.
	/// </summary>
	public int FindBarIndex(DateTime time)
	{
		int result;
		try
		{
			if (isHistorical)
			{
				DateTime dateTime = time;
				DateTime lastTime = Candles.LastCandle.LastTime;
				if (dateTime > lastTime.AddMinutes(1.0))
				{
					return -1;
				}
			}
			lock (Candles.SyncRoot)
			{
				for (int bar = Candles.Count - 1; bar >= 0; bar--)
				{
					if (time >= Candles[bar].BeginTime)
					{
						return bar;
					}
				}
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "Exception.\n", ex);
		}
		result = -1;
		return result;
	}

	/// <summary>
	/// Rebuilds `Series` for the current time frame. The tick size is the feed's or instrument's
	/// tick size times `ChartScale`, so 0.25 × 4 gives 1.00. A candle provider from the data feed
	/// session takes priority; otherwise a builder is chosen by period. Each branch casts
	/// `PeriodParameters` to the type that period needs, so a mismatched type throws
	/// `InvalidCastException`.
	/// </summary>
	public void CreateCandleSeries()
	{
		decimal tickSize = ((!HasMarketFeed()) ? ((decimal)(Instrument?.TickSize ?? 0.0) * (decimal)chartParameters.ChartScale) : ((decimal)(marketFeed?.TickSize ?? 0.0) * (decimal)chartParameters.ChartScale));
		(Series as IDisposable)?.Dispose();
		var timeFrame = chartParameters.TimeFrame;
		ChartPeriod period = timeFrame.Period;
		if (dataFeedSession.TryGetCandleProvider(Instrument, timeFrame, out ICandleProvider result))
		{
			Series = new CandleProviderAdapter(result, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Time)
		{
			MinuteTimeFrame minuteTimeFrame = (MinuteTimeFrame)timeFrame.PeriodParameters;
			if (minuteTimeFrame.TimeFrame != TF.Custom)
			{
				Series = new TimeFrameCandleBuilder(minuteTimeFrame.TimeFrame, tickSize, Instrument);
			}
			else
			{
				Series = new CustomTimeFrameCandleBuilder(minuteTimeFrame.CustomTimeFrame, tickSize, Instrument);
			}
		}
		else if (period == ChartPeriod.Tick)
		{
			PeriodTimeFrame periodTimeFrame = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new TickCountCandleBuilder(periodTimeFrame.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Volume)
		{
			PeriodTimeFrame periodTimeFrame2 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new RenkoCandleBuilder(periodTimeFrame2.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Point)
		{
			PeriodTimeFrame periodTimeFrame3 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new RenkoStepCandleBuilder(periodTimeFrame3.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Klinefx)
		{
			RangeUsTimeFrame rangeUsTimeFrame = (RangeUsTimeFrame)timeFrame.PeriodParameters;
			Series = new TickCandleBuilder(rangeUsTimeFrame.OpenOffset, rangeUsTimeFrame.TickTrend, rangeUsTimeFrame.TickReversal, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Footstamp)
		{
			PeriodTimeFrame periodTimeFrame4 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new HighLowRangeCandleBuilder(periodTimeFrame4.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.VolumeDelta)
		{
			PeriodTimeFrame periodTimeFrame5 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new RangeBarBuilder(periodTimeFrame5.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Range)
		{
			PeriodTimeFrame periodTimeFrame6 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new TickCandleAggregator(periodTimeFrame6.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.RangeBar)
		{
			PeriodTimeFrame periodTimeFrame7 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new VolumeCandleBuilder(periodTimeFrame7.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Renko)
		{
			PeriodTimeFrame periodTimeFrame8 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new DeltaCandleBuilder(periodTimeFrame8.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.PriceChange)
		{
			PeriodTimeFrame periodTimeFrame9 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new SecondsCandleBuilder(periodTimeFrame9.Period, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Reversal)
		{
			ReversalTimeFrame reversalTimeFrame = (ReversalTimeFrame)timeFrame.PeriodParameters;
			Series = new RangeCandleBuilder(reversalTimeFrame.Value, reversalTimeFrame.Probe, tickSize, Instrument);
		}
		else if (period == ChartPeriod.Popcorn)
		{
			PeriodTimeFrame periodTimeFrame10 = (PeriodTimeFrame)timeFrame.PeriodParameters;
			Series = new PriceLevelBarBuilder(periodTimeFrame10.Period, tickSize);
		}
		else if (period == ChartPeriod.CumulativeTrades)
		{
			CumulativeTradesTimeFrame cumulativeTradesTimeFrame = (CumulativeTradesTimeFrame)timeFrame.PeriodParameters;
			Series = new BigTradeCandleBuilder(cumulativeTradesTimeFrame.Minimum, cumulativeTradesTimeFrame.Maximum, tickSize);
		}
		CandleCreator series = Series;
		// The series is named after the spread feed or the instrument, or the empty string when
		// neither has a name.
		if (series != null)
		{
			string name = !HasMarketFeed() ? Instrument?.Name : marketFeed?.Name;
			series.Name = name ?? string.Empty;
		}
	}

	/// <summary>
	/// Property names are matched by substring, so any name containing "ClusterSettings" or "Step"
	/// triggers the extra work. `Parameters` is raised for every change.
	/// </summary>
	private void OnChartParametersChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName?.Contains("ClusterSettings") ?? false)
		{
			// Whole-chart proportional mode needs maxima over all candles, so every candle is rescanned.
			if (chartParameters.ClusterSettings.ProportionalMode == ClusterSettings.ProportionalModes.WholeChart)
			{
				RecalculateAllCandles();
			}
		}
		else if (e.PropertyName?.Contains("Step") ?? false)
		{
			UpdateAxisSizes();
		}
		ChartChanged?.Invoke(ChartChangedArgs.Parameters);
	}

	/// <summary>
	/// Applies the display scale stored in the parameters: the axis text is measured again and the
	/// chart redraws with the new factors.
	/// </summary>
	public void ApplyDpi()
	{
		UpdateAxisSizes();
		ChartChanged?.Invoke(ChartChangedArgs.Parameters);
	}

	/// <summary>
	/// Prepares the engine for the instrument about to be loaded: the level maxima start over.
	/// </summary>
	public void Initialize()
	{
		ResetLevels();
	}

	/// <summary>
	/// Sizes the axes from the text of the current price in the axis font. The axis text height is
	/// the measured height + 1, and the bottom axis is height + 7. The axis width is the text width
	/// + 15, but never less than 55: a 48 px text gives 63, a 30 px text gives 55.
	/// </summary>
	public void UpdateAxisSizes()
	{
		System.Drawing.Size size = MeasureStringInstance.MeasureString(FormatPrice((double)scaledPrice), chartParameters.Settings.Axisfont);
		int textHeight = Convert.ToInt32(size.Height);
		chartParameters.TextHeightOnAxis = Convert.ToInt32(textHeight + 1);
		chartParameters.BottomAxisHeight = Convert.ToInt32(textHeight + 7);
		chartParameters.AxisWidth = Math.Max(55, size.Width + 15);
	}

	public void AddDrawingObject(DrawingObject drawingObject)
	{
		// Passes whether a spread feed is shown, along with the object.
		DrawingObjects.ReplaceObject(drawingObject, HasMarketFeed());
		ChartChanged?.Invoke(ChartChangedArgs.Drawings);
		RaiseRefreshed();
	}

	public void HideDrawingObject(DrawingObject drawingObject)
	{
		DrawingObjects.PersistObject(drawingObject, true);
		ChartChanged?.Invoke(ChartChangedArgs.Drawings);
		RaiseRefreshed();
	}

	/// <summary>
	/// Deletes the selected drawings for the current instrument, then notifies.
	/// </summary>
	public void RefreshDrawingObjects()
	{
		try
		{
			DrawingObjects.TryDeleteSelected(Instrument);
			RaiseRefreshed();
			ChartChanged?.Invoke(ChartChangedArgs.Drawings);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "!!! ERROR removing all drawing objects: ", ex);
		}
	}

	/// <summary>
	/// The object is deleted first, then removed from the manager under the manager's lock. The
	/// redraw goes straight to the view model instead of through `ChartChanged`.
	/// </summary>
	public void DeleteDrawingObject(DrawingObject drawingObject)
	{
		drawingObject.Delete();
		DrawingObjectManager manager = DrawingObjects;
		lock (manager)
		{
			manager.RemoveObject(drawingObject);
		}
		chartViewModel.DrawNow(ChartChangedArgs.Drawings);
		RaiseRefreshed();
	}

	public void ClearDrawings()
	{
		DrawingObjects.ClearObjects(Instrument);
		RaiseRefreshed();
	}

	public void ClearInstrumentDrawings()
	{
		DrawingObjects.PasteObjects(chartViewModel, Instrument.UniqueName);
		RaiseRefreshed();
	}

	public void ClearAllDrawings()
	{
		DrawingObjects.RestoreSnapshot();
		RaiseRefreshed();
	}

	public void AddDrawingObjects(List<DrawingObject> objects)
	{
		DrawingObjects.SetObjects(objects);
		RaiseRefreshed();
	}

	public void RaiseRefreshed()
	{
		Refreshed?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Panel assignments are written into the drawings before the template is built. Only panels
	/// with `NeedSerialize` are saved. On any error the message is logged and an empty template is
	/// returned.
	/// </summary>
	public ChartTemplate CreateChartTemplate(bool alwaysOnTop, ChartTradingSettings tradingSettings)
	{
		SyncPanelsToDrawings();
		try
		{
			ChartTemplate template = new ChartTemplate
			{
				ScaleByLowerValue = chartParameters.ScaleByLowerValue,
				ChartScale = chartParameters.CustomScale,
				UseAutoScale = chartParameters.UseAutoScale,
				colorsettings = chartParameters.Settings,
				clusterSettings = chartParameters.ClusterSettings,
				ShowValueArea = chartParameters.ShowValueArea,
				ShowPoc = chartParameters.ShowPoc,
				AlwaysOnTop = alwaysOnTop,
				PaintingMode = chartParameters.CrosshairMode,
				ClusterWidth = chartParameters.BarsWidth,
				BarsType = chartParameters.BarsType,
				RowHeight = chartParameters.RowsHeight,
				ChangeHeightmanualy = chartParameters.IsAutoScaleDisabled,
				TradingSettings = tradingSettings,
				typeHistogram = chartParameters.TypeHistogram,
				ShowHistogram = false,
				ShowingDigital = chartParameters.ShowingDigital,
				UseOpacility = chartParameters.UseOpacility,
				ShowTxtMouse = chartParameters.ShowTxtMouse,
				VisibleCrossHair = chartParameters.VisibleCrossHair,
				Version = 1
			};
			lock (panels)
			{
				foreach (IPanel panel in panels)
				{
					if (panel.NeedSerialize)
					{
						template.Panels.Add(panel.GetSettings());
					}
				}
			}
			return template;
		}
		catch (Exception x)
		{
			LoggerHelper.LogError(this, x.Message, Array.Empty<object>());
		}
		return new ChartTemplate();
	}

	/// <summary>
	/// With a spread feed, a new session is simply a change of calendar day, so 23:59 and 00:01 the
	/// next day give true. For an instrument, `Local` times are re-tagged as `Unspecified` with the
	/// same ticks, with no conversion, before the instrument's own session check.
	/// </summary>
	public bool IsNewSessionBetween(DateTime first, DateTime second)
	{
		if (HasMarketFeed())
		{
			return first.Day != second.Day;
		}
		if (first.Kind == DateTimeKind.Local)
		{
			first = new DateTime(first.Ticks, DateTimeKind.Unspecified);
		}
		if (second.Kind == DateTimeKind.Local)
		{
			second = new DateTime(second.Ticks, DateTimeKind.Unspecified);
		}
		return Instrument.IsNewSession(first, second);
	}

	/// <summary>
	/// Builds the data source for one indicator. Offline providers get a fresh `CandleCreator` with
	/// tick size 1, named like `Series`, which must therefore exist; online ones share `Series`.
	/// The cumulative-trade provider is created and subscribed once, then shared by every provider
	/// until it is released. Offline providers also get their trading manager wrapped in a
	/// forwarder.
	/// </summary>
	public IndicatorDataProvider CreateDataProvider(Type indicatorType, bool isOnline)
	{
		string instrumentName = string.Empty;
		IOnlineDataProvider onlineDataProvider;
		string prop = string.Empty;
		if (Instrument != null)
		{
			instrumentName = Instrument.Name;
			prop = Instrument.ExchangeCodeMapped();
		}
		else if (marketFeed != null)
		{
			instrumentName = marketFeed.Name;
		}
		CandleCreator candleCreator;
		if (!isOnline)
		{
			candleCreator = new CandleCreator(decimal.One, Instrument);
			candleCreator.Name = Series.Name;
		}
		else
		{
			candleCreator = Series;
		}
		if (cumulativeTrades == null)
		{
			cumulativeTrades = new CumulativeTradeProvider(Instrument, this);
			cumulativeTrades.Subscribe();
		}
		onlineDataProvider = (isOnline ? new OnlineDataProvider(indicatorType, Instrument, this, this, this, ResolveExtension.Resolve<MarketDepthGate>(this), cumulativeTrades) : ((IOnlineDataProvider)new OnlineDataProvider2()));
		IInstrumentInfo instrumentInfo = new OBVENO.Indicators.InstrumentInfo(instrumentName, prop, (decimal)chartParameters.Step, TimeZone);
		PlatformSettings2 platformSettings = new PlatformSettings2(((IAppDataPathProvider<PlatformPaths>)pathProvider).GetPath(PlatformPaths.RootSettings, true));
		ITradingManager manager = ((!isOnline) ? (new TradingManagerForwarder(tradingManager) as ITradingManager) : tradingManager);
		IndicatorDataProvider dataProvider = new IndicatorDataProvider(candleCreator, onlineDataProvider, platformSettings, instrumentInfo, manager, chartViewModel.Coordinates, ResolveExtension.Resolve<ITradingStatisticsProvider>(this));
		// Indicator requests to run work on the GUI are queued through `InvokeOnGui`.
		dataProvider.OnNewGuiActionRequested += InvokeOnGui;
		return dataProvider;
	}

	/// <summary>
	/// `value` is in price levels; multiplying by `Step` gives the price.
	/// </summary>
	public string FormatPrice(double value)
	{
		return FormatPriceScaled(value, chartParameters.Step);
	}

	public string FormatPriceScaled(double value, double step)
	{
		// In the instrument's default mode, the fractional part is shown in 320ths with three
		// digits. For example, 101.515625 gives 101 and 0.515625 × 320 = 165, so the text is
		// "101'165". Otherwise the chart's `PriceFormat` is applied with the invariant culture.
		double price = value * step;
		if (!HasMarketFeed() && Instrument != null && Instrument.IsDefaultMode())
		{
			double whole = Math.Truncate(price);
			double fraction = Math.Truncate((price - whole) * 320.0);
			return Math.Truncate(price).ToString(CultureInfo.InvariantCulture) + "'" + fraction.ToString("000", CultureInfo.InvariantCulture);
		}
		return string.Format(CultureInfo.InvariantCulture, chartParameters.PriceFormat, price);
	}

	/// <summary>
	/// Outside synchronize mode, this reports the hour before the last candle's begin time and
	/// flags it as reaching the last bar. In synchronize mode, with both positions set, they become
	/// begin times. A zero-width range is widened by one bar, forward if possible and otherwise
	/// backward. The times are ordered so the first is not later, and the end uses the last bar's
	/// `LastTime` when the second position is the last bar. Errors such as an out-of-range position
	/// are logged.
	/// </summary>
	public void UpdateHistoryRange()
	{
		try
		{
			if (chartParameters.LinkedWindowsMode != LinkedWindowsMode.Synchronize)
			{
				ObsoleteHelper.SafeInvoke(HistoryRangeChanged, Candles.LastCandle.BeginTime.AddHours(-1.0), Candles.LastCandle.BeginTime, true);
				return;
			}
			if (historyRange.Firspos != -1 && historyRange.Secondpos != -1)
			{
				historyRange.FistTime = Candles[historyRange.Firspos].BeginTime;
				historyRange.SecondTime = Candles[historyRange.Secondpos].BeginTime;
				if (historyRange.FistTime == historyRange.SecondTime)
				{
					if (historyRange.Secondpos < Candles.Count - 1)
					{
						historyRange.SecondTime = Candles[historyRange.Secondpos + 1].BeginTime;
					}
					else if (historyRange.Firspos > 0)
					{
						historyRange.FistTime = Candles[historyRange.Firspos - 1].BeginTime;
					}
				}
				if (historyRange.SecondTime < historyRange.FistTime)
				{
					DateTime firstTime = historyRange.FistTime;
					historyRange.FistTime = historyRange.SecondTime;
					historyRange.SecondTime = firstTime;
				}
				// True when either end of the range sits on the newest bar.
				bool reachesLastBar = historyRange.Firspos == Candles.Count - 1 || historyRange.Secondpos == Candles.Count - 1;
				ObsoleteHelper.SafeInvoke(HistoryRangeChanged, historyRange.FistTime, historyRange.Secondpos == Candles.Count - 1 ? Candles[historyRange.Secondpos].LastTime : historyRange.SecondTime, reachesLastBar);
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "SyncChartWindows Exception.\n", ex);
		}
	}

	public void SubscribeInstrument()
	{
		InstrumentFeed feed = Instrument;
		if (feed != null && Interlocked.CompareExchange(ref isSubscribed, 1, 0) <= 0)
		{
			feed.OnNewTick += OnNewTicks;
			feed.OnNewBigTrades += OnNewBigTrades;
			feed.OnUpdateBigTrade += OnUpdateBigTrade;
			feed.AddCandleUpdated(OnInstrumentCandleUpdated);
		}
	}

	public void SubscribeCandles()
	{
		CandleCreator series = Series;
		if (series != null)
		{
			series.OnNewOBVENOCandle += OnNewCandle;
			series.OnRemoveOBVENOCandle += OnCandleRemoved;
			series.OnCandleChanged += OnCandleChanged;
		}
	}

	/// <summary>
	/// Refreshes panel bounds at the series' last bar, or at -1 when there is no series.
	/// </summary>
	private void OnCandleChanged(IndicatorCandle candle)
	{
		UpdatePanelsMaxMinAt((Series?.Candles.Count ?? 0) - 1);
	}

	public void UnsubscribeInstrument()
	{
		// The candle store is cleared even when no instrument is set.
		Candles.Clear();
		InstrumentFeed feed = Instrument;
		if (feed != null)
		{
			Interlocked.Exchange(ref isSubscribed, 0);
			feed.OnNewTick -= OnNewTicks;
			feed.OnNewBigTrades -= OnNewBigTrades;
			feed.OnUpdateBigTrade -= OnUpdateBigTrade;
			feed.RemoveCandleUpdated(OnInstrumentCandleUpdated);
		}
	}

	/// <summary>
	/// Tears down in order: panels, cumulative trades, series handlers and series, instrument
	/// handlers, then level maxima. The inner `try` lets `ResetLevels` still run when the series or
	/// unsubscribe step throws.
	/// </summary>
	public void ReleaseResources()
	{
		try
		{
			RemoveAllPanels();
			ReleaseCumulativeTrades();
			try
			{
				if (Series != null)
				{
					Series.OnNewOBVENOCandle -= OnNewCandle;
					Series.OnRemoveOBVENOCandle -= OnCandleRemoved;
					Series.OnCandleChanged -= OnCandleChanged;
					Series.Clear();
					(Series as IDisposable)?.Dispose();
					Series = null;
				}
				UnsubscribeInstrument();
			}
			catch (Exception ex3)
			{
				LoggerHelper.LogDebug(this, "CloseConnection() Error has occurred.\n", ex3);
			}
			ResetLevels();
		}
		catch (Exception ex2)
		{
			LoggerHelper.LogDebug(this, "CloseConnection() Error has occurred.\n", ex2);
		}
	}

	/// <summary>
	/// The view follows new bars while the last visible bar is within four bars of the end.
	/// Example: with 200 candles and last visible bar 197, 197 &gt; 195, so it moves to 198. Bounds
	/// are refreshed for both the new bar and the previous one, which may have been finished by
	/// this tick.
	/// </summary>
	public void OnNewCandle(Candle candle)
	{
		try
		{
			if (chartParameters.LastVisibleBarNumber > Candles.Count - 5)
			{
				chartParameters.LastVisibleBarNumber++;
			}
			BarCountChanged?.Invoke(Candles.Count - 1, chartParameters.LastVisibleBarNumber > Candles.Count - 5);
			UpdatePanelsMaxMinAt(Candles.Count - 1);
			UpdatePanelsMaxMinAt(Candles.Count - 2);
			ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Candles);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "ObvenoCandleManagerOnOnNewOBVENOCandle() Error has occurred.\n", ex);
		}
	}

	/// <summary>
	/// Mirrors `OnNewCandle`. `ChartChanged` is raised even when the bar-count handlers or the
	/// bound refresh throw.
	/// </summary>
	public void OnCandleRemoved(Candle candle)
	{
		if (chartParameters.LastVisibleBarNumber > Candles.Count - 5)
		{
			chartParameters.LastVisibleBarNumber--;
		}
		try
		{
			ObsoleteHelper.SafeInvoke(BarCountChanged, Candles.Count - 1, chartParameters.LastVisibleBarNumber > Candles.Count - 5);
			UpdatePanelsMaxMinAt(Candles.Count - 1);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "ObvenoCandleManagerOnOnRemoveOBVENOCandle() Error has occurred.\n", ex);
		}
		ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Candles);
	}

	/// <summary>
	/// Instrument candle updates only cause drawings to redraw.
	/// </summary>
	private void OnInstrumentCandleUpdated()
	{
		ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Drawings);
	}

	/// <summary>
	/// Handles instrument ticks. Each tick is scaled when `ChartScale` is not 1 before `Series`
	/// gets it. The cumulative-trade provider receives the unscaled list. The last tick sets the
	/// price fields. Drawings are checked against the ticks, then the view may scroll and the level
	/// maxima and panel bounds are updated. A scroll already raised `Scroll`, so the final `Levels`
	/// or `Ticks` event is sent only when no scroll happened.
	/// </summary>
	public void OnNewTicks(List<Tick> ticks)
	{
		try
		{
			InstrumentFeed feed = Instrument;
			if (feed == null)
			{
				return;
			}
			List<Tick> list;
			if (pendingTickTime.HasValue)
			{
				list = new List<Tick>();
				foreach (Tick item in feed.GetTicksForDate(pendingTickTime.Value))
				{
					if (item.IsPrint)
					{
						list.Add(item);
					}
				}
				// History for the pending date is kept to prints. Incoming ticks are kept only if
				// strictly later than the pending time, so ticks already in the reload are not
				// added twice.
				list.AddRange(ticks.Where(IsAfterPendingTime));
				// This must come after `AddRange`. The filter reads `pendingTickTime`, and with no
				// pending time it rejects every tick.
				pendingTickTime = null;
			}
			else
			{
				list = ticks;
			}
			Tick lastTick = null;
			foreach (Tick item2 in list)
			{
				lastTick = item2;
				Tick tick = ((chartParameters.ChartScale != 1) ? item2.ScaleIt(chartParameters.ChartScale, chartParameters.ScaleByLowerValue, false) : item2);
				Series?.OnTick(tick);
				lastTickTime = tick.Time;
			}
			cumulativeTrades?.OnTicks(list);
			if (lastTick != null)
			{
				scaledPrice = PriceExtensions.Scale(lastTick.Price, chartParameters.ChartScale, chartParameters.ScaleByLowerValue, false);
				LastPrice = lastTick.Price;
				// Formatted with the instrument's tick size from the raw price, not the chart
				// `Step`.
				lastPriceText = FormatPriceScaled((double)lastTick.Price, feed.TickSize);
			}
			DrawingObjects.SaveTicks(list, feed, chartViewModel);
			bool scrolled = ScrollToLastPrice();
			// With no candles the check is skipped and `levelsChanged` is false.
			bool levelsChanged = Candles.HasCandles && UpdateCandleLevels(Candles.LastCandle);
			if (UpdatePanelsMaxMin(updateByLastBar: true))
			{
				ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.MaxMin);
			}
			if (!scrolled)
			{
				ObsoleteHelper.SafeInvoke(ChartChanged, levelsChanged ? ChartChangedArgs.Levels : ChartChangedArgs.Ticks);
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, "ObvenoStreamManagerOnNewTickEvent() Error has occurred.\n", ex, true);
		}
	}

	/// <summary>
	/// Acts only when the last visible bar is the newest candle. Returns true and raises `Scroll`
	/// when it scrolls.
	/// </summary>
	private bool ScrollToLastPrice()
	{
		bool result = false;
		if (chartParameters.LastVisibleBarNumber == Candles.Count - 1)
		{
			if (chartParameters.CanMoveChartOnXAxis)
			{
				// The window moves only while the scaled price is inside it and the window is
				// taller than 2.1 margins.
				if (scaledPrice >= chartParameters.LowerPrice && scaledPrice <= chartParameters.LowerPrice + chartParameters.PriceLevelsCount)
				{
					// Example: an offset of 30 and a row height of 10 give 4 rows. With
					// `LowerPrice` 100 and 50 levels, a close of 102 (< 104) moves `LowerPrice` to
					// 98. A close of 148 (> 146) moves it to 148 − 50 + 4 = 102.
					int marginRows = (int)(chartParameters.Settings.ChartOffset / chartParameters.RowsHeight) + 1;
					if (marginRows * 2.1 < chartParameters.PriceLevelsCount)
					{
						if (Candles.LastCandle.Close < chartParameters.LowerPrice + marginRows)
						{
							// Close too near the bottom: the window is moved so the close sits marginRows
							// rows above LowerPrice.
							chartParameters.LowerPrice = Candles.LastCandle.Close - marginRows;
							result = true;
							ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Scroll);
						}
						else if (Candles.LastCandle.Close > chartParameters.LowerPrice + chartParameters.PriceLevelsCount - marginRows)
						{
							result = true;
							// Close too near the top: the window is moved so the close sits marginRows
							// rows below the upper edge.
							chartParameters.LowerPrice = Candles.LastCandle.Close - chartParameters.PriceLevelsCount + marginRows;
							ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Scroll);
						}
					}
				}
			}
			else
			{
				// When the chart can't move on X, this only reports that the close left the
				// window; `LowerPrice` is not changed here.
				int close = Candles.LastCandle.Close;
				if (close < chartParameters.LowerPrice || close > chartParameters.LowerPrice + chartParameters.PriceLevelsCount)
				{
					result = true;
					ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Scroll);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Asks every non-hidden panel for its bounds at one bar. `bar` may be -1 when there are no
	/// candles.
	/// </summary>
	private void UpdatePanelsMaxMinAt(int bar)
	{
		lock (panels)
		{
			foreach (IPanel item in panels)
			{
				if (!item.IsHidden)
				{
					item.GetMaxMin(bar, false);
				}
			}
		}
	}

	private void OnNewBigTrades(List<BigTrade> trades)
	{
		try
		{
			foreach (BigTrade item in trades)
			{
				// With scaling on, each new trade gets a freshly scaled object, so each trade
				// given to `Series` is a separate instance.
				BigTrade scaled = ScaleBigTrade(item, true);
				Series.AddNewTrade(scaled);
			}
			cumulativeTrades?.OnBigTrades(trades);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "ChartControlOnOnNewBigTrades Error has occurred.\n", ex);
		}
	}

	private void OnUpdateBigTrade(BigTrade trade)
	{
		try
		{
			// With scaling on, the scaled object last created is updated in place and passed
			// again. The cumulative-trade provider gets the unscaled trade.
			BigTrade scaled = ScaleBigTrade(trade, false);
			Series.OnBigTradeUpdate(scaled);
			cumulativeTrades?.OnBigTrade(trade);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "ChartControlOnOnUpdateBigTrade Error has occurred.\n", ex);
		}
	}

	private BigTrade ScaleBigTrade(BigTrade trade, bool createNew)
	{
		int chartScale = chartParameters.ChartScale;
		BigTrade priceData;
		if (chartScale == 1)
		{
			priceData = trade;
		}
		else
		{
			if (createNew || scaledBigTrade == null)
			{
				scaledBigTrade = trade.ScaleIt(chartScale, chartParameters.ScaleByLowerValue);
			}
			else
			{
				scaledBigTrade.UpdateWithScale(trade, chartScale, chartParameters.ScaleByLowerValue);
			}
			priceData = scaledBigTrade;
		}
		return priceData;
	}

	public void StopFeedTicks()
	{
		try
		{
			if (marketFeed != null)
			{
				marketFeed.UnsubscribeAll();
				marketFeed.RemoveTicksHandler(OnFeedTicks);
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "UnsubscribeTickEvent() Error has occurred.\n", ex);
		}
	}

	/// <summary>
	/// Requires `marketFeed` to be set.
	/// </summary>
	public void StartFeedTicks()
	{
		marketFeed.AddTicksHandler(OnFeedTicks);
	}

	/// <summary>
	/// Requires `Series` and `marketFeed`. Loads the candles into `Series` and adopts its store. In
	/// live mode, ticks after the last candle's `LastTime` are replayed into a temporary handler,
	/// then pushed through `OnFeedTicks` as one batch. The live handler is attached last.
	/// </summary>
	public void LoadCandles(List<Candle> candleList)
	{
		Series.AddCandles(candleList);
		Candles = Series.OBVENOCandles;
		if (!isHistorical && candleList.Count != 0)
		{
			List<Tick> list = new List<Tick>();
			Action<List<Tick>> action = list.AddRange;
			marketFeed.AddTicksHandler(action);
			marketFeed.ProcessHistory(candleList[candleList.Count - 1].LastTime);
			marketFeed.RemoveTicksHandler(action);
			OnFeedTicks(list);
		}
		marketFeed.AddTicksHandler(OnFeedTicks);
	}

	/// <summary>
	/// Spread feed ticks reach `Series` unscaled. The last candle's close becomes `scaledPrice`, so
	/// an empty store makes this throw and only log. `Ticks` is raised even when the view scrolled.
	/// </summary>
	private void OnFeedTicks(List<Tick> ticks)
	{
		try
		{
			foreach (Tick item in ticks)
			{
				Series?.OnTick(item);
				lastTickTime = item.Time;
			}
			ScrollToLastPrice();
			scaledPrice = Candles.LastCandle.Close;
			if (ticks.Count != 0)
			{
				lastPriceText = FormatPriceScaled((double)ticks[ticks.Count - 1].Price, marketFeed.TickSize);
				LastPrice = ticks[ticks.Count - 1].Price;
			}
			DrawingObjects.SaveTicks(ticks, Instrument, chartViewModel);
			ObsoleteHelper.SafeInvoke(ChartChanged, ChartChangedArgs.Ticks);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, "ObvenoStreamManagerOnNewTickEvent() Error has occurred.\n", ex);
		}
	}

	/// <summary>
	/// Recomputes cached value bounds for every visible panel over the visible bars. A full pass
	/// (`updateByLastBar` false) resets the caches first. The per-last-bar pass returns false
	/// before scanning any panel when the view isn't on the newest candle. Otherwise non-overlay
	/// panels only widen their existing cache. Returns true if any panel's bounds changed.
	/// </summary>
	public bool UpdatePanelsMaxMin(bool updateByLastBar)
	{
		bool result = false;
		lock (panels)
		{
			foreach (IPanel item in panels.Where(p => !p.IsHidden && p.Visible))
			{
				double cashMaxValue = item.CashMaxValue;
				double cashMinValue = item.CashMinValue;
				if (!updateByLastBar)
				{
					item.MinIsInitialized = item.MaxisInitialized = false;
					item.CashMaxValue = item.CashMinValue = 0.0;
				}
				else if (chartParameters.LastVisibleBarNumber != Candles.Count - 1)
				{
					return false;
				}
				else if (item.OverlayOnPrice)
				{
					// Overlay bounds are cached in price levels, so they are rebuilt from the
					// visible bars in price units.
					item.MinIsInitialized = item.MaxisInitialized = false;
				}
				bool found = false;
				// One bar left of the first visible bar is included; the scan stops at index 0.
				for (int bar = chartParameters.LastVisibleBar; bar >= chartParameters.FirstVisibleBar - 1; bar--)
				{
					if (bar < 0)
					{
						break;
					}
					try
					{
						var maxMin = item.GetMaxMin(bar, true);
						if (maxMin == null)
						{
							continue;
						}
						found = true;
						double maximum = maxMin.Maximum;
						if (maximum > item.CashMaxValue || !item.MaxisInitialized)
						{
							item.MaxisInitialized = true;
							item.CashMaxValue = maximum;
						}
						if (maxMin.Minimum < item.CashMinValue || !item.MinIsInitialized)
						{
							item.MinIsInitialized = true;
							item.CashMinValue = maxMin.Minimum;
						}
					}
					catch (Exception ex)
					{
						LoggerHelper.LogError(this, "IndicatorsModeCalculateMaxMin() Error has occurred.\n", ex, true);
					}
				}
				if (!found)
				{
					continue;
				}
				// A flat range is widened: 0 becomes [-1, 1], a positive value v becomes [0, v],
				// and a negative v becomes [v, 0].
				if (item.CashMinValue == item.CashMaxValue)
				{
					if (item.CashMinValue == 0.0)
					{
						item.CashMinValue = -1.0;
						item.CashMaxValue = 1.0;
					}
					else if (item.CashMinValue > 0.0)
					{
						item.CashMinValue = 0.0;
					}
					else
					{
						item.CashMaxValue = 0.0;
					}
				}
				if (item.OverlayOnPrice)
				{
					// Converts price bounds to price levels. Example: 1005.0 with `Step` 0.25 and
					// scale 2 gives 2010.
					item.CashMinValue /= chartParameters.Step * chartParameters.ChartScale;
					item.CashMaxValue /= chartParameters.Step * chartParameters.ChartScale;
				}
				if (item.CashMaxValue != cashMaxValue || item.CashMinValue != cashMinValue)
				{
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Rebuilds the maxima from every candle while holding the candle lock.
	/// </summary>
	public void RecalculateAllCandles()
	{
		ResetLevels();
		lock (Candles.SyncRoot)
		{
			for (int index = 0; index < Candles.Count; index++)
			{
				UpdateCandleLevels(Candles[index]);
			}
		}
	}

	/// <summary>
	/// Only for cluster bars in visible-region mode. The maxima then reflect just the visible bars.
	/// </summary>
	public void RecalculateVisible()
	{
		if (chartParameters.BarsType == BarsType.Cluster && chartParameters.ClusterSettings.ProportionalMode == ClusterSettings.ProportionalModes.VisibleRegion)
		{
			ResetLevels();
			for (int bar = chartParameters.LastVisibleBar; bar >= chartParameters.FirstVisibleBar; bar--)
			{
				UpdateCandleLevels(Candles[bar]);
			}
		}
	}

	/// <summary>
	/// Raises each stored maximum the candle exceeds. Deltas are compared by absolute value.
	/// Example: with `maxVolume` 500, a candle whose top volume level is 620 sets it to 620 and
	/// makes the result true. Any exception is logged, and whether a maximum grew before it is
	/// returned.
	/// </summary>
	public bool UpdateCandleLevels(Candle candle)
	{
		bool result = false;
		try
		{
			if (candle.MaxTimeLevel.Time > maxTime)
			{
				maxTime = candle.MaxTimeLevel.Time;
				result = true;
			}
			if (candle.MaxVolLevel.Vol > maxVolume)
			{
				maxVolume = candle.MaxVolLevel.Vol;
				result = true;
			}
			if (candle.MaxBidLevel.Bid > maxBid)
			{
				maxBid = candle.MaxBidLevel.Bid;
				result = true;
			}
			if (candle.MaxAskLevel.Ask > maxAsk)
			{
				maxAsk = candle.MaxAskLevel.Ask;
				result = true;
			}
			if (Math.Abs(candle.MaxNegativeDeltaLevel.Delta) > maxNegativeDelta)
			{
				result = true;
				maxNegativeDelta = Math.Abs(candle.MaxNegativeDeltaLevel.Delta);
			}
			if (Math.Abs(candle.MaxPositiveDeltaLevel.Delta) > maxPositiveDelta)
			{
				maxPositiveDelta = Math.Abs(candle.MaxPositiveDeltaLevel.Delta);
				result = true;
			}
			if (candle.MaxTickLevel.Ticks > maxTicks)
			{
				maxTicks = candle.MaxTickLevel.Ticks;
				result = true;
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, ex.Message);
		}
		return result;
	}

	public void ResetLevels()
	{
		// Every maximum starts at 1, not 0; it only rises once some candle exceeds it.
		SetMaxTicks(1);
		SetMaxPositiveDelta(1m);
		SetMaxNegativeDelta(1m);
		SetMaxAsk(1m);
		SetMaxBid(1m);
		SetMaxVolume(1m);
		SetMaxTime(1u);
	}

	/// <summary>
	/// After the teardown, clearing `Instrument` goes through its setter, which also remeasures the
	/// axes.
	/// </summary>
	public void Stop()
	{
		ReleaseResources();
		StopFeedTicks();
		DrawingObjects.DeleteAllObjects();
		marketFeed = null;
		Instrument = null;
	}

	/// <summary>
	/// Builds the title as "name / time frame", adding suffixes for historical and synchronized
	/// modes. As a side effect it sets the label properties on `chart` and the `Period` text on the
	/// parameters.
	/// </summary>
	public string UpdateChartLabels(SyveFen.Chartingg.IChart chart)
	{
		string instrumentName;
		if (HasMarketFeed())
		{
			instrumentName = marketFeed.GetFormula();
			chart.SetInstrumentToolTip(marketFeed.ToString());
		}
		else
		{
			instrumentName = Instrument.Name;
		}
		chart.InstrumentLabel = instrumentName;
		chartParameters.Period = chartParameters.TimeFrame.PeriodParameters.ToString();
		string timeFrameTitle = TimeFrameSelectorExtensions.GetTimeFrameTitle(chartParameters.TimeFrame);
		instrumentName = instrumentName + " / " + timeFrameTitle;
		chart.TimeFrameLabel = timeFrameTitle;
		if (isHistorical)
		{
			instrumentName += " - Historical Mode";
		}
		if (isFrozen)
		{
			instrumentName += " - Synchronized Mode";
		}
		return instrumentName;
	}

	public void ShowAlert(string prefixText, string messageText, string soundFile, System.Windows.Media.Color backgroundColor, System.Windows.Media.Color borderColor)
	{
		chartViewModel.ShowAlert(prefixText, messageText, soundFile, backgroundColor, borderColor, null, null);
	}

	public int ScaleValue
	{
		get
		{
			return chartParameters.ChartScale;
		}
	}

	public bool ScaleToLower
	{
		get
		{
			return chartParameters.ScaleByLowerValue;
		}
	}

	/// <summary>
	/// Scales a level with the last `PriceExtensions.Scale` flag set to true. The overload below
	/// uses false and multiplies by `Step` to give a price.
	/// </summary>
	public int Scale(int value, bool scaleToLower)
	{
		return PriceExtensions.Scale(value, ScaleValue, scaleToLower, true);
	}

	public decimal Scale(int value)
	{
		decimal step = (decimal)chartParameters.Step;
		return (decimal)PriceExtensions.Scale(value, ScaleValue, ScaleToLower, false) * step;
	}

	/// <summary>
	/// A non-null argument raises `Redraw`, preceded by `ForceRedraw` when requested. A null
	/// argument raises `MaxMin`.
	/// </summary>
	public void Redraw(RedrawArg arg)
	{
		if (arg != null)
		{
			if (arg.ForceRedraw)
			{
				ChartChanged?.Invoke(ChartChangedArgs.ForceRedraw);
			}
			ChartChanged?.Invoke(ChartChangedArgs.Redraw);
			return;
		}
		ChartChanged?.Invoke(ChartChangedArgs.MaxMin);
	}

	private void ReleaseCumulativeTrades()
	{
		if (cumulativeTrades != null)
		{
			cumulativeTrades.Unsubscribe();
			cumulativeTrades = null;
		}
	}

	/// <summary>
	/// Queues the action asynchronously on the chart host's GUI. It is dropped silently when there
	/// is no view model or host.
	/// </summary>
	private void InvokeOnGui(Action action)
	{
		ChartViewModel viewModel = chartViewModel;
		if (viewModel != null)
		{
			ChartPanels.ChartPanelViewModel2 host = viewModel.GetChartHost();
			if (host != null)
			{
				ViewModelThreadExtensions.GuiAsync(host, action);
			}
		}
	}

	/// <summary>
	/// Strictly later than the pending time; false when nothing is pending.
	/// </summary>
	private bool IsAfterPendingTime(Tick tick)
	{
		DateTime time = tick.Time;
		DateTime? pending = pendingTickTime;
		if (!pending.HasValue)
		{
			return false;
		}
		return time > pending.GetValueOrDefault();
	}
}
