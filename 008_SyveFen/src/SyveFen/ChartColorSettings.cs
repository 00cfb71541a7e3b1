using OBVENO.Indicators;
using Newtonsoft.Json;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Controls.Chart;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Color = System.Windows.Media.Color;

namespace SyveFen
{
	[DisplayName("Chart Visual Settings")]
	public class ChartColorSettings : ChartSettingsBase
	{
		private const string _customSettingsFilename = "CustomColorSettings.json";
		private int _digitsAfterComma = 2;
		private LineDashStyle _priceLineDashStyle = LineDashStyle.Dash;
		private int _priceLineWidth = 1;
		private bool _created;
		private bool _keepSelectedObjects;
		private PenSettings _newSessionPen;
		private bool _autoTransformVerticalLines;
		private bool _showIndicatorsValueOnMouseOver;
		private bool _drawBorders = true;
		private PenSettings _chartLinePen;
		private PenSettings _mountainLinePen;
		private PenSettings _crosshairPen;
		private PenSettings _indicatorsSeparator;
		private int _candleSizeTotransformToClusters;
		private System.Drawing.Color _objectsSelectionDrawingColor = System.Drawing.Color.FromArgb(30, 83, 228);
		private System.Windows.Media.Color _upBarColor;
		private System.Windows.Media.Color _downBarColor;
		private System.Windows.Media.Color _dojiBarColor;
		private System.Windows.Media.Color _stateColor;
		private bool _extendPriceLine;
		private System.Windows.Media.Color _valueAreaColor;
		private System.Windows.Media.Color _pocColor;
		private System.Windows.Media.Color _buyColor;
		private System.Windows.Media.Color _sellColor;
		private System.Windows.Media.Color _axisColor;
		private System.Windows.Media.Color _axisTextColor;
		private System.Windows.Media.Color _axisCurrentBackColor;
		private System.Windows.Media.Color _cellBorderColor;
		private System.Windows.Media.Color _histogramColor;
		private System.Windows.Media.Color _histogramLinesColor;
		private System.Windows.Media.Color _textHistogramColor;
		private System.Windows.Media.Color _bidColor;
		private System.Windows.Media.Color _askColor;
		private RenderFont _axisfont = new RenderFont(JetBrainsMonoSemiBold.Name, 8, FontStyle.Regular, GraphicsUnit.Point, 204);
		private System.Drawing.Color _currentPriceBgBrush = System.Drawing.Color.Black;
		private System.Drawing.Color _stateBrush = System.Drawing.Color.Black;
		private System.Drawing.Color _textHistogramBrush;
		private System.Windows.Media.Color _histogramTextColor;
		private System.Windows.Media.Color _axisCurrentForeColor;
		private System.Drawing.Color _axisCurrentForeBrush = System.Drawing.Color.Black;
		private RenderPen _axisTextPen = RenderPens.Black;
		private System.Drawing.Color _axisTextBrush = System.Drawing.Color.Black;
		private System.Drawing.Color _buyColorBrush = System.Drawing.Color.Black;
		private System.Drawing.Pen _buyColorPen = null;
		private System.Drawing.Color _sellColorBrush = System.Drawing.Color.Black;
		private System.Drawing.Pen _sellColorPen = null;
		private RenderPen _candleBorderPen = RenderPens.Black;
		private RenderPen _downCandleBorderPen = RenderPens.Black;
		private RenderPen _upCandleBorderPen = RenderPens.Black;
		private RenderPen _downBarPen;
		private RenderPen _dojiBarPen;
		private RenderPen _upBarPen;
		private int _customGridStep;
		private int _customVertGridStep;
		private PenSettings _gridPen;
		private bool _showVericalGrid;
		private bool _showHorizontalGrid;
		private TimeVisualType _timeFormat;
		private decimal _fontSize;
		private System.Windows.Media.Color _newSessionLineColor;
		private System.Drawing.Color _histogramCl;
		private bool _drawcandleborder;
		private bool _candleBorderColorAsBody;
		private int _candleBorderWidth;
		private System.Drawing.Color _clSell;
		private int _barsWidth;
		private bool _showOpenOfBar;
		private bool _showCloseOfBar;
		private bool _showCumulativevalues;
		private System.Drawing.Color _bidFillBrush;
		private System.Drawing.Color _clБuy;
		private System.Drawing.Color _askFillBrush;
		private System.Drawing.Color _pocBrush;
		private System.Drawing.Color _valueAreaColorCl;
		private System.Drawing.Color _histogramTextBrush;
		private bool _extendPoc;
		private bool _extendValueArea;
		private bool _useSessionTime;
		private TimeSpan _sessionStart;
		private TimeSpan _sessionEnd;
		private bool _useSmoothing;
		private bool _minimizeValues;
		private bool _autoTransformLines;
		private bool _autotransformCandles;
		private bool _hideClustersPanel;
		private int _priceoffset;
		private int _chartoffset;
		private int _redrawInterval;
		private bool _hidePriceAxis;
		private BrushSettings _backgroundBrushSettings;
		private BrushSettings _mountainBrushSettings;
		private bool _priceBorder;
		private int _sensitivity;
		private MouseWheelBehaviors _mouseWheelBehavior;
		private bool _useCustomUpdateIntervals;
		private FilterColor _axisColorFilter;
		private PenSettings _priceLinePen;
		private FilterColor _currentPriceColor;
		public RenderPen BuyCandlePricePen;
		public RenderPen SellCandlePricePen;
		public RenderPen BuyBarPricePen;
		public RenderPen SellBarPricePen;
		public RenderPen DojiBarPricePen;
		public RenderPen LineChartPricePen;
		public RenderPen MountainChartPricePen;
		public RenderPen SolidCurrentPricePen;
		private int _version;
		private readonly FilterRangeInt _customFps;
		private bool _indicatorsListIsCollapsed;
		private string _volumeValuesFormat = "0.00e0";

