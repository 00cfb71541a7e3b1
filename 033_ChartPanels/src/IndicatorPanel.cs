/*
 * Holds an ordered list of indicators and chart strategies that share one chart panel, and
 * converts between that panel's value range and pixel rows. A successful AddIndicator,
 * RemoveIndicator or MoveIndicator, every Delete and every panel property event from a subscribed
 * indicator or series end in RefreshSeries. RefreshSeries rebuilds the flattened data and line
 * series, the legend text and the empty flag, and clears the per-bar max/min cache. GetMaxMin
 * fills that cache from CalculateMaxMin, and a bar value change reported by an indicator
 * recomputes that bar's entry. The value and pixel conversions read CashMaxValue, CashMinValue,
 * ChartPoint and RelativeRegion, which are assigned from outside, so they are meaningful only once
 * those are set.
 */
using System;
using SyveFen.Indicators.other;
using SyveFen.Chartingg;
using OBVENO.Indicators;
using OBVENO.Indicators.Drawing;
using OBVENO.Indicators.Other;
using OBVENO.Strategies.Chart;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Other;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using Utils.Common.Logging;
using IChart = OBVENO.Indicators.IChart;
using BaseIndicator = OBVENO.Indicators.Indicator;
using ChartObject = OBVENO.Indicators.Indicator;

internal sealed class IndicatorPanel : IPanel, IIndicatorContainer, OBVENO.Indicators.IContainer
{
	/// <summary>
	/// Raised from OnPanelPropertyChanged for every Panel property change reported by an indicator,
	/// whether or not the indicator actually leaves this panel.
	/// </summary>
	private Action<Indicator> onChangingPanel;

	/// <summary>
	/// Indicators and chart strategies kept together; list order is the order used for drawing,
	/// input dispatch, cursor lookup and label merging, and MoveIndicator changes it. Guarded by
	/// syncObject.
	/// </summary>
	private readonly System.Collections.Generic.List<OBVENO.Indicators.Indicator> indicators = new System.Collections.Generic.List<OBVENO.Indicators.Indicator>();

	private readonly IIndicatorFactory indicatorFactory;

	private readonly IChartStrategyManager strategyManager;

	/// <summary>
	/// Max/min per bar index. RefreshSeries and RemovePanelId clear it, and OnBarValueChanged
	/// overwrites one entry. An entry can be null, because CalculateMaxMin returns null when max
	/// and min are both zero.
	/// </summary>
	private readonly Dictionary<int, MaxMin> maxMinCache = new Dictionary<int, MaxMin>();

	private readonly IChartCore chartCore;

	/// <summary>
	/// Last rectangle given to ApplyRegion; each new rectangle is compared with it field by field
	/// to decide whether OnChange fires.
	/// </summary>
	private System.Drawing.Rectangle region;

	/// <summary>
	/// Pushed into each indicator's Panel property by the Id setter and compared with it in
	/// OnPanelPropertyChanged; the value "PriceNative" makes OverlayOnPrice true.
	/// </summary>
	private string id = string.Empty;

	/// <summary>
	/// Rebuilt by RefreshSeries from the visible indicators only.
	/// </summary>
	private readonly System.Collections.Generic.List<OBVENO.Indicators.IDataSeries> dataSeries = new System.Collections.Generic.List<OBVENO.Indicators.IDataSeries>();

	private string legend = string.Empty;

	private readonly System.Collections.Generic.List<OBVENO.Indicators.LineSeries> lineSeries = new System.Collections.Generic.List<OBVENO.Indicators.LineSeries>();

	/// <summary>
	/// Top of the value range used by every value/pixel conversion; it is only stored here and
	/// never computed from the cache.
	/// </summary>
	private double cashMaxValue;

	private double cashMinValue;

	private bool minIsInitialized;

	private bool maxIsInitialized;

	/// <summary>
	/// Y is the pixel row of the top of the value range in GetYByValue and GetValueByY.
	/// </summary>
	private System.Drawing.Point chartPoint;

	/// <summary>
	/// Height is the pixel height that the value range is spread over.
	/// </summary>
	private System.Drawing.Rectangle relativeRegion;

	private IChart chart;

	private System.Drawing.Rectangle closeRectangle;

	private System.Drawing.Rectangle settingsRectangle;

	private System.Drawing.Rectangle collapseRectangle;

	private bool collapsed;

	private System.Drawing.Rectangle visibilityRectangle;

