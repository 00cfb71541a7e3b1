/*
 * Holds the per-chart display state and answers the color and pen questions of IChartColorsStore
 * by reading through to whichever ChartColorSettings, ClusterSettings and ChartTradingSettings
 * objects are currently assigned. Scale selection combines UseAutoScale, CustomScale and an
 * instrument-derived AutoScale that depends on TimeFrame and Instrument. Bar geometry is kept
 * consistent by recomputing SpacingBetweenBars whenever BarsType or BarsWidth changes, and
 * CheckTransFormCandles can flip BarsType to Clusters and back as the width crosses a threshold.
 * Before drawing, CacheCoordinatesBeforeDrawing freezes the visible bar range. Only some setters
 * raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Controls;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.Tools;

namespace SyveFen.Chartingg
{
	public class ChartParameters : INotifyPropertyChanged, IChartColorsStore
	{
		/// <summary>
		/// Copies the event delegate into a local first, so a handler removed between the null
		/// check and the call cannot leave a null delegate to invoke.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public RenderPen Grid
		{
			get
			{
				return this.settings.GridPen.RenderObject;
			}
		}

		public bool HorizontalGridIsEnabled
		{
			get
			{
				return this.settings.ShowVHorizontalGrid;
			}
		}

		/// <summary>
		/// These getters read the settings object on every call rather than caching, so after
		/// Settings or ClusterSettings is replaced they return the new object's values at once.
		/// </summary>
		public Color BaseBackgroundColor
		{
			get
			{
				return this.settings.BackgroundBrushSettings.StartColor.Convert();
			}
		}

		public Color UpCandleColor
		{
			get
			{
				return this.settings.BuyColorBrush;
			}
		}

		public Color DownCandleColor
		{
			get
			{
				return this.settings.SellColorBrush;
			}
		}

		public Color AxisTextColor
		{
			get
			{
				return this.settings.AxisTextBrush;
			}
		}

		public Color DrawingObjectColor
		{
			get
			{
				return this.settings.ObjectsSelectionColor.Convert();
			}
		}

		public RenderPen PaneSeparators
		{
			get
			{
				return this.settings.IndicatorsSeparator.RenderObject;
			}
		}

		public RenderPen NewSessionPen
		{
			get
			{
				return this.settings.NewSessionPen.RenderObject;
			}
		}

		public RenderPen UpBarPen
		{
			get
			{
				return this.settings.UpBarPen;
			}
		}

		public RenderPen DownBarPen
		{
			get
			{
				return this.settings.DownBarPen;
			}
		}

		public RenderPen DojiBarPen
		{
			get
			{
				return this.settings.DojiBarPen;
			}
		}

		public RenderPen BarBorderPen
		{
			get
			{
				return this.settings.CandleBorderPen;
			}
		}

		public Color FootprintBidColor
		{
			get
			{
				return this.clusterSettings.BidBrush;
			}
		}

		public Color FootprintAskColor
		{
			get
			{
				return this.clusterSettings.AskBrush;
			}
		}

		public Color FootprintMainColor
		{
			get
			{
				return this.clusterSettings.VolumeBrush;
			}
		}

		public Color FootprintTextColor
		{
			get
			{
				return this.clusterSettings.ForegroundBrush;
			}
		}

		public Color FootprintMaximumVolumeTextColor
		{
			get
			{
				return this.clusterSettings.MaxVolTextColor.Convert();
			}
		}

		/// <summary>
		/// Profit-style colors are aliases of the footprint colors: positive follows the ask color,
		/// negative the bid color and neutral the main volume color, so changing a footprint color
		/// changes these too.
		/// </summary>
		public Color PositiveColor
		{
			get
			{
				return this.FootprintAskColor;
			}
		}

		public Color NegativeColor
		{
			get
			{
				return this.FootprintBidColor;
			}
		}

		public Color NeutralColor
		{
			get
			{
				return this.FootprintMainColor;
			}
		}

		public Color MouseBackground
		{
			get
			{
				return this.settings.AxisCurrentBackColor.Convert();
			}
		}

		public Color MouseTextColor
		{
			get
			{
				return this.settings.AxisCurrentForeColor.Convert();
			}
		}

		public Color BuyOrdersColor
		{
			get
			{
				return this.TradingSettings.BuyOrdersColors.Convert();
			}
		}

		public Color SellOrdersColor
		{
			get
			{
				return this.TradingSettings.SellOrdersColor.Convert();
			}
		}

		public Color OrdersTextColor
		{
			get
			{
				return this.TradingSettings.OrderstextColor.Convert();
			}
		}

		public Color PositiveProfitColor
		{
			get
			{
				return this.TradingSettings.PositionPositive.Convert();
			}
		}

		public Color NegativeProfitColor
		{
			get
			{
				return this.TradingSettings.PositionNegative.Convert();
			}
		}

		public Color NeutralProfitColor
		{
			get
			{
				return this.TradingSettings.PositionBackGround.Convert();
			}
		}

		public Color ProfitTextColor
		{
			get
			{
				return this.TradingSettings.PositionTextColors.Convert();
			}
		}

		/// <summary>
		/// Reads the nullable-style Value of the cluster heatmap setting; no fallback is applied
		/// here.
		/// </summary>
		public HeatmapTypes HeatmapType
		{
			get
			{
				return this.clusterSettings.HeatmapType.Value;
			}
		}

		/// <summary>
		/// Reads the same ObjectsSelectionColor as DrawingObjectColor, so the two always agree.
		/// </summary>
		public Color DrawingObjectsSelectionColor
		{
			get
			{
				return this.settings.ObjectsSelectionColor.Convert();
			}
		}

		/// <summary>
		/// Only the trading settings come from the caller; color and cluster settings start as
		/// fresh default objects from the field initializers, and Instrument stays null until
		/// assigned.
		/// </summary>
		public ChartParameters(ChartTradingSettings tradingSettings)
		{
			this.TradingSettings = tradingSettings;
		}

		/// <summary>
		/// Raised by CheckTransFormCandles after it has already changed BarsType, with the new type
		/// as argument.
		/// </summary>
		public event Action<BarsType> OnChangeChartType;

		public ChartTradingSettings TradingSettings
		{
			get
			{
				return this.tradingSettings;
			}
			set
			{
				this.tradingSettings = value;
			}
		}

		public bool IsAutoScaleDisabled
		{
			get
			{
				return this.isAutoScaleDisabled;
			}
			set
			{
				this.isAutoScaleDisabled = value;
			}
		}

		/// <summary>
		/// Horizontal movement is allowed either when auto scale is switched off or when the
		/// cluster settings force a custom row height.
		/// </summary>
		public bool CanMoveChartOnXAxis
		{
			get
			{
				if (this.IsAutoScaleDisabled)
				{
					return true;
				}
				return this.ClusterSettings.CustomRowHeight.Enabled;
			}
		}

		public IInstrument Instrument
		{
			get
			{
				return this.instrument;
			}
			set
			{
				// AutoScale depends on the instrument, so listeners are told to re-read it as
				// well.
				this.instrument = value;
				this.OnPropertyChanged("Instrument");
				this.OnPropertyChanged("AutoScale");
			}
		}

		public TimeFrameParameters TimeFrame
		{
			get
			{
				return this.timeFrame;
			}
			set
			{
				// AutoScale depends on the period and its parameters, so a new time frame also
				// announces an AutoScale change.
				this.timeFrame = value;
				this.OnPropertyChanged("TimeFrame");
				this.OnPropertyChanged("AutoScale");
			}
		}

		public string Layout
		{
			get
			{
				return this.layout;
			}
			set
			{
				this.layout = value;
			}
		}

		public BarsType BarsType
		{
			get
			{
				return this.barsType;
			}
			set
			{
				// Spacing depends on the bar type, so it is recomputed on every assignment, even
				// when the type is unchanged.
				this.barsType = value;
				this.UpdateSpacingBetweenBars();
			}
		}

		public string Period
		{
			get
			{
				return this.period;
			}
			set
			{
				this.period = value;
			}
		}

		public int ChartScale
		{
			get
			{
				// UseAutoScale picks the source: false returns CustomScale as stored, true defers
				// to AutoScale and therefore to the instrument.
				if (!this.UseAutoScale)
				{
					return this.CustomScale;
				}
				return this.AutoScale;
			}
		}

		/// <summary>
		/// CumulativeTrades and CalbeVan always use scale 1. Time frames of 1440 or more, as
		/// counted by GetTimeFrameForRequestToServer, ask the instrument for its non-intraday
		/// scale. Everything else asks for the intraday one. Reading this needs Instrument set
		/// unless the period is one of the first two.
		/// </summary>
		public int AutoScale
		{
			get
			{
				if (this.TimeFrame.Period == ChartPeriod.CumulativeTrades || this.TimeFrame.Period == ChartPeriod.CalbeVan)
				{
					return 1;
				}
				// Example: a custom minute frame of 1440 passes the check and requests the
				// non-intraday scale, while a custom frame of 60 falls through to the intraday
				// one.
				if (this.TimeFrame.Period == ChartPeriod.TimeFrame && this.GetTimeFrameForRequestToServer() >= 1440)
				{
					return this.Instrument.GetAutoScale(false);
				}
				return this.Instrument.GetAutoScale(true);
			}
		}

		public int CustomScale
		{
			get
			{
				return this.customScale;
			}
			set
			{
				this.customScale = value;
				this.OnPropertyChanged("CustomScale");
			}
		}

		public bool ScaleByLowerValue
		{
			get
			{
				return this.scaleByLowerValue;
			}
			set
			{
				this.scaleByLowerValue = value;
				this.OnPropertyChanged("ScaleByLowerValue");
			}
		}

		/// <summary>
		/// Flipping this changes which value ChartScale returns, hence the extra AutoScale
		/// notification.
		/// </summary>
		public bool UseAutoScale
		{
			get
			{
				return this.useAutoScale;
			}
			set
			{
				this.useAutoScale = value;
				this.OnPropertyChanged("UseAutoScale");
				this.OnPropertyChanged("AutoScale");
			}
		}

		public ChartColorSettings Settings
		{
			get
			{
				return this.settings;
			}
			set
			{
				// Subscribes the new object so that its changes surface as PriceFormat or FontSize
				// notifications; a null value would throw on this subscription line.
				this.settings = value;
				this.settings.PropertyChanged += new PropertyChangedEventHandler(this.OnSettingsPropertyChanged);
				this.OnPropertyChanged("Settings");
				this.OnPropertyChanged("PriceFormat");
				// Raises PriceFormat a second time through the forwarding handler, with null
				// arguments taking its non-FontSize path.
				this.OnSettingsPropertyChanged(null, null);
				// Assigns FontSizeDecimal to itself, which runs that property's setter on the
				// newly assigned settings object.
				this.settings.FontSizeDecimal = this.settings.FontSizeDecimal;
			}
		}

		public ClusterSettings ClusterSettings
		{
			get
			{
				return this.clusterSettings;
			}
			set
			{
				this.clusterSettings = value;
				// Any property change inside the cluster settings is reported to listeners only
				// under the single name "ClusterSettings".
				this.clusterSettings.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
				{
					this.OnPropertyChanged("ClusterSettings");
				};
				this.OnPropertyChanged("ClusterSettings");
			}
		}

		public LinkedWindowsMode LinkedWindowsMode
		{
			get
			{
				return this.linkedWindowsMode;
			}
			set
			{
				this.linkedWindowsMode = value;
			}
		}

		public bool ChartTraderIsEnabled
		{
			get
			{
				return this.chartTraderIsEnabled;
			}
			set
			{
				this.chartTraderIsEnabled = value;
			}
		}

		public bool ClustersZoomMode
		{
			get
			{
				return this.clustersZoomMode;
			}
			set
			{
				// Re-assigning the current value returns early, so no notification is raised.
				if (this.clustersZoomMode == value)
				{
					return;
				}
				this.clustersZoomMode = value;
				this.OnPropertyChanged("ClustersZoomMode");
			}
		}

		public string State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value;
			}
		}

		public bool IsReceivedHistoryCandles
		{
			get
			{
				return this.isReceivedHistoryCandles;
			}
			set
			{
				this.isReceivedHistoryCandles = value;
			}
		}

		public PaintingMode CrosshairMode
		{
			get
			{
				return this.crosshairMode;
			}
			set
			{
				this.crosshairMode = value;
			}
		}

		public bool VisibleCrossHair
		{
			get
			{
				return this.visibleCrossHair;
			}
			set
			{
				this.visibleCrossHair = value;
			}
		}

		public int LastVisibleBarNumber
		{
			get
			{
				return this.lastVisibleBarNumber;
			}
			set
			{
				this.lastVisibleBarNumber = value;
			}
		}

		public int OffsetX
		{
			get
			{
				return this.offsetX;
			}
			set
			{
				this.offsetX = value;
			}
		}

		/// <summary>
		/// TotalCandles, VisibleBarsCount, FirstVisibleBar, LastVisibleBar and
		/// CachedLastVisibleBarNumber have private setters and are written here only by
		/// CacheCoordinatesBeforeDrawing.
		/// </summary>
		public int TotalCandles
		{
			get
			{
				return this.totalCandles;
			}
			private set
			{
				this.totalCandles = value;
			}
		}

		public int CachedOffsetX
		{
			get
			{
				return this.cachedOffsetX;
			}
			set
			{
				this.cachedOffsetX = value;
			}
		}

		public int CachedLastVisibleBarNumber
		{
			get
			{
				return this.cachedLastVisibleBarNumber;
			}
			private set
			{
				this.cachedLastVisibleBarNumber = value;
			}
		}

		public int VisibleBarsCount
		{
			get
			{
				return this.visibleBarsCount;
			}
			private set
			{
				this.visibleBarsCount = value;
			}
		}

		public int FirstVisibleBar
		{
			get
			{
				return this.firstVisibleBar;
			}
			private set
			{
				this.firstVisibleBar = value;
			}
		}

		public int LastVisibleBar
		{
			get
			{
				return this.lastVisibleBar;
			}
			private set
			{
				this.lastVisibleBar = value;
			}
		}

		public decimal SpacingBetweenBars
		{
			get
			{
				return this.spacingBetweenBars;
			}
			private set
			{
				this.spacingBetweenBars = value;
			}
		}

		public int CurrentCandle
		{
			get
			{
				return this.currentCandle;
			}
			set
			{
				this.currentCandle = value;
			}
		}

		public decimal BarsWidth
		{
			get
			{
				return this.barsWidth;
			}
			set
			{
				// Out-of-range widths are ignored rather than clamped: the old width and spacing
				// stay as they were.
				if (value < 0.05m || value > 5000m)
				{
					return;
				}
				this.barsWidth = value;
				this.UpdateSpacingBetweenBars();
			}
		}

		public int LowerPrice
		{
			get
			{
				return this.lowerPrice;
			}
			set
			{
				this.lowerPrice = value;
			}
		}

		public int PriceLevelsCount
		{
			get
			{
				return this.priceLevelsCount;
			}
			set
			{
				this.priceLevelsCount = value;
			}
		}

		public int HigherPrice
		{
			get
			{
				return this.higherPrice;
			}
			set
			{
				this.higherPrice = value;
			}
		}

		public double Step
		{
			get
			{
				return this.step;
			}
			set
			{
				this.step = value;
			}
		}

		public double RowsHeight
		{
			get
			{
				ClusterSettings clusterSettings = this.ClusterSettings;
				// While the cluster settings force a custom row height, that integer value wins
				// and the stored rowsHeight is hidden, though the setter still updates it.
				if (clusterSettings != null && clusterSettings.CustomRowHeight.Enabled)
				{
					ClusterSettings clusterSettings2 = this.ClusterSettings;
					int? customRowHeight = ((clusterSettings2 != null) ? new int?(clusterSettings2.CustomRowHeight.Value) : null);
					return (double)customRowHeight.Value;
				}
				return this.rowsHeight;
			}
			set
			{
				// NaN and infinities are dropped; other values are clamped to 1E-05..1000, e.g. 0
				// becomes 1E-05 and 2000 becomes 1000.
				if (double.IsNaN(value) || double.IsInfinity(value))
				{
					return;
				}
				this.rowsHeight = Math.Min(Math.Max(1E-05, value), 1000.0);
			}
		}

		public string PriceFormat
		{
			get
			{
				return this.priceFormat;
			}
			set
			{
				this.priceFormat = value;
			}
		}

		public Point LastMousePosition
		{
			get
			{
				return this.lastMousePosition;
			}
			set
			{
				this.lastMousePosition = value;
			}
		}

		public int CurrentPriceBelowMouse
		{
			get
			{
				return this.currentPriceBelowMouse;
			}
			set
			{
				this.currentPriceBelowMouse = value;
			}
		}

		public int CurrentBarBelowMouse
		{
			get
			{
				return this.currentBarBelowMouse;
			}
			set
			{
				this.currentBarBelowMouse = value;
			}
		}

		public decimal DpiX
		{
			get
			{
				return this.dpiX;
			}
			set
			{
				this.dpiX = value;
			}
		}

		public decimal DpiY
		{
			get
			{
				return this.dpiY;
			}
			set
			{
				this.dpiY = value;
			}
		}

		public Size PriceCellOnAxisSize
		{
			get
			{
				return this.priceCellOnAxisSize;
			}
			set
			{
				this.priceCellOnAxisSize = value;
			}
		}

		public int TextHeightOnAxis
		{
			get
			{
				return this.textHeightOnAxis;
			}
			set
			{
				this.textHeightOnAxis = value;
				// TextHeightOnAxis and AxisWidth both rebuild PriceCellOnAxisSize as (axis width,
				// text height), so the size stays at its initial 10x10 until one of the two
				// setters runs.
				this.PriceCellOnAxisSize = new Size(this.axisWidth, this.textHeightOnAxis);
			}
		}

		public int AxisWidth
		{
			get
			{
				return this.axisWidth;
			}
			set
			{
				this.axisWidth = value;
				this.PriceCellOnAxisSize = new Size(this.axisWidth, this.textHeightOnAxis);
			}
		}

		public int RealAxisWidth
		{
			get
			{
				// A hidden price axis takes no room, even though AxisWidth itself keeps its value.
				if (this.Settings.HidePriceAxis)
				{
					return 0;
				}
				return this.AxisWidth;
			}
		}

		public int BottomAxisHeight
		{
			get
			{
				return this.bottomAxisHeight;
			}
			set
			{
				this.bottomAxisHeight = value;
			}
		}

		public AllPriceInterval DefaultAllPriceInterval
		{
			get
			{
				return this.defaultAllPriceInterval;
			}
			set
			{
				this.defaultAllPriceInterval = value;
			}
		}

		public ClusterType TypeHistogram
		{
			get
			{
				return this.typeHistogram;
			}
			set
			{
				this.typeHistogram = value;
			}
		}

		public bool ShowHistogram
		{
			get
			{
				return this.showHistogram;
			}
			set
			{
				this.showHistogram = value;
			}
		}

		public bool ShowingDigital
		{
			get
			{
				return this.showingDigital;
			}
			set
			{
				this.showingDigital = value;
			}
		}

		public bool UseOpacility
		{
			get
			{
				return this.useOpacility;
			}
			set
			{
				this.useOpacility = value;
			}
		}

		public bool ShowTxtMouse
		{
			get
			{
				return this.showTxtMouse;
			}
			set
			{
				this.showTxtMouse = value;
			}
		}

		public bool ShowValueArea
		{
			get
			{
				return this.showValueArea;
			}
			set
			{
				this.showValueArea = value;
			}
		}

		public bool ShowPoc
		{
			get
			{
				return this.showPoc;
			}
			set
			{
				this.showPoc = value;
			}
		}

		/// <summary>
		/// Snapshots the scroll position and bar counts so that one drawing pass uses a consistent
		/// range even if LastVisibleBarNumber changes during it.
		/// </summary>
		public void CacheCoordinatesBeforeDrawing(int totalCandles, int visibleBarsCount)
		{
			this.VisibleBarsCount = visibleBarsCount;
			this.TotalCandles = totalCandles;
			this.CachedLastVisibleBarNumber = this.LastVisibleBarNumber;
			// Example: last visible number 100 and 30 visible bars give first = max(100 - 30 - 1,
			// 0) = 69; with 20 total candles the last bar is min(100, 20) = 20, and with a last
			// number of 20 the first bar clamps to 0.
			this.FirstVisibleBar = Math.Max(this.CachedLastVisibleBarNumber - this.VisibleBarsCount - 1, 0);
			this.LastVisibleBar = Math.Min(this.CachedLastVisibleBarNumber, this.TotalCandles);
		}

		/// <summary>
		/// Turns the current period into the single integer sent with data requests; each period
		/// kind expects a specific parameters type, and a mismatched PeriodParameters object makes
		/// the cast throw InvalidCastException.
		/// </summary>
		public int GetTimeFrameForRequestToServer()
		{
			int result;
			switch (this.TimeFrame.Period)
			{
				case ChartPeriod.Tick:
				case ChartPeriod.RangeX:
				case ChartPeriod.RangeZ:
				case ChartPeriod.Range:
				case ChartPeriod.Volume:
				case ChartPeriod.Delta:
				case ChartPeriod.Seconds:
				case ChartPeriod.CalbeVan:
				case ChartPeriod.RangeXV:
				case ChartPeriod.Renko:
					result = ((PeriodTimeFrame)this.TimeFrame.PeriodParameters).Period;
					break;
				case ChartPeriod.ReversalX:
					result = ((ReversalTimeFrame)this.TimeFrame.PeriodParameters).Value;
					break;
				case ChartPeriod.RangeUS:
					result = ((RangeUsTimeFrame)this.TimeFrame.PeriodParameters).OpenOffset;
					break;
				case ChartPeriod.CumulativeTrades:
					result = ((CumulativeTradesTimeFrame)this.TimeFrame.PeriodParameters).Minimum;
					break;
				default:
					// Every period not listed above, including ChartPeriod.TimeFrame, is treated
					// as minute based.
					MinuteTimeFrame minuteTimeFrame = (MinuteTimeFrame)this.TimeFrame.PeriodParameters;
					// Custom frames carry their own minute count; preset frames use the numeric
					// value of the TF member.
					if (minuteTimeFrame.TimeFrame == TF.Custom)
					{
						result = minuteTimeFrame.CustomTimeFrame;
					}
					else
					{
						result = (int)minuteTimeFrame.TimeFrame;
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// Returns true only when it has just switched to Clusters; switching back and every no-op
		/// case return false, and any exception is swallowed as false.
		/// </summary>
		public bool CheckTransFormCandles()
		{
			try
			{
				// Example: with a threshold of 20 and auto transform on, widening a Bar chart to
				// 25 remembers Bar, switches to Clusters, recomputes spacing to 2 and notifies
				// listeners.
				if (this.BarsWidth > (decimal)this.Settings.CandleSizeTotransformToClusters && (this.BarsType == BarsType.Footprint || this.BarsType == BarsType.Bar || this.BarsType == BarsType.TransparentCandles) && this.Settings.AutoTransFormCandles)
				{
					this.previousBarsType = this.BarsType;
					this.BarsType = BarsType.Clusters;
					Action<BarsType> action = this.OnChangeChartType;
					if (action != null)
					{
						action(this.BarsType);
					}
					return true;
				}
				// Narrowing back to the threshold or below restores the type remembered on the way
				// up; at exactly the threshold the chart is treated as too narrow for clusters.
				if (this.BarsWidth <= (decimal)this.Settings.CandleSizeTotransformToClusters && this.BarsType == BarsType.Clusters && this.Settings.AutoTransFormCandles)
				{
					this.BarsType = this.previousBarsType;
					Action<BarsType> action = this.OnChangeChartType;
					if (action != null)
					{
						action(this.BarsType);
					}
					return false;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Derives the gap between bars from BarsType and BarsWidth; it runs from both setters, so
		/// it sees whichever of the two values is current at that moment.
		/// </summary>
		private void UpdateSpacingBetweenBars()
		{
			// For Bar, widths of 8 or less keep the previous spacing; above 8 it is 1; above 13 it
			// is floor(width / 3) clamped to 1..5 plus 1, e.g. width 14 gives 4 + 1 = 5 and width
			// 20 gives 6, clamped to 5, plus 1 = 6.
			if (this.BarsType == BarsType.Bar)
			{
				if (this.BarsWidth > 8m)
				{
					this.SpacingBetweenBars = decimal.One;
				}
				if (this.BarsWidth > 13m)
				{
					this.SpacingBetweenBars = (decimal)((int)(this.BarsWidth / 3m));
					if (this.SpacingBetweenBars < decimal.One)
					{
						this.SpacingBetweenBars = decimal.One;
					}
					if (this.SpacingBetweenBars > 5m)
					{
						this.SpacingBetweenBars = 5m;
					}
					this.SpacingBetweenBars += decimal.One;
				}
			}
			else if (this.BarsType == BarsType.Clusters)
			{
				// Cluster charts use a fixed gap regardless of width.
				this.SpacingBetweenBars = 2m;
			}
			else
			{
				// Convert.ToInt32 rounds to the nearest integer with ties to even: width 5 gives
				// 1.67, so 2; width 1 gives 0. Any result above 5 becomes 6, so this branch yields
				// 0 to 5 or 6.
				this.SpacingBetweenBars = (decimal)Convert.ToInt32(this.BarsWidth / 3m);
				if (this.SpacingBetweenBars > 5m)
				{
					this.SpacingBetweenBars = 6m;
				}
			}
		}

		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// FontSize changes keep their own name; every other settings change, and a call with
			// null arguments, is announced as PriceFormat.
			this.OnPropertyChanged((e != null && e.PropertyName == "FontSize") ? e.PropertyName : "PriceFormat");
		}

		/// <summary>
		/// Clear fills the whole current clip, so the clip is narrowed to the region first and the
		/// caller's clip bounds are restored afterwards.
		/// </summary>
		public void DrawBackground(RenderContext context, Rectangle region)
		{
			Color color = this.settings.BackgroundBrushSettings.StartColor.To();
			Rectangle clipBounds = context.ClipBounds;
			context.SetClip(region);
			context.Clear(color);
			if (this.settings.BackgroundBrushSettings.UseEndColor)
			{
				// When an end color is enabled, a fill between the end and start colors is drawn
				// over the plain cleared background.
				context.FillRectangle(this.settings.BackgroundBrushSettings.EndColor.To(), color, region, true);
			}
			context.SetClip(clipBounds);
		}

		/// <summary>
		/// Holds the bar type that was active before the automatic switch to Clusters, so
		/// CheckTransFormCandles can restore it.
		/// </summary>
		private BarsType previousBarsType;

		private int axisWidth = 55;

		/// <summary>
		/// The initial spacing field is not derived from this width; spacing is only recomputed
		/// once BarsType or BarsWidth is assigned.
		/// </summary>
		private decimal barsWidth = 5m;

		private bool scaleByLowerValue;

		private bool useAutoScale;

		private int customScale;

		/// <summary>
		/// Field-initialized default objects are not subscribed to, so their changes raise nothing
		/// here until the matching property setter assigns an object.
		/// </summary>
		private ClusterSettings clusterSettings = new ClusterSettings();

		private double rowsHeight = 10.0;

		private bool clustersZoomMode;

		private IInstrument instrument;

		private ChartColorSettings settings = new ChartColorSettings();

		private int textHeightOnAxis = 15;

		/// <summary>
		/// The default is a preset five-minute time frame with four days to load, so AutoScale
		/// takes its intraday branch until the time frame is changed.
		/// </summary>
		private TimeFrameParameters timeFrame = new TimeFrameParameters
		{
			Period = ChartPeriod.TimeFrame,
			PeriodParameters = new MinuteTimeFrame
			{
				TimeFrame = TF.M5,
				DefaultDaysToLoad = 4
			}
		};

		private BarsType barsType;

		private ChartTradingSettings tradingSettings;

		private bool isAutoScaleDisabled;

		private LinkedWindowsMode linkedWindowsMode;

		private bool chartTraderIsEnabled;

		private string layout = "";

		private string period = string.Empty;

		private string state = "";

		private bool isReceivedHistoryCandles;

		private PaintingMode crosshairMode;

		private bool visibleCrossHair = true;

		private int lastVisibleBarNumber;

		private int offsetX = 100;

		private int totalCandles;

		private int cachedOffsetX;

		private int cachedLastVisibleBarNumber;

		private int visibleBarsCount;

		private int firstVisibleBar;

		private int lastVisibleBar;

		private decimal spacingBetweenBars = decimal.One;

		private int currentCandle;

		private int lowerPrice;

		private int priceLevelsCount;

		private int higherPrice;

		/// <summary>
		/// The default step and price format both use four decimal places.
		/// </summary>
		private double step = 0.0001;

		private string priceFormat = "0.0000";

		public readonly RenderFont TxtFont = new RenderFont("Lucida Console", 9f, FontStyle.Regular, GraphicsUnit.Point, 204);

		private Point lastMousePosition = default(Point);

		private int currentPriceBelowMouse;

		private int currentBarBelowMouse;

		private decimal dpiX = decimal.One;

		private decimal dpiY = decimal.One;

		private Size priceCellOnAxisSize = new Size(10, 10);

		private int bottomAxisHeight = 21;

		private AllPriceInterval defaultAllPriceInterval = AllPriceInterval.Contract;

		private ClusterType typeHistogram = ClusterType.BidAsk;

		private bool showHistogram = true;

		private bool showingDigital;

		private bool useOpacility;

		private bool showTxtMouse = true;

		private bool showValueArea = true;

		private bool showPoc = true;
	}
}