		/// <summary>
		/// The caption constructor first applies all built-in defaults, then overlays any settings
		/// saved as default; the parameterless one skips the saved file, which ResetDefault depends
		/// on.
		/// </summary>
		public ChartColorSettings(string caption)
			: this()
		{
			Caption = caption;
			SetStartingState();
		}

		public ChartColorSettings()
		{
			// Built through the property so the change handler is wired before AxisColor is
			// assigned further down, which writes into this filter's Value.
			AxisColorFilter = new FilterColor(true, false)
			{
				Enabled = false,
				Value = Colors.Black
			}.ValueOnChanged(_ =>
				OnChangeProperty(nameof(AxisColorFilter))
			);

			// Assigned through the properties so every setter callback runs and the derived
			// brushes and pens are built from the start.
			CandleSizeTotransformToClusters = 20;
			ShowIndicatorsValuesOnMouseOver = true;

			ShowVericalGrid = true;
			ShowVHorizontalGrid = true;

			TimeFormat = TimeVisualType.Auto;
			// FontSize forwards to FontSizeDecimal, so the next line overrides it and the starting
			// axis font size is 9.
			FontSize = 8;
			FontSizeDecimal = 9;
			DrawCandleBorder = true;
			CandleBorderWidth = 1;
			BarsWidth = 1;
			ShowOpenOfBar = true;
			ShowCloseOfBar = true;
			ShowCumulativeValues = true;
			UseSessionTime = false;
			SessionStart = new TimeSpan(0, 0, 0);
			SessionEnd = new TimeSpan(23, 59, 59);
			UseSmoothing = true;
			AutoTransFormCandles = true;
			// PriceOffset and ChartOffset share the default 100; RedrawInterval's 100 is also the
			// lowest value its Range allows.
			PriceOffset = 100;
			ChartOffset = 100;
			RedrawInterval = 100;
			// NewSessionPen must exist before NewSessionLineColor is assigned below, since that
			// property writes into the pen.
			NewSessionPen = new PenSettings { Color = Colors.Gray };

			ChartLinePen = new PenSettings { Color = Color.FromArgb(255, 109, 108, 108), Width = 2 };
			MountainLinePen = new PenSettings { Color = Color.FromArgb(255, 71, 107, 150), Width = 2 };
			PriceLinePen = new PenSettings { Color = Color.FromArgb(63, 255, 255, 255) };

			IndicatorsSeparator = new PenSettings { Color = Color.FromArgb(255, 67, 70, 81) };

			// Assigned before the bar and candle colours, whose setters call UpdateCurrentPricePen
			// and read this filter.
			CurrentPriceColor = new FilterColor(true, false)
			{
				Enabled = true,
				Value = Colors.Black
			};

			// Must exist before any Сl_crosshair assignment, which writes straight into this pen.
			CrosshairPen = new PenSettings { Color = Color.FromArgb(63, 255, 255, 255) };

			GridPen = new PenSettings { Color = Colors.Gray };

			BackgroundBrushSettings = new BrushSettings()
			{
				StartColor = Colors.Black,
				EndColor = Colors.LightBlue,
				UseEndColor = false
			};

			MountainBrushSettings = new BrushSettings()
			{
				StartColor = Color.FromRgb(9, 51, 103),
				EndColor = Color.FromArgb(100, 0x9a, 0xcc, 0xff),
				UseEndColor = false
			};

			// The bar colours run after construction of their pens is possible only through
			// BarsWidth; BarsWidth was set while these colours were still default, so each setter
			// here rebuilds its own pen.
			UpBarColor = Colors.Transparent;
			DownBarColor = Colors.Transparent;
			DojiBarColor = Colors.Black;
			StateColor = Color.FromArgb(255, 207, 162, 70);
			ValueAreaColor = Color.FromArgb(255, 200, 216, 255);
			PocColor = Color.FromArgb(255, 200, 216, 255);
			BuyColor = Colors.Lime;
			SellColor = Colors.Red;
			AxisColor = Colors.Black;
			AxisTextColor = Colors.Gray;
			AxisCurrentBackColor = Colors.Gray;
			CellBorderColor = Colors.Gray;
			HistogramColor = Colors.Gray;
			HistogramLinesColor = Color.FromArgb(200, 173, 216, 230);
			TextHistogramColor = Colors.White;
			BidColor
				= Colors.Red;
			AskColor
				= Colors.Lime;
			HistogramTextColor
				= Colors.White;
			AxisCurrentForeColor
				= Colors.Black;
			NewSessionLineColor
				= Colors.Gray;

			// The FPS range keeps its own change callback that raises CustomFPS, because the
			// property has no setter that could raise it.
			_customFps = new FilterRangeInt(false, false)
			{
				Value = new FilterRangeValue<int>
				{
					Start = 10,
					End = 50
				}
			}
			.ValueOnChanged(_ =>
				OnChangeProperty(nameof(CustomFPS))
			);

			// Set last so that setters called above can tell construction from later edits;
			// AxisCurrentBackColor relies on it.
			_created
				=
					true;
		}