	/// <summary>
	/// 60 is the starting height; AddIndicator treats a height of exactly 60 as unchanged and
	/// raises it to 500 for vertical indicators.
	/// </summary>
	private int height = 60;

	private bool isHidden;

	private readonly object syncObject = new object();

	private System.Drawing.Point point;

	private System.Drawing.Rectangle splitter;

	private System.Drawing.Rectangle rectangle;

	private Action<System.Drawing.Rectangle> onChange;

	/// <summary>
	/// Starts true and is updated only by RefreshSeries.
	/// </summary>
	private bool isEmpty = true;

	event Action<Indicator> IPanel.OnChangingPanel
	{
		add
		{
			onChangingPanel = (Action<OBVENO.Indicators.Indicator>)Delegate.Combine(onChangingPanel, value);
		}
		remove
		{
			onChangingPanel = (Action<OBVENO.Indicators.Indicator>)Delegate.Remove(onChangingPanel, value);
		}
	}

	public string Legend => legend;

	/// <summary>
	/// The lock covers only the return of the reference; callers get the live list, which
	/// RefreshSeries clears and refills.
	/// </summary>
	public System.Collections.Generic.List<OBVENO.Indicators.IDataSeries> DataSeries
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return dataSeries;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public System.Collections.Generic.List<LineSeries> LineSeries => lineSeries;

	public bool UseScale => true;

	public bool IsSupportedMultiIndicators => true;

	public double CashMaxValue
	{
		get
		{
			return cashMaxValue;
		}
		set
		{
			cashMaxValue = value;
		}
	}

	public double CashMinValue
	{
		get
		{
			return cashMinValue;
		}
		set
		{
			cashMinValue = value;
		}
	}

	public bool MinIsInitialized
	{
		get
		{
			return minIsInitialized;
		}
		set
		{
			minIsInitialized = value;
		}
	}

	public bool MaxisInitialized
	{
		get
		{
			return maxIsInitialized;
		}
		set
		{
			maxIsInitialized = value;
		}
	}

	public System.Drawing.Point ChartPoint
	{
		get
		{
			return chartPoint;
		}
		set
		{
			chartPoint = value;
		}
	}

	public System.Drawing.Rectangle RelativeRegion
	{
		get
		{
			return relativeRegion;
		}
		set
		{
			relativeRegion = value;
		}
	}

	public decimal Maximum => (decimal)CashMaxValue;

	public decimal Minimum => (decimal)CashMinValue;

	public System.Drawing.Rectangle Region => region;

	public System.Drawing.Rectangle CloseRectangle
	{
		get
		{
			return closeRectangle;
		}
		set
		{
			closeRectangle = value;
		}
	}

	public System.Drawing.Rectangle SettingsRectangle
	{
		get
		{
			return settingsRectangle;
		}
		set
		{
			settingsRectangle = value;
		}
	}

	public System.Drawing.Rectangle CollapseRectangle
	{
		get
		{
			return collapseRectangle;
		}
		set
		{
			collapseRectangle = value;
		}
	}

	/// <summary>
	/// True when at least one indicator is visible, so false for an empty panel; ChangeVisibility
	/// inverts this aggregate.
	/// </summary>
	public bool Visible
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return indicators.Any((OBVENO.Indicators.Indicator d) => d.Visible);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public bool Collapsed
	{
		get
		{
			return collapsed;
		}
		set
		{
			collapsed = value;
		}
	}

	public System.Drawing.Rectangle VisibilityRectangle
	{
		get
		{
			return visibilityRectangle;
		}
		set
		{
			visibilityRectangle = value;
		}
	}

	/// <summary>
	/// Follows the id alone; assigned values are ignored.
	/// </summary>
	public bool OverlayOnPrice
	{
		get
		{
			return id == "PriceNative";
		}
		set
		{
		}
	}