		/// <summary>
		/// Фон
		/// </summary>
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.BackGround),
			GroupName = nameof(Strings.Main),
			Order = 10)]
		public BrushSettings BackgroundBrushSettings
		{
			get => _backgroundBrushSettings;
			set => this.SetTrackedProperty(ref _backgroundBrushSettings, value);
		}

		[Browsable(false)]
		[Display(
	ResourceType = typeof(Strings),
	Name = nameof(Strings.BackGround),
	GroupName = nameof(Strings.Main),
	Order = 10)]
		public Color BackGround
		{
			// Writes into the shared BrushSettings instance rather than replacing it, so
			// OnChangeProperty is raised by hand.
			get => BackgroundBrushSettings.StartColor;
			set
			{
				BackgroundBrushSettings.StartColor = value;
				OnChangeProperty();
			}
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.StateColor),
			GroupName = nameof(Strings.Main),
			Order = 30)]
		public Color StateColor
		{
			get => _stateColor;
			set => SetProperty(ref _stateColor, value, () =>
			{
				StateBrush = _stateColor.To();
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.LabelsColor),
			GroupName = nameof(Strings.Main),
			Order = 40)]
		public Color TextHistogramColor
		{
			get => _textHistogramColor;
			set => SetProperty(ref _textHistogramColor, value, () =>
			{
				TextHistogramBrush = _textHistogramColor.To();
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.IndicatorSeparator),
			GroupName = nameof(Strings.Main),
			Order = 45)]
		public PenSettings IndicatorsSeparator
		{
			get => _indicatorsSeparator;
			set => this.SetTrackedProperty(ref _indicatorsSeparator, value);
		}

		/// <summary>
		/// Update current price pen
		/// </summary>
		private void UpdateCurrentPricePen()
		{
			// Price pens are rebuilt from the current brushes and the shared width and dash style;
			// each source that can still be null during construction is skipped, leaving the
			// previous pen in place.
			var _ = BuyColorBrush;
			BuyCandlePricePen
				= new RenderPen(BuyColorBrush, PriceLineWidth, PriceLineDashStyle.To());

			_ = SellColorBrush;
			SellCandlePricePen
				= new RenderPen(SellColorBrush, PriceLineWidth, PriceLineDashStyle.To());

			// Bar pens are created only by BarsWidth or the bar colour setters, so these price
			// pens stay null until one of those has run.
			if (DownBarPen != null)
				SellBarPricePen
					= new RenderPen(DownBarPen.Color, PriceLineWidth,
						PriceLineDashStyle.To());

			if (UpBarPen != null)
				BuyBarPricePen
					= new RenderPen(UpBarPen.Color, PriceLineWidth,
						PriceLineDashStyle.To());

			if (DojiBarPen != null)
				DojiBarPricePen
					= new RenderPen(DojiBarPen.Color, PriceLineWidth,
						PriceLineDashStyle.To());

			if (ChartLinePen != null)
				LineChartPricePen
					= new RenderPen(ChartLinePen.Color.Convert(), PriceLineWidth,
						PriceLineDashStyle.To());

			if (MountainLinePen != null)
				MountainChartPricePen
					= new RenderPen(MountainLinePen.Color.Convert(), PriceLineWidth,
						PriceLineDashStyle.To());

			if (CurrentPriceColor != null)
				SolidCurrentPricePen
					= new RenderPen(CurrentPriceColor.Value.Convert(), PriceLineWidth,
						PriceLineDashStyle.To());
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Color),
			GroupName = nameof(Strings.CurrentPrice),
			Order = 65)]
		public FilterColor CurrentPriceColor
		{
			get => _currentPriceColor;
			set => this.SetTrackedProperty(ref _currentPriceColor, value,
				_ => UpdateCurrentPricePen());
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.PriceLineColor),
			GroupName = nameof(Strings.CurrentPrice),
			Order = 65)]
		public PenSettings PriceLinePen
		{
			get => _priceLinePen;
			set
			{
				this.SetTrackedProperty(ref _priceLinePen, value, _ =>
				{
					// Copies the pen's dash style and width into the dedicated properties so the
					// current price pens are rebuilt; the value must not be null.
					PriceLineDashStyle = value.LineDashStyle;
					PriceLineWidth = value.Width;
				});
			}
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.LineDashStyle),
			GroupName = nameof(Strings.CurrentPrice),
			Order = 67)]
		public LineDashStyle PriceLineDashStyle
		{
			get => _priceLineDashStyle;
			set
			{
				// The pens are rebuilt after every assignment, even when SetProperty found the
				// value unchanged.
				SetProperty(ref _priceLineDashStyle, value);
				UpdateCurrentPricePen();
			}
		}

		[Range(1, 10)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Width),
			GroupName = nameof(Strings.CurrentPrice),
			Order = 69)]
		public int PriceLineWidth
		{
			get => _priceLineWidth;
			set
			{
				SetProperty(ref _priceLineWidth, value);
				UpdateCurrentPricePen();
			}
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ExtendPriceLine),
			GroupName = nameof(Strings.CurrentPrice),
			Order = 70)]
		public bool ExtendPriceLine
		{
			get => _extendPriceLine;
			set => SetProperty(ref _extendPriceLine, value);
		}

		[Browsable(false)]
		[Obsolete]
		public Color Сl_crosshair
		{
			// Reads and writes through CrosshairPen, so that pen must not be null.
			get => CrosshairPen.Color;

			set
			{
				CrosshairPen.Color = value;
				OnChangeProperty();
			}
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.CrossHair),
			GroupName = nameof(Strings.CrossHair),
			Order = 20)]
		public PenSettings CrosshairPen
		{
			get => _crosshairPen;
			set => this.SetTrackedProperty(ref _crosshairPen, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.BackGround),
			GroupName = nameof(Strings.CrossHair),
			Order = 30)]
		public Color AxisCurrentBackColor
		{
			get => _axisCurrentBackColor;

			// Runs the one-time migration before deriving the brush: while Version is 0 and the
			// constructor has finished, the current price colour is seeded from this value and
			// Version becomes 1, so later edits no longer touch CurrentPriceColor.
			set => SetProperty(ref _axisCurrentBackColor, value, null,
				_ =>
				{
					// _created is false during the parameterless constructor, so the default
					// assignment there never triggers the migration; only a later set (editor,
					// deserialization or SetSettings) can.
					if (_created && Version == 0)
					{
						// Assumes CurrentPriceColor is already set; the constructor assigns it
						// before any call with _created true can occur.
						CurrentPriceColor.Value = value;
						Version = 1;
					}

					CurrentPriceBgBrush = value.To();

					return true;
				});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Text),
			GroupName = nameof(Strings.CrossHair),
			Order = 40)]
		public Color AxisCurrentForeColor
		{
			get => _axisCurrentForeColor;

			set => SetProperty(ref _axisCurrentForeColor, value, null,
				_ =>
				{
					AxisCurrentForeBrush = value.To();

					return true;
				});
		}

		[Browsable(false)]
		public int Version
		{
			get => _version;
			set => _version = value;
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.GridColor),
			GroupName = nameof(Strings.Grid),
			Order = 70)]
		public PenSettings GridPen
		{
			get => _gridPen;
			set => this.SetTrackedProperty(ref _gridPen, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ShowHorGrid),
			GroupName = nameof(Strings.Grid),
			Order = 80)]
		public bool ShowVHorizontalGrid
		{
			get => _showHorizontalGrid;
			set => SetProperty(ref _showHorizontalGrid, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.CustomHorGridStep),
			GroupName = nameof(Strings.Grid),
			Order = 90)]
		public int CustomGridStep
		{
			get => _customGridStep;
			set => SetProperty(ref _customGridStep, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ShowVertGrid),
			GroupName = nameof(Strings.Grid),
			Order = 100)]
		public bool ShowVericalGrid
		{
			get => _showVericalGrid;
			set => SetProperty(ref _showVericalGrid, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.CustomVertGridStep),
			GroupName = nameof(Strings.Grid),
			Order = 110)]
		public int CustomVertGridStep
		{
			get => _customVertGridStep;
			set => SetProperty(ref _customVertGridStep, value);
		}

		[Obsolete]
		[Browsable(false)]
		public Color NewSessionLineColor
		{
			// Forwards to NewSessionPen without raising a property change.
			get => NewSessionPen.Color;
			set => NewSessionPen.Color = value;
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.NewSessionLineColor),
			GroupName = nameof(Strings.Grid),
			Order = 120)]
		public PenSettings NewSessionPen
		{
			get => _newSessionPen;
			set => this.SetTrackedProperty(ref _newSessionPen, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.AxisColor),
			GroupName = nameof(Strings.Axis),
			Order = 130)]
		public FilterColor AxisColorFilter
		{
			get => _axisColorFilter;
			set => this.SetTrackedProperty(ref _axisColorFilter, value);
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.AxisColor),
			GroupName = nameof(Strings.Axis),
			Order = 130)]
		public Color AxisColor
		{
			// Forwards to the filter; changes are raised by the filter's own callback set in the
			// constructor.
			get => AxisColorFilter.Value;
			set => AxisColorFilter.Value = value;
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.AxisTextColor),
			GroupName = nameof(Strings.Axis),
			Order = 140)]
		public Color AxisTextColor
		{
			get => _axisTextColor;
			set => SetProperty(ref _axisTextColor, value, () =>
			{
				AxisTextPen = new RenderPen(_axisTextColor.To());
				AxisTextBrush = _axisTextColor.To();
			});
		}

		[JsonIgnore]
		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.FontSize),
			GroupName = nameof(Strings.Axis),
			Order = 140)]
		[Range(8, 25)]
		public int FontSize
		{
			// Truncates toward zero, e.g. a size of 9.5 reads as 9. Excluded from JSON so only
			// FontSizeDecimal is stored.
			get => (int)FontSizeDecimal;
			set => FontSizeDecimal = value;
		}

		[Range(8, 25)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.FontSize),
			GroupName = nameof(Strings.Axis),
			Order = 140)]
		public decimal FontSizeDecimal
		{
			get => _fontSize;
			set => SetProperty(ref _fontSize, value, null, _ =>
			{
				// Rebuilds the whole axis font, since a font's size is fixed once created.
				Axisfont = new RenderFont(JetBrainsMonoSemiBold.Name, (float)value,
					FontStyle.Regular, GraphicsUnit.Point, 204);
				return true;
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.GridTimeFormat),
			GroupName = nameof(Strings.Axis),
			Order = 170)]
		public TimeVisualType TimeFormat
		{
			get => _timeFormat;
			set => SetProperty(ref _timeFormat, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.HidePriceAxis),
			GroupName = nameof(Strings.Axis),
			Order = 170)]
		public bool HidePriceAxis
		{
			get => _hidePriceAxis;
			set => SetProperty(ref _hidePriceAxis, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.DrawBorders),
			GroupName = nameof(Strings.Axis),
			Order = 180)]
		public bool DrawAxisBorders
		{
			get => _drawBorders;
			set => SetProperty(ref _drawBorders, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.UpCandleColor),
			GroupName = nameof(Strings.CandlesParameter),
			Order = 180)]
		public Color BuyColor
		{
			get => _buyColor;
			set => SetProperty(ref _buyColor, value, () =>
			{
				// BuyColorBrush is set first because the border pen and the price pens below read
				// it.
				BuyColorBrush = value.To();
				BuyColorPen = new System.Drawing.Pen(value.To());
				// Uses the current CandleBorderWidth; changing the width later rebuilds this pen
				// again.
				UpCandleBorderPen = new RenderPen(BuyColorBrush, CandleBorderWidth);
				UpdateCurrentPricePen();
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.DownCandleColor),
			GroupName = nameof(Strings.CandlesParameter),
			Order = 190)]
		public Color SellColor
		{
			get => _sellColor;
			set => SetProperty(ref _sellColor, value, () =>
			{
				// SellColorBrush is set first because the border pen and the price pens below read
				// it.
				SellColorBrush = value.To();
				SellColorPen = new System.Drawing.Pen(value.To());
				DownCandleBorderPen = new RenderPen(SellColorBrush, CandleBorderWidth);

				UpdateCurrentPricePen();
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Drawcandleborder),
			GroupName = nameof(Strings.CandlesParameter),
			Order = 200)]
		public bool DrawCandleBorder
		{
			get => _drawcandleborder;
			set => SetProperty(ref _drawcandleborder, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.CandleBorderColorAsBody),
			GroupName = nameof(Strings.CandlesParameter),
			Order = 205)]
		public bool CandleBorderColorAsBody
		{
			get => _candleBorderColorAsBody;
			set => SetProperty(ref _candleBorderColorAsBody, value);

		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.CandleBorder),
			GroupName = nameof(Strings.CandlesParameter),
			Order = 210)]
		public Color CellBorderColor
		{
			get => _cellBorderColor;
			set => SetProperty(ref _cellBorderColor, value, () =>
			{
				CandleBorderPen = new RenderPen(_cellBorderColor.To(), CandleBorderWidth);
			});
		}

		[Range(1, Int32.MaxValue)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Candlesborderwidth),
			GroupName = nameof(Strings.CandlesParameter),
			Order = 210)]
		public int CandleBorderWidth
		{
			get => _candleBorderWidth;
			set => SetProperty(ref _candleBorderWidth, value, () =>
			{
				// All three candle border pens share this width, so each is rebuilt here with its
				// own colour.
				CandleBorderPen = new RenderPen(CellBorderColor.To(), CandleBorderWidth);
				DownCandleBorderPen
					= new RenderPen(SellColorBrush, CandleBorderWidth);
				UpCandleBorderPen
					= new RenderPen(BuyColorBrush, CandleBorderWidth);
			});
		}

		[Range(1, Int32.MaxValue)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Barswidth),
			GroupName = nameof(Strings.BarsParameters),
			Order = 180)]
		public int BarsWidth
		{
			get => _barsWidth;
			set => SetProperty(ref _barsWidth, value, null, _ =>
			{
				// Each bar pen takes the new width with its existing colour; the price pens are
				// not rebuilt here.
				UpBarPen = new RenderPen(UpBarColor.To(), value);
				DownBarPen = new RenderPen(DownBarColor.To(), value);
				DojiBarPen = new RenderPen(_dojiBarColor.To(), value);

				return true;
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.DojiBarColor),
			GroupName = nameof(Strings.BarsParameters),
			Order = 190)]
		public Color DojiBarColor
		{
			get => _dojiBarColor;
			set => SetProperty(ref _dojiBarColor, value, null, _ =>
			{
				// Reads BarsWidth, so the width must be set for the pen to have a usable
				// thickness.
				DojiBarPen = new RenderPen(value.To(), BarsWidth);
				UpdateCurrentPricePen();

				return true;
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.DownBarColor),
			GroupName = nameof(Strings.BarsParameters),
			Order = 200)]
		public Color DownBarColor
		{
			get => _downBarColor;

			set => SetProperty(ref _downBarColor, value, null, _ =>
			{
				DownBarPen = new RenderPen(value.To(), BarsWidth);
				UpdateCurrentPricePen();
				return true;
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.UpBarColor),
			GroupName = nameof(Strings.BarsParameters),
			Order = 210)]
		public Color UpBarColor
		{
			get => _upBarColor;
			set => SetProperty(ref _upBarColor, value, null, _ =>
			{
				UpBarPen = new RenderPen(value.To(), BarsWidth);
				UpdateCurrentPricePen();
				return true;
			});
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ShowOpen),
			GroupName = nameof(Strings.BarsParameters),
			Order = 220)]
		public bool ShowOpenOfBar
		{
			get => _showOpenOfBar;
			set => SetProperty(ref _showOpenOfBar, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ShowClose),
			GroupName = nameof(Strings.BarsParameters),
			Order = 220)]
		public bool ShowCloseOfBar
		{
			get => _showCloseOfBar;
			set => SetProperty(ref _showCloseOfBar, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Color),
			GroupName = nameof(Strings.LineChartParameters),
			Order = 230)]
		public PenSettings ChartLinePen
		{
			get => _chartLinePen;
			set => this.SetTrackedProperty(ref _chartLinePen, value, _ =>
				UpdateCurrentPricePen());
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Color),
			GroupName = nameof(Strings.MountainChartParameters),
			Order = 235)]
		public PenSettings MountainLinePen
		{
			get => _mountainLinePen;
			set
			{
				// Price pens are rebuilt after every assignment, whether or not the value changed.
				this.SetTrackedProperty(ref _mountainLinePen, value);
				UpdateCurrentPricePen();
			}
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.BackGround),
			GroupName = nameof(Strings.MountainChartParameters),
			Order = 236)]
		public BrushSettings MountainBrushSettings
		{
			get => _mountainBrushSettings;
			set => this.SetTrackedProperty(ref _mountainBrushSettings, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.UseSessionTime),
			GroupName = nameof(Strings.SessionTime),
			Order = 240)]
		public bool UseSessionTime
		{
			get => _useSessionTime;
			set => SetProperty(ref _useSessionTime, value);
		}


		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.SessionStart),
			GroupName = nameof(Strings.SessionTime),
			Order = 240)]
		public TimeSpan SessionStart
		{
			get => _sessionStart;
			set => SetProperty(ref _sessionStart, value);
		}


		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.SessionEnd),
			GroupName = nameof(Strings.SessionTime),
			Order = 250)]
		public TimeSpan SessionEnd
		{
			get => _sessionEnd;
			set => SetProperty(ref _sessionEnd, value);
		}


		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.CrosshairBorderMode),
			GroupName = nameof(Strings.OtherParameters),
			Order = 260)]
		public bool PriceBorder
		{
			get => _priceBorder;
			set => SetProperty(ref _priceBorder, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ShowIndicatorsValueOnMouseOver),
			GroupName = nameof(Strings.OtherParameters),
			Order = 270)]
		public bool ShowIndicatorsValuesOnMouseOver
		{
			get => _showIndicatorsValueOnMouseOver;
			set => SetProperty(ref _showIndicatorsValueOnMouseOver, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.AutoTransformCandlesToClusters),
			GroupName = nameof(Strings.OtherParameters),
			Order = 280)]
		public bool AutoTransFormCandles
		{
			get => _autotransformCandles;
			set => SetProperty(ref _autotransformCandles, value);
		}

		/// <summary>
		/// The Range keeps the transform threshold at 3 or more.
		/// </summary>
		[Range(3, Int32.MaxValue)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.CandleSizeToTransformToClusters),
			GroupName = nameof(Strings.OtherParameters),
			Order = 290)]
		public int CandleSizeTotransformToClusters
		{
			get => _candleSizeTotransformToClusters;
			set => SetProperty(ref _candleSizeTotransformToClusters, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.HideClustersPannel),
			GroupName = nameof(Strings.OtherParameters),
			Order = 295)]
		public bool HideClustersPanel
		{
			get => _hideClustersPanel;
			set => SetProperty(ref _hideClustersPanel, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.AutoTransformHorizontalLines),
			GroupName = nameof(Strings.OtherParameters),
			Order = 300)]
		public bool AutoTransformHorizontalLines
		{
			get => _autoTransformLines;
			set => SetProperty(ref _autoTransformLines, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.AutoTransformVerticalLines),
			GroupName = nameof(Strings.OtherParameters),
			Order = 310)]
		public bool AutoTransformVerticalLines
		{
			get => _autoTransformVerticalLines;
			set => SetProperty(ref _autoTransformVerticalLines, value);
		}

		[Display(
			 ResourceType = typeof(Strings),
			 Name = nameof(Strings.PriceOffset),
			 GroupName = nameof(Strings.OtherParameters),
			 Order = 320)]
		public int PriceOffset
		{
			get => _priceoffset;
			set => SetProperty(ref _priceoffset, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ChartOffset),
			GroupName = nameof(Strings.OtherParameters),
			Order = 330)]
		public int ChartOffset
		{
			get => _chartoffset;
			set => SetProperty(ref _chartoffset, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.Smoothing),
			GroupName = nameof(Strings.OtherParameters),
			Order = 340)]
		public bool UseSmoothing
		{
			get => _useSmoothing;
			set => SetProperty(ref _useSmoothing, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.MouseWheelBehavior),
			GroupName = nameof(Strings.OtherParameters),
			Order = 350)]
		public MouseWheelBehaviors MouseWheelBehavior
		{
			get => _mouseWheelBehavior;
			set => SetProperty(ref _mouseWheelBehavior, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.MinimizeValues),
			Description = nameof(Strings.MinimizeValuesDescription),
			GroupName = nameof(Strings.VolumeVisualization),
			Order = 360)]
		public bool MinimizeValues
		{
			get => _minimizeValues;
			set => SetProperty(ref _minimizeValues, value);
		}

		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.DigitsAfterComma),
			Description = nameof(Strings.DigitsAfterCommaDescription),
			GroupName = nameof(Strings.VolumeVisualization),
			Order = 370)]
		[Range(0, 10)]
		public int DigitsAfterComma
		{
			get => _digitsAfterComma;
			set
			{
				// Builds a scientific format with the requested number of decimals, e.g. 2 gives
				// "0.00e0" and 0 gives "0.e0"; the format is written before the setter stores the
				// digit count.
				var str = "0.";
				// A negative value makes Enumerable.Repeat throw before either the format or
				// _digitsAfterComma changes.
				str += string.Join(string.Empty, Enumerable.Repeat("0", value));
				VolumeValuesFormat = str + "e0";
				SetProperty(ref _digitsAfterComma, value);
			}
		}

		[Display(
			 ResourceType = typeof(Strings),
			 Name = nameof(Strings.KeepSelectedObjects),
			 GroupName = nameof(Strings.DrawingObjects),
			 Order = 400)]
		public bool KeepSelectedObjects
		{
			get => _keepSelectedObjects;
			set => SetProperty(ref _keepSelectedObjects, value);
		}

		[Browsable(false)]
		public System.Drawing.Color ObjectsSelectionDrawingColor
		{
			get => _objectsSelectionDrawingColor;
			private set => _objectsSelectionDrawingColor = value;
		}

		[Display(
			 ResourceType = typeof(Strings),
			 Name = nameof(Strings.SelectionColor),
			 GroupName = nameof(Strings.DrawingObjects),
			 Order = 410)]
		public Color ObjectsSelectionColor
		{
			// Stored as a System.Drawing colour for drawing; this property converts both ways and
			// raises the change itself.
			get => ObjectsSelectionDrawingColor.Convert();
			set
			{
				ObjectsSelectionDrawingColor = value.Convert();
				OnChangeProperty(nameof(ObjectsSelectionColor));
			}
		}

		[DataMember]
		[Display(
			 ResourceType = typeof(Strings),
			 Name = nameof(Strings.MagnetSensitivity),
			 GroupName = nameof(Strings.DrawingObjects),
			 Order = 420)]
		[Range(0, 100)]
		public int Sensitivity
		{
			get => _sensitivity;
			set => SetProperty(ref _sensitivity, value);
		}

		[Display(
			 ResourceType = typeof(Strings),
			 Name = nameof(Strings.UseCustomUpdateIntervals),
			 GroupName = nameof(Strings.UpdateIntervals),
			 Description = nameof(Strings.UseCustomUpdateIntervalsDescription),
			 Order = 500)]
		[DataMember]
		public bool UseCustomUpdateIntervals
		{
			get => _useCustomUpdateIntervals;
			// Enables or disables the FPS range editor together with this flag.
			set => SetProperty(ref _useCustomUpdateIntervals, value, () =>
				_customFps.SetEnabled(_useCustomUpdateIntervals));
		}

		[Display(
			 ResourceType = typeof(Strings),
			 Name = nameof(Strings.ChartCustomFPS),
			 GroupName = nameof(Strings.UpdateIntervals),
			 Description = nameof(Strings.ChartCustomFPSDescription),
			 Order = 510)]
		[Range(1, 100)]
		[DataMember]
		public FilterRangeInt CustomFPS => _customFps;

		[Browsable(false)]
		public bool IndicatorsListIsCollapsed
		{
			get => _indicatorsListIsCollapsed;
			set => _indicatorsListIsCollapsed = value;
		}

		[Browsable(false)]
		public string VolumeValuesFormat
		{
			get => _volumeValuesFormat;
			set => _volumeValuesFormat = value;
		}

		#region Нам не нужно показывать в настройках

		/// <summary>
		/// Hidden from the editor; the Range sets a floor of 100.
		/// </summary>
		[Range(100, Int32.MaxValue)]
		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.RedrawInterval),
			GroupName = nameof(Strings.OtherParameters))]
		public int RedrawInterval
		{
			get => _redrawInterval;
			set => SetProperty(ref _redrawInterval, value);
		}
		#endregion

		#region не видно пользователю. Нужно для правильной работы программы.

		[JsonIgnore]
		[Browsable(false)]
		public RenderFont Axisfont
		{
			get => _axisfont;
			private set => _axisfont = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color CurrentPriceBgBrush
		{
			get => _currentPriceBgBrush;
			private set => _currentPriceBgBrush = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color StateBrush
		{
			get => _stateBrush;
			private set => _stateBrush = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color TextHistogramBrush
		{
			get => _textHistogramBrush;
			private set => _textHistogramBrush = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color AxisCurrentForeBrush
		{
			get => _axisCurrentForeBrush;
			private set => _axisCurrentForeBrush = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public RenderPen AxisTextPen
		{
			get => _axisTextPen;
			private set => _axisTextPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color AxisTextBrush
		{
			get => _axisTextBrush;
			private set => _axisTextBrush = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color BuyColorBrush
		{
			get => _buyColorBrush;
			private set => _buyColorBrush = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Pen BuyColorPen
		{
			get => _buyColorPen;
			private set => _buyColorPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color SellColorBrush
		{
			get => _sellColorBrush;
			private set => _sellColorBrush = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Pen SellColorPen
		{
			get => _sellColorPen;
			private set => _sellColorPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public RenderPen CandleBorderPen
		{
			get => _candleBorderPen;
			private set => _candleBorderPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public RenderPen DownCandleBorderPen
		{
			get => _downCandleBorderPen;
			private set => _downCandleBorderPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public RenderPen UpCandleBorderPen
		{
			get => _upCandleBorderPen;
			private set => _upCandleBorderPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public RenderPen DownBarPen
		{
			get => _downBarPen;
			private set => _downBarPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public RenderPen DojiBarPen
		{
			get => _dojiBarPen;
			private set => _dojiBarPen = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public RenderPen UpBarPen
		{
			get => _upBarPen;
			private set => _upBarPen = value;
		}
		#endregion

		#region #### OBSOLETE #### OBSOLETE #### OBSOLETE #### OBSOLETE ####

		[Obsolete]
		[Browsable(false)]
		public Color GridColor
		{
			get => GridPen.Color;
			set => GridPen.Color = value;
		}

		#endregion

		#region CandlesParameter

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.HistogramLinesColor),
			GroupName = nameof(Strings.HistogramsParameters))]
		public Color HistogramLinesColor
		{
			get => _histogramLinesColor;
			set => SetProperty(ref _histogramLinesColor, value);
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color HistogramCl
		{
			get => _histogramCl;
			private set => _histogramCl = value;
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.HistogramColor),
			GroupName = nameof(Strings.HistogramsParameters))]
		public Color HistogramColor
		{
			get => _histogramColor;
			set => SetProperty(ref _histogramColor, value, () => HistogramCl = value.To());
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ShowCumulativeValues),
			GroupName = nameof(Strings.HistogramsParameters))]
		public bool ShowCumulativeValues
		{
			get => _showCumulativevalues;
			set => SetProperty(ref _showCumulativevalues, value);
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color ClSell
		{
			get => _clSell;
			private set => _clSell = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color BidFillBrush
		{
			get => _bidFillBrush;
			private set => _bidFillBrush = value;
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.BidColor),
			GroupName = nameof(Strings.HistogramsParameters))]
		public Color BidColor
		{
			get => _bidColor;
			set => SetProperty(ref _bidColor, value, () =>
			{
				// Bid colour feeds both ClSell and BidFillBrush, which stay equal.
				ClSell = _bidColor.To();
				BidFillBrush = ClSell;
			});
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color ClBuy
		{
			get => _clБuy;
			private set => _clБuy = value;
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color AskFillBrush
		{
			get => _askFillBrush;
			private set => _askFillBrush = value;
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.AskColor),
			GroupName = nameof(Strings.HistogramsParameters))]
		public Color AskColor
		{
			get => _askColor;
			set => SetProperty(ref _askColor, value, () =>
			{
				// Ask colour feeds both ClBuy and AskFillBrush, which stay equal.
				ClBuy = _askColor.To();
				AskFillBrush = ClBuy;
			});
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color ValueAreaColorCl
		{
			get => _valueAreaColorCl;
			private set => _valueAreaColorCl = value;
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ValueAreaColor),
			GroupName = nameof(Strings.HistogramsParameters))]
		public Color ValueAreaColor
		{
			get => _valueAreaColor;
			set => SetProperty(ref _valueAreaColor, value,
				() => ValueAreaColorCl = value.To());
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color POCBrush
		{
			get => _pocBrush;
			private set => _pocBrush = value;
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.PocColor),
			GroupName = nameof(Strings.HistogramsParameters))]
		public Color PocColor
		{
			get => _pocColor;
			set => SetProperty(ref _pocColor, value, () => POCBrush = value.To());
		}

		[JsonIgnore]
		[Browsable(false)]
		public System.Drawing.Color HistogramTextBrush
		{
			get => _histogramTextBrush;
			private set => _histogramTextBrush = value;
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.HistTextColor),
			GroupName = nameof(Strings.HistogramsParameters))]
		public Color HistogramTextColor
		{
			get => _histogramTextColor;
			set => SetProperty(ref _histogramTextColor, value, () =>
				HistogramTextBrush = value.To());
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ExtPoc),
			GroupName = nameof(Strings.HistogramsParameters))]
		public bool ExtendPoc
		{
			get => _extendPoc;
			set => SetProperty(ref _extendPoc, value);
		}

		[Browsable(false)]
		[Display(
			ResourceType = typeof(Strings),
			Name = nameof(Strings.ExtValArea),
			GroupName = nameof(Strings.HistogramsParameters))]
		public bool ExtendValueArea
		{
			get => _extendValueArea;
			set => SetProperty(ref _extendValueArea, value);
		}

		#endregion

		/// <summary>
		/// Copies a fixed subset of settings from another instance through the setters, so derived
		/// pens and brushes are rebuilt; pens not listed here are left as they are.
		/// </summary>
		public void SetSettings(ChartColorSettings settings)
		{
			BackGround = settings.BackGround;
			BuyColor = settings.BuyColor;
			SellColor = settings.SellColor;
			AxisColor = settings.AxisColor;
			AxisTextColor = settings.AxisTextColor;
			AxisCurrentBackColor = settings.AxisCurrentBackColor;
			CellBorderColor = settings.CellBorderColor;
			HistogramColor = settings.HistogramColor;
			TextHistogramColor = settings.TextHistogramColor;
			// Copies into this instance's own crosshair pen rather than sharing the source pen.
			Сl_crosshair = settings.Сl_crosshair;
			// Cloned so later edits to the grid pen here do not change the source instance.
			GridPen = settings.GridPen.Clone();
			BidColor = settings.BidColor;
			AskColor = settings.AskColor;
			ValueAreaColor = settings.ValueAreaColor;
			HistogramTextColor = settings.HistogramTextColor;
			CustomGridStep = settings.CustomGridStep;
			HistogramLinesColor = settings.HistogramLinesColor;
			// FontSize is truncated to an int; the next line restores the exact decimal size.
			FontSize = settings.FontSize;
			FontSizeDecimal = settings.FontSizeDecimal;
			UpBarColor = settings.UpBarColor;
			DownBarColor = settings.DownBarColor;
			// Shares the source pen instance instead of cloning it, unlike GridPen.
			ChartLinePen = settings.ChartLinePen;
			DojiBarColor = settings.DojiBarColor;
		}

		/// <summary>
		/// Saves the serialized settings to a fixed file name; on failure the message is logged at
		/// debug level and nothing is rethrown.
		/// </summary>
		public override void SetAsDefault()
		{
			try
			{
				var s = this.Serialize();
				FileHelper.WriteTextToFile
				(
					_customSettingsFilename, string.Empty, s
                );
			}
			catch (Exception exception)
			{
				this.LogDebug(exception.Message);
			}
		}

		/// <summary>
		/// Applies a freshly built default instance; the parameterless constructor does not read
		/// the saved file, so this restores the built-in values.
		/// </summary>
		public override void ResetDefault()
		{
			try
			{
				SetSettings(new ChartColorSettings());
			}
			catch (Exception exception)
			{
				this.LogDebug(exception.Message);
			}
		}

		public override string ToString()
		{
			return Strings.ChartVisualSettings;
		}

		/// <summary>
		/// Overlays the fields SetSettings copies with the values saved by SetAsDefault; if the
		/// file is missing or cannot be deserialized, the exception is logged and the constructor
		/// defaults stay in force.
		/// </summary>
		private void SetStartingState()
		{
			try
			{
				var deserialized
					= FileHelper.ReadTextFile(_customSettingsFilename, string.Empty).Deserialize<ChartColorSettings>();
				SetSettings(deserialized);
			}
			catch (Exception exception)
			{
				this.LogDebug(exception.Message);
			}
		}

		public enum MouseWheelBehaviors
		{
			[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Zoom))]
			Zoom,
			[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Scroll))]
			Scroll
		}
	}
}