	/// <summary>
	/// True if any indicator enables custom drawing; each item is cast to ExtendedIndicator.
	/// Assigned values are ignored.
	/// </summary>
	public bool CustomDrawing
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return indicators.Any((OBVENO.Indicators.Indicator d) => ((ExtendedIndicator)d).EnableCustomDrawing);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
		set
		{
		}
	}

	/// <summary>
	/// Takes the format of the first value series of the first indicator in the list; "N2" is
	/// returned when the panel is empty or that indicator has no value series.
	/// </summary>
	public string StringFormat
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				OBVENO.Indicators.Indicator indicator = indicators.FirstOrDefault();
				if (indicator != null && ((BaseIndicator)indicator).DataSeries.OfType<ValueDataSeries>().Any())
				{
					return ((BaseIndicator)indicators[0]).DataSeries.OfType<ValueDataSeries>().First().StringFormat;
				}
				return "N2";
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public int Height
	{
		get
		{
			return height;
		}
		set
		{
			height = value;
		}
	}

	public bool IsVisibleAtBottomPanels => !OverlayOnPrice;

	public bool IsHidden
	{
		get
		{
			return isHidden;
		}
		set
		{
			isHidden = value;
		}
	}

	/// <summary>
	/// Assigned values are ignored; the legend is shown for every panel except the one whose id
	/// makes OverlayOnPrice true.
	/// </summary>
	public bool ShowLegend
	{
		get
		{
			return IsVisibleAtBottomPanels;
		}
		set
		{
		}
	}

	public bool IsVerticalPanel
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return indicators.Any((OBVENO.Indicators.Indicator d) => ((BaseIndicator)d).IsVerticalIndicator);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public object SyncRoot => syncObject;

	/// <summary>
	/// Returns an array snapshot without strategies, so callers can enumerate it outside the lock
	/// and later list changes do not affect it.
	/// </summary>
	public System.Collections.Generic.IEnumerable<OBVENO.Indicators.Indicator> Indicators
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return (from el in indicators
					where !(el is ChartStrategy)
					select el).ToArray();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public System.Collections.Generic.IEnumerable<OBVENO.Strategies.Chart.ChartStrategy> Strategies
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return indicators.OfType<ChartStrategy>().ToArray();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public System.Drawing.Point Point
	{
		get
		{
			return point;
		}
		set
		{
			point = value;
		}
	}

	public System.Drawing.Rectangle Splitter
	{
		get
		{
			return splitter;
		}
		set
		{
			splitter = value;
		}
	}

	public System.Drawing.Rectangle Rectangle
	{
		get
		{
			return rectangle;
		}
		set
		{
			rectangle = value;
		}
	}

	public bool OnTopOfPrice
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return indicators.Any((OBVENO.Indicators.Indicator d) => ((ExtendedIndicator)d).DrawAbovePrice);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	/// <summary>
	/// Merges the labels of visible indicators into a new dictionary; on a duplicate key the
	/// indicator earlier in the list wins. The panel lock is held while each indicator's own label
	/// lock is taken.
	/// </summary>
	public Dictionary<string, DrawingText> Labels
	{
		get
		{
			Dictionary<string, DrawingText> dictionary = new Dictionary<string, DrawingText>();
			lock (SyncRoot)
			{
				foreach (OBVENO.Indicators.Indicator item in indicators)
				{
					if (item.Visible)
					{
						lock (((ExtendedIndicator)item).Labels.SyncRoot)
						{
							foreach (KeyValuePair<string, DrawingText> label in ((ExtendedIndicator)item).Labels)
							{
								if (!dictionary.ContainsKey(label.Key))
								{
									dictionary.Add(label.Key, label.Value);
								}
							}
						}
					}
				}
			}
			return dictionary;
		}
	}

	public bool IsEmpty => isEmpty;

	/// <summary>
	/// Counts only non-strategy indicators, so a panel holding only strategies is not serialized
	/// even though IsEmpty is false.
	/// </summary>
	public bool NeedSerialize => Indicators.Any();

	/// <summary>
	/// A new list that, unlike Indicators, includes strategies.
	/// </summary>
	public System.Collections.Generic.List<object> GetListOfObjects
	{
		get
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				return indicators.Cast<object>().ToList();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public string Id
	{
		get
		{
			return id;
		}
		set
		{
			// The field changes before propagation, so if setting an indicator's Panel raises
			// PanelPropertyChanged, OnPanelPropertyChanged finds the ids equal and keeps the
			// indicator. A failure while propagating is logged and leaves the new id in place.
			id = value;
			try
			{
				object syncRoot = SyncRoot;
				bool lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot, ref lockTaken);
					foreach (OBVENO.Indicators.Indicator item in indicators)
					{
						((BaseIndicator)item).Panel = id;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Не удалось переопределить id панели.", ex, true);
			}
		}
	}

	private void SetLegend(string value)
	{
		legend = value;
	}

	/// <summary>
	/// Converts to double and uses the double overload.
	/// </summary>
	public int GetYByValue(decimal value)
	{
		return GetYByValue((double)value);
	}

	/// <summary>
	/// Maps the value linearly: CashMaxValue lands on ChartPoint.Y and CashMinValue on ChartPoint.Y
	/// + Height - 2. Example: min 0, max 100, ChartPoint.Y 10, Height 102, value 25 gives 10 + 100
	/// - 25 * 100 / 100 = 85. Values outside the range give rows outside the panel, and
	/// Convert.ToInt32 rounds halves to even.
	/// </summary>
	public int GetYByValue(double value)
	{
		// A zero range would divide by zero; RelativeRegion.Y is returned instead of ChartPoint.Y.
		if (CashMaxValue - CashMinValue == 0.0)
		{
			return RelativeRegion.Y;
		}
		double valueAboveMin = value - CashMinValue;
		System.Drawing.Rectangle relativeRegion = RelativeRegion;
		return Convert.ToInt32(ChartPoint.Y + relativeRegion.Height - 2 - valueAboveMin * (double)(relativeRegion.Height - 2) / (CashMaxValue - CashMinValue));
	}

	/// <summary>
	/// The Synchronized attribute locks the instance itself, not SyncRoot, while the handler list
	/// changes.
	/// </summary>
	public event Action<System.Drawing.Rectangle> OnChange
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			onChange = (Action<System.Drawing.Rectangle>)Delegate.Combine(onChange, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			onChange = (Action<System.Drawing.Rectangle>)Delegate.Remove(onChange, value);
		}
	}

	public IChart GetChart()
	{
		return chart;
	}

	private void SetChart(IChart value)
	{
		chart = value;
	}

	void IIndicatorContainer.SetChartWindow(IChart chartInfo) => SetChart(chartInfo);

	/// <summary>
	/// The view model serves both as the chart core passed to the strategy manager and as the
	/// source of the chart coordinates.
	/// </summary>
	public IndicatorPanel(IIndicatorFactory indicatorFactory, IChartStrategyManager strategyManager, ChartViewModel chartViewModel)
	{
		if (indicatorFactory == null)
		{
			throw new ArgumentNullException("chartControl");
		}
		if (strategyManager == null)
		{
			throw new ArgumentNullException("dataRepository");
		}
		if (chartViewModel == null)
		{
			throw new ArgumentNullException("core");
		}
		this.indicatorFactory = indicatorFactory;
		this.strategyManager = strategyManager;
		chartCore = chartViewModel;
		SetChart(chartViewModel.Coordinates);
	}

	public IndicatorPanel(string id, IIndicatorFactory indicatorFactory, IChartStrategyManager strategyManager, ChartViewModel chartViewModel)
		: this(indicatorFactory, strategyManager, chartViewModel)
	{
		// Assigns the field directly, skipping the Id setter's propagation; the list is empty at
		// this point.
		this.id = id;
	}

	/// <summary>
	/// OnChange fires only when position or size differs from the stored region; an identical
	/// rectangle only reassigns it.
	/// </summary>
	public void ApplyRegion(System.Drawing.Rectangle rect)
	{
		bool changed = region.X != rect.X || region.Y != rect.Y || region.Height != rect.Height || region.Width != rect.Width;
		region = rect;
		if (changed)
		{
			onChange?.Invoke(Rectangle);
		}
	}

	/// <summary>
	/// Pixels per value unit times range, using the full Height. Example: range 10, Height 200, max
	/// - min 50 gives 10 * 200 / 50 = 40. A zero value range returns 0.
	/// </summary>
	public double GetHeightByRange(double range)
	{
		double valueRange = CashMaxValue - CashMinValue;
		if (valueRange == 0.0)
		{
			return 0.0;
		}
		return range * (double)RelativeRegion.Height / valueRange;
	}

	/// <summary>
	/// Inverse of GetYByValue, but spread over the full Height rather than Height - 2. Rows at or
	/// above the top clamp to CashMaxValue, rows at or below the bottom to CashMinValue. Example:
	/// ChartPoint.Y 10, Height 100, min 0, max 50, y 60 gives (10 - 60 + 100) / (100 / 50) + 0 =
	/// 25.
	/// </summary>
	public double GetValueByY(int y)
	{
		if (y <= ChartPoint.Y)
		{
			return CashMaxValue;
		}
		if (y >= ChartPoint.Y + RelativeRegion.Height)
		{
			return CashMinValue;
		}
		double valueRange = CashMaxValue - CashMinValue;
		int minusY = -y;
		System.Drawing.Point chartPoint = ChartPoint;
		int topMinusY = minusY + chartPoint.Y;
		System.Drawing.Rectangle relativeRegion = RelativeRegion;
		double distanceFromBottom = topMinusY + relativeRegion.Height;
		relativeRegion = RelativeRegion;
		return distanceFromBottom / ((double)relativeRegion.Height / valueRange) + CashMinValue;
	}

	/// <summary>
	/// If any indicator is visible all become hidden, otherwise all are shown. Visible takes the
	/// same lock again, which Monitor allows on the same thread. Series lists are not rebuilt here.
	/// </summary>
	public void ChangeVisibility()
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			bool visible = !Visible;
			foreach (OBVENO.Indicators.Indicator item in indicators)
			{
				item.Visible = visible;
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	private void SetIsEmpty(bool value)
	{
		isEmpty = value;
	}

	/// <summary>
	/// Disposes only non-strategy indicators; strategies are dropped from the list undisposed.
	/// RefreshSeries runs after the lock is released and empties the series lists and sets IsEmpty.
	/// </summary>
	public void Delete()
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			foreach (OBVENO.Indicators.Indicator item in indicators)
			{
				if (!(item is ChartStrategy))
				{
					((BaseIndicator)item).Dispose();
				}
			}
			indicators.Clear();
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
		RefreshSeries();
	}

	/// <summary>
	/// Checks the Collapsed flag of the panel argument, not of this instance, then renders the
	/// visible indicators in list order.
	/// </summary>
	public void Draw(RenderContext context, IPanel panel, ChartCoordinates coordinates, ChartParameters parameters, DrawingLayouts layout)
	{
		if (panel.Collapsed)
		{
			return;
		}
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			foreach (OBVENO.Indicators.Indicator item in from el in indicators
				where el.Visible
				select el)
			{
				((ExtendedIndicator)item).Render(context, layout);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// For each visible indicator draws its trend lines, then its horizontal lines that overlap the
	/// visible bars, then its rectangles. Any exception ends drawing for this call without
	/// propagating.
	/// </summary>
	public void DrawObjects(RenderContext context, ChartCoordinates coordinates, ChartParameters parameters)
	{
		try
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				foreach (OBVENO.Indicators.Indicator item in indicators.Where((OBVENO.Indicators.Indicator el) => el.Visible))
				{
					foreach (TrendLine trendLine in ((ExtendedIndicator)item).TrendLines)
					{
						ChartRenderExtensions.DrawTrendLine(trendLine, coordinates, context, parameters);
					}
					// Example: visible bars 15 to 40; a line spanning bars 5 to 20 is drawn, one
					// spanning 5 to 12 is skipped.
					foreach (LineTillTouch item2 in from el in ((ExtendedIndicator)item).HorizontalLinesTillTouch
						where el.SecondBar >= parameters.FirstVisibleBar && el.FirstBar <= parameters.LastVisibleBar
						select el)
					{
						ChartRenderExtensions.DrawTrendLine(item2, coordinates, context, parameters);
					}
					foreach (DrawingRectangle rectangle in ((ExtendedIndicator)item).Rectangles)
					{
						ChartRenderExtensions.DrawRectangleObject(rectangle, coordinates, context, parameters);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// With useCache false the value is always recomputed and overwrites any entry; with true it is
	/// computed only on a miss. The result can be null. CalculateMaxMin takes the same lock again.
	/// </summary>
	public MaxMin GetMaxMin(int bar, bool useCache)
	{
		MaxMin value;
		lock (SyncRoot)
		{
			if (!useCache)
			{
				value = CalculateMaxMin(bar);
				maxMinCache[bar] = value;
			}
			else if (!maxMinCache.TryGetValue(bar, out value))
			{
				value = CalculateMaxMin(bar);
				maxMinCache.Add(bar, value);
			}
		}
		return value;
	}

	/// <summary>
	/// Scans every indicator, visible or not: value series that are scaled and not hidden, candle
	/// and range series that are scaled and visible, and line series with UseScale. The first value
	/// found seeds both max and min through hasMax and hasMin; later ones only widen them.
	/// </summary>
	private MaxMin CalculateMaxMin(int bar)
	{
		decimal max = default(decimal);
		decimal min = default(decimal);
		bool hasMax = false;
		bool hasMin = false;
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			foreach (OBVENO.Indicators.Indicator item in indicators)
			{
				foreach (IDataSeries dataSeries in ((BaseIndicator)item).DataSeries)
				{
					if (dataSeries is ValueDataSeries valueDataSeries)
					{
						if (valueDataSeries.VisualType == VisualMode.Hide || !valueDataSeries.ScaleIt)
						{
							continue;
						}
						decimal seriesValue = valueDataSeries[bar];
						if (seriesValue > max || !hasMax)
						{
							max = seriesValue;
							hasMax = true;
						}
						if (seriesValue < min || !hasMin)
						{
							min = seriesValue;
							hasMin = true;
						}
					}
					else if (dataSeries is CandleDataSeries { ScaleIt: not false, Visible: not false } candleDataSeries)
					{
						Candle candle = candleDataSeries[bar];
						if (candleDataSeries[bar].High > max || !hasMax)
						{
							max = candle.High;
							hasMax = true;
						}
						if (candle.High < min || !hasMin)
						{
							min = candle.High;
							hasMin = true;
						}
						if (candle.Low > max)
						{
							max = candle.Low;
						}
						if (candle.Low < min)
						{
							min = candle.Low;
						}
						if (candle.Open > max)
						{
							max = candle.Open;
						}
						if (candle.Open < min)
						{
							min = candle.Open;
						}
						if (candle.Close > max)
						{
							max = candle.Close;
						}
						if (candle.Close < min)
						{
							min = candle.Close;
						}
					}
					else if (dataSeries is RangeDataSeries { ScaleIt: not false, Visible: not false } rangeDataSeries)
					{
						RangeValue rangeValue = rangeDataSeries[bar];
						if (rangeValue.Upper > max || !hasMax)
						{
							max = rangeValue.Upper;
							hasMax = true;
						}
						if (rangeValue.Upper < min || !hasMin)
						{
							min = rangeValue.Upper;
							hasMin = true;
						}
						if (rangeValue.Lower > max || !hasMax)
						{
							max = rangeValue.Lower;
						}
						if (rangeValue.Lower < min || !hasMin)
						{
							min = rangeValue.Lower;
						}
					}
				}
				// A line series has one Value for every bar, so it widens the range the same way
				// at each bar.
				foreach (LineSeries lineSeries in ((BaseIndicator)item).LineSeries)
				{
					if (lineSeries.UseScale)
					{
						if (lineSeries.Value > max || !hasMax)
						{
							max = lineSeries.Value;
							hasMax = true;
						}
						if (lineSeries.Value < min || !hasMin)
						{
							min = lineSeries.Value;
							hasMin = true;
						}
					}
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
		// Null is returned when no series qualified, as both stay at zero, and also when every
		// scaled value at this bar is zero. Bounds such as -3 and 3 are returned normally.
		if (max == 0m && min == 0m)
		{
			return null;
		}
		return new MaxMin
		{
			Maximum = (double)max,
			Minimum = (double)min
		};
	}

	/// <summary>
	/// The same indicator is not checked for; adding it twice lists it twice and subscribes its
	/// handlers twice. Strategies are attached to the chart core after they are in the list.
	/// </summary>
	public void AddIndicator(OBVENO.Indicators.Indicator indicator)
	{
		((ExtendedIndicator)indicator).Container = this;
		Subscribe(indicator);
		lock (SyncRoot)
		{
			indicators.Add(indicator);
		}
		if (indicator is ChartStrategy strategy)
		{
			strategyManager.AttachStrategy(chartCore, strategy);
		}
		// Runs after the add, so the new indicator counts; a height deliberately set to 60 is also
		// raised to 500.
		if (IsVerticalPanel && Height == 60)
		{
			Height = 500;
		}
		RefreshSeries();
	}

	/// <summary>
	/// Handles events from indicators and their series. An indicator whose Panel no longer equals
	/// this id is removed, detached if a strategy, and unsubscribed. Any event, including other
	/// property names or series senders, ends with a RefreshSeries.
	/// </summary>
	private void OnPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (sender is OBVENO.Indicators.Indicator indicator && e.PropertyName == "Panel")
		{
			if (id != ((BaseIndicator)indicator).Panel)
			{
				lock (SyncRoot)
				{
					indicators.Remove(indicator);
				}
				if (indicator is ChartStrategy strategy)
				{
					strategyManager.DetachStrategy(chartCore, strategy);
				}
				Unsubscribe(indicator);
				RefreshSeries();
			}
			onChangingPanel?.Invoke(indicator);
		}
		RefreshSeries();
	}

	/// <summary>
	/// Returns false if the object is not listed. Unlike Delete, strategies are disposed too.
	/// Everything, including detaching and RefreshSeries, runs while the lock is held.
	/// </summary>
	public bool RemoveIndicator(object obj)
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			if (!indicators.Contains(obj))
			{
				return false;
			}
			OBVENO.Indicators.Indicator indicator = (OBVENO.Indicators.Indicator)obj;
			((BaseIndicator)indicator).Dispose();
			indicators.Remove(indicator);
			if (obj is ChartStrategy strategy)
			{
				strategyManager.DetachStrategy(chartCore, strategy);
			}
			Unsubscribe(indicator);
			RefreshSeries();
			return true;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// The reserved ids are left alone. Each indicator's provider panel collection is locked while
	/// the id is removed from it, and the max/min cache is then cleared. Failures are logged at
	/// debug level and not rethrown.
	/// </summary>
	public void RemovePanelId(string panelId)
	{
		if (panelId == "PriceNative" || panelId == "_UnassignedIndicators")
		{
			return;
		}
		try
		{
			object syncRoot = SyncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				foreach (OBVENO.Indicators.Indicator item in indicators)
				{
					lock (((ExtendedIndicator)item).DataProvider.Panels)
					{
						if (((ExtendedIndicator)item).DataProvider.Panels.Contains(panelId))
						{
							((ExtendedIndicator)item).DataProvider.Panels.Remove(panelId);
						}
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			lock (SyncRoot)
			{
				maxMinCache.Clear();
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogDebug(this, ex.Message);
		}
	}

	/// <summary>
	/// Swaps the indicator with its neighbour. Example: [A, B, C] moving B forward gives [A, C, B];
	/// moving C forward or A back returns false and leaves the list unchanged.
	/// </summary>
	public bool MoveIndicator(object obj, bool moveForward)
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			if (indicators.Contains(obj))
			{
				OBVENO.Indicators.Indicator indicator = (OBVENO.Indicators.Indicator)obj;
				int index = indicators.IndexOf(indicator);
				if (moveForward)
				{
					if (index < indicators.Count - 1)
					{
						indicators.RemoveAt(index);
						indicators.Insert(index + 1, indicator);
						RefreshSeries();
						return true;
					}
				}
				else if (index > 0)
				{
					indicators.RemoveAt(index);
					indicators.Insert(index - 1, indicator);
					RefreshSeries();
					return true;
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
		return false;
	}

	public bool ContainsIndicator(object obj)
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			return indicators.Contains(obj);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// Names come from the factory for non-strategy indicators only, in list order.
	/// </summary>
	public SyveFen.Indicators.other.PanelSettings GetSettings()
	{
		return new SyveFen.Indicators.other.PanelSettings
		{
			Height = Height,
			Collapsed = Collapsed,
			SerializedIndicators = Indicators.Select(GetIndicatorName).ToList(),
			IsNew = true
		};
	}

	/// <summary>
	/// Any stops at the first indicator that allows interaction and handles the event, so later
	/// indicators in the list never see it; the other mouse handlers below follow the same rule.
	/// </summary>
	public bool ProcessMouseClick(RenderControlMouseEventArgs e)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessMouseClick(e)))
			{
				return true;
			}
		}
		return false;
	}

	public bool ProcessMouseDown(RenderControlMouseEventArgs e)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessMouseDown(e)))
			{
				return true;
			}
		}
		return false;
	}

	public bool ProcessMouseWheel(int delta)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessMouseWheel(delta)))
			{
				return true;
			}
		}
		return false;
	}

	public bool ProcessMouseUp(RenderControlMouseEventArgs e)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessMouseUp(e)))
			{
				return true;
			}
		}
		return false;
	}

	public bool ProcessMouseMove(RenderControlMouseEventArgs e)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessMouseMove(e)))
			{
				return true;
			}
		}
		return false;
	}

	public bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessMouseDoubleClick(e)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keys follow the same first-handler-wins rule as mouse events.
	/// </summary>
	public bool ProcessKeyDown(KeyEventArgs e)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessKeyDown(e)))
			{
				return true;
			}
		}
		return false;
	}

	public bool ProcessKeyUp(KeyEventArgs e)
	{
		lock (SyncRoot)
		{
			if (indicators.Any((OBVENO.Indicators.Indicator el) => ((ChartObject)el).AllowedInteraction && ((ChartObject)el).ProcessKeyUp(e)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first cursor other than None in list order; unlike the input handlers it does
	/// not check AllowedInteraction.
	/// </summary>
	public StdCursor GetCursor(RenderControlMouseEventArgs e)
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			foreach (OBVENO.Indicators.Indicator item in indicators)
			{
				StdCursor cursor = ((ChartObject)item).GetCursor(e);
				if (cursor != StdCursor.None)
				{
					return cursor;
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
		return StdCursor.None;
	}

	public void SetRenderingRegion(System.Drawing.Rectangle rect)
	{
		ApplyRegion(rect);
	}

	/// <summary>
	/// Forwards to each indicator; the series lists and cache are not rebuilt here.
	/// </summary>
	public void RefreshData()
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			foreach (OBVENO.Indicators.Indicator item in indicators)
			{
				item.RefreshData();
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// Runs in three separate lock sections: rebuild series and cache, build legend, set the empty
	/// flag.
	/// </summary>
	private void RefreshSeries()
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			maxMinCache.Clear();
			// The DataSeries property takes the same lock again, which Monitor allows.
			DataSeries.Clear();
			LineSeries.Clear();
			foreach (OBVENO.Indicators.Indicator item in from el in indicators
				where el.Visible
				select el)
			{
				DataSeries.AddRange(((BaseIndicator)item).DataSeries);
				LineSeries.AddRange(((BaseIndicator)item).LineSeries);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
		try
		{
			syncRoot = SyncRoot;
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				// Includes hidden indicators and strategies with ShowDescription, each followed by
				// ", ", so two give "A, B, ". If building fails the previous legend stays.
				SetLegend(indicators.Where((OBVENO.Indicators.Indicator d) => ((ExtendedIndicator)d).ShowDescription).Aggregate(string.Empty, (string s, OBVENO.Indicators.Indicator indicator) => s + indicator?.ToString() + ", "));
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
		catch
		{
		}
		syncRoot = SyncRoot;
		lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			// Strategies count, so a panel holding only a strategy is not empty.
			SetIsEmpty(indicators.Count == 0);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// Handlers go on the indicator and on each data and line series it holds at this moment;
	/// series added later are not subscribed. Unsubscribe walks the series lists as they are at
	/// removal time.
	/// </summary>
	private void Subscribe(OBVENO.Indicators.Indicator indicator)
	{
		((BaseIndicator)indicator).PanelPropertyChanged += OnPanelPropertyChanged;
		((BaseIndicator)indicator).BarValueChanged += OnBarValueChanged;
		foreach (IDataSeries item in ((BaseIndicator)indicator).DataSeries)
		{
			((INotifyPanelPropertyChanged)item).PanelPropertyChanged += OnPanelPropertyChanged;
		}
		foreach (LineSeries item2 in ((BaseIndicator)indicator).LineSeries)
		{
			((BaseDataSeries<decimal>)item2).PanelPropertyChanged += OnPanelPropertyChanged;
		}
	}

	private void Unsubscribe(OBVENO.Indicators.Indicator indicator)
	{
		((BaseIndicator)indicator).PanelPropertyChanged -= OnPanelPropertyChanged;
		((BaseIndicator)indicator).BarValueChanged -= OnBarValueChanged;
		foreach (IDataSeries item in ((BaseIndicator)indicator).DataSeries)
		{
			((INotifyPanelPropertyChanged)item).PanelPropertyChanged -= OnPanelPropertyChanged;
		}
		foreach (LineSeries item2 in ((BaseIndicator)indicator).LineSeries)
		{
			((BaseDataSeries<decimal>)item2).PanelPropertyChanged -= OnPanelPropertyChanged;
		}
	}

	/// <summary>
	/// Recomputes and overwrites the cache entry for that bar.
	/// </summary>
	private void OnBarValueChanged(int bar)
	{
		GetMaxMin(bar, false);
	}

	/// <summary>
	/// Name of the first listed item, strategies included; an empty list makes the indexer throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public override string ToString()
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			return ((BaseIndicator)indicators[0]).Name;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	private string GetIndicatorName(OBVENO.Indicators.Indicator indicator)
	{
		return indicatorFactory.GetIndicatorName(indicator);
	}
}
