/*
 * Holds the fields and the user-editable settings of a partial chart indicator class that
 * implements IHeatmap and keeps market-depth, order, trade and position stores alongside layout
 * rectangles for its panels. Most public properties are thin wrappers that expose a private field
 * or filter object to the settings editor. Display attributes group and order them, and
 * NumericEditor or Range attributes bound what the editor accepts. Colors are stored as
 * System.Drawing.Color and converted to or from System.Windows.Media.Color on every property
 * access. A few setters have side effects: they toggle a dependent filter, clear the calbevan
 * collector, set the position store's FIFO flag, derive a translucent background or drop
 * out-of-range input, and some of them dereference helpers that must already exist.
 */
namespace OBVENO.Indicators.Technical
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using System.Threading;
    using System.Windows.Input;
    using OBVENO.Indicators;
    using OBVENO.Indicators.DataAnnotations;
    using BRARIVIA.Attributes;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Localization;
    using BRARIVIA.Rendering;
    using BRARIVIA.Rendering.Context;
    using BRARIVIA.Rendering.Heatmap;
    using BRARIVIA.Rendering.Settings;
    using BRARIVIA.Rendering.Tools;
    using Color = System.Windows.Media.Color;
    using Rectangle = System.Drawing.Rectangle;
    using IContainer = OBVENO.Indicators.IContainer;

    [HelpLink("https://help.example/knowledge-bases/2/articles/35996-scalping-dom")]
    [Category("Trading modules")]
    [DisplayName("Scalping DOM")]
    public partial class TradingDepthOfMarket : Indicator, IHeatmap
    {
        #region Fields

        private int _barsShift;

        private int _maxHeatmapBarsCount;
        private RenderFont _labelFont;
        private PaceCalculator _paceCalculator;
        private Timer _timer;
        private Line _pace;

        private Line _buys;
        private Line _sells;

        private Line _currentPrice;
        private Line _bestBidLine;
        private Line _bestAskLine;

        private decimal _price;

        private Line _buyMarkets;
        private Line _sellMarkets;
        private decimal _buyMarketsVolume;
        private decimal _sellMarketsVolume;
        private VerticalSmoothingModes _smoothingMode;
        /// <summary>
        /// Format anchored at the top-left corner of its rectangle; like the other two formats
        /// below it never wraps and cuts overflowing text with an ellipsis, so a long label stays
        /// on one line.
        /// </summary>
        private readonly RenderStringFormat _drawToolTipRenderStringFormat = new RenderStringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Near,
            Trimming = StringTrimming.EllipsisCharacter,
            FormatFlags = StringFormatFlags.NoWrap
        };
        private bool _centerButtonKeyPressed;
        /// <summary>
        /// Centers text both horizontally and vertically in its rectangle, with the same
        /// single-line ellipsis trimming.
        /// </summary>
        private readonly RenderStringFormat _centerFormat = new RenderStringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
            FormatFlags = StringFormatFlags.NoWrap
        };

        /// <summary>
        /// Left-aligns text but centers it vertically, which suits labels placed in fixed-height
        /// rows.
        /// </summary>
        private readonly RenderStringFormat _stringLeftFormat = new RenderStringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
            FormatFlags = StringFormatFlags.NoWrap
        };
        private int _heatmapBarWidth;
        private int _bar;
        private decimal _maxHeatmapVolume;
        private decimal _minHeatmapVolume;
        private DateTime _lastMarketDataUpdate;
        private int _timerTickCount;
        private bool _simplificatedMode;
        private bool _simplificatedLabelsMode;
        private int _labelsMinSize;
        private Rectangle _aboveHighOrdersRectangle;
        private Rectangle _belowLowOrdersRectangle;
        private Rectangle _closePositionRectangle;
        private int _priceColumnWidth;
        private int _volumesColumnWidth;
        private List<Tuple<decimal, int>> _majorLevels;
        private List<Tuple<decimal, int>> _minorLevels;
        private decimal _pressedPrice;
        private Rectangle _profitPanelRectangle;
        private Rectangle _priceRectangle;
        private PenSettings _minorLevelsPenSettings;
        private PenSettings _majorLevelsPenSettings;
        private Rectangle _changeCenterModeButton;
        private CalbeVanCollector _calbeVanCollector;
        private PositionCalculationTypes _positionCalculationType;
        private MyTradesStore _positions;
        private OrdersStore _orders;
        private PingWatcher _pingWatcher;
        private bool _snapshotIsReceived;
        private Rectangle _newOrderRectangle;
        private RenderFont _font;
        private RenderFont _notificationfont;
        private FontSetting _calbeVanfont;
        private RenderFont _pingFont;
        private RenderFont _outsideOrdersFont;
        private MarketDepth _depth;
        private MarketDataArg _bestBid;
        private MarketDataArg _bestAsk;
        private Rectangle _drawingRegion;
        private Point _lastMousePosition;
        /// <summary>
        /// Starts true, so the pointer counts as outside the control until this flag is cleared.
        /// </summary>
        private bool _isMouseLeave = true;
        private Point _pressedMousePosition;
        private Point _pressedMousePositionForX;
        private MouseSelectedType _mousePressedElement;
        /// <summary>
        /// This is the default calbevan interval. CalbeVanInterval only accepts 5 to 100, so the
        /// default sits inside that range.
        /// </summary>
        private int _calbeVanInterval = 60;
        private System.Drawing.Color _sellOrdersColor;
        private System.Drawing.Color _buyOrdersColor;
        private System.Drawing.Color _modifyOrdersColor;
        private System.Drawing.Color _modifyOrdersColorBackground;
        private System.Drawing.Color _calbeVanSellColor;
        private System.Drawing.Color _calbeVanBuyColor;
        private System.Drawing.Color _heatmapBuyTradesColor;
        private System.Drawing.Color _heatmapSellTradesColor;
        private System.Drawing.Color _heatmapSpeedBuyColor;
        private System.Drawing.Color _heatmapSpeedSellColor;
        private PenSettings _heatmapSpeedBuyBorder;
        private PenSettings _heatmapSpeedSellBorder;
        private PenSettings _calbeVanBuyBorder;
        private PenSettings _calbeVanSellBorder;
        private PenSettings _positionBorder;
        private System.Drawing.Color _domTextColor;
        private Rectangle _modifyOrdersRectangle;
        private int _ordersWidth;
        private RenderFont _domFont;
        private DateTime _errorTime;
        private string _error;
        private System.Drawing.Color _askBackground;
        private System.Drawing.Color _bidBackground;
        private System.Drawing.Color _mouseOverColor;
        private System.Drawing.Color _mouseRulerColor;
        private int _domWidth;
        private Rectangle _splitter;
        private Rectangle _fifoMode;
        private Rectangle _calbeVanRectangle;
        private Rectangle _positionPanelRectangle;
        private Rectangle _domRectangle;
        private int _splitterWidth;
        private int _positionPanelHeight;
        private int _pingsPanelHeight;
        private RenderFont _positionsPanelFont;
        private bool _isPositionPanelVisible;
        private bool _isPingsPanelVisible;
        /// <summary>
        /// One shared layout instance that anchors its right side to the right and starts 8 units
        /// in from the left; it is readonly, so the object is reused rather than replaced.
        /// </summary>
        private readonly DrawingLayout _mainLayout = new DrawingLayout { RightSide = LayoutSide.Right, Left = 8 };
        private bool _redrawAll;
        private decimal _lastPriceRowHeight;
        private decimal _lastHigh;
        private int _lastHighY;
        private bool _enableAutoCenter;
        private CalbeVanVisualTypes _calbeVanVisualType;
        /// <summary>
        /// Lock object created per indicator instance, so locking on it only serializes work within
        /// this one indicator.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Minor grid step, defaulting to 1 and bounded by the filter to 1 through 10000.
        /// </summary>
        private FilterInt _minorLevelsStep = new FilterInt("MinorLevelsStep", false)
        {
            Minimum = 1,
            Maximum = 10000,
            Value = 1
        };

        /// <summary>
        /// Major grid step, defaulting to 10 with the same 1 to 10000 bounds, so by default every
        /// tenth minor step is also a major one.
        /// </summary>
        private FilterInt _majorLevelsStep = new FilterInt("MajorLevelsStep", false)
        {
            Minimum = 1,
            Maximum = 10000,
            Value = 10
        };

        /// <summary>
        /// The filter's name comes from nameof(HeatmapType), so it matches the property that
        /// exposes it; the default type is Curve.
        /// </summary>
        private FilterHeatmapTypes _heatmapTypes = new(nameof(HeatmapType))
        {
            Value = HeatmapTypes.Curve
        };

        /// <summary>
        /// Default is light blue with alpha 150 out of 255, about 59 percent opaque, converted to
        /// the media color type the filter holds.
        /// </summary>
        private FilterColor _histogramColor = new("HistogramColor", false)
        {
            Value = System.Drawing.Color.FromArgb(150, System.Drawing.Color.LightBlue).Convert()
        };

        /// <summary>
        /// The calbevan size is limited to 5 to 30 and starts at 10. The filter is enabled from
        /// the start.
        /// </summary>
        private FilterInt _calbeVanSize = new("CalbeVanSize", false)
        {
            Enabled = true,
            Minimum = 5,
            Maximum = 30,
            Value = 10
        };

        /// <summary>
        /// The custom maximum starts disabled with a value of 100, so it has no effect until it is
        /// enabled.
        /// </summary>
        private Filter _calbeVanCustomMaximumValue = new Filter("CalbeVanCustomMaximumValue", false)
        {
            Enabled = false,
            Value = 100
        };

        private FilterBool _cumulativeMode = new("CumulativeMode", false) { Value = false };

        /// <summary>
        /// Default calbevan line is a solid silver pen one unit wide.
        /// </summary>
        private FilterRenderPen _calbeVanLine = new("CalbeVanLine", false)
        {
            Value = new PenSettings { Color = System.Windows.Media.Colors.Silver, Width = 1, DashStyle = DashStyle.Solid }
        };

        private FilterColor _calbeVanTextColorFilter = new("#FFFFFF");

        private int _editorsHeight;
        private RenderFont _editorFont;

        /// <summary>
        /// Best-bid line pen: red with a custom dash pattern of one unit drawn and one unit
        /// skipped, giving a dotted line.
        /// </summary>
        private PenSettings _bestBidLinePen = new()
        {
            Color = System.Windows.Media.Colors.Red,
            DashStyle = DashStyle.Custom,
            CustomDashStyleArray = new float[] { 1, 1 }
        };

        /// <summary>
        /// Best-ask line pen: same dotted pattern as the best-bid pen, but blue, so the two lines
        /// can be told apart.
        /// </summary>
        private PenSettings _bestAskLinePen = new()
        {
            Color = System.Windows.Media.Colors.Blue,
            DashStyle = DashStyle.Custom,
            CustomDashStyleArray = new float[] { 1, 1 }
        };

        /// <summary>
        /// Both best-price histogram colors start enabled, so those levels are highlighted from the
        /// start.
        /// </summary>
        private FilterColor _bestAskHistogramColor = new("#FF8217") { Enabled = true };
        private FilterColor _bestBidHistogramColor = new("#FF0084") { Enabled = true };

        private FilterColor _negativeProfitColor = new("TextNegativeColor");

        private FilterColor _positiveProfitColor = new("TextPositiveColor");

        /// <summary>
        /// The calbevan filter starts disabled with a value of 1. The Range on CalbeVanFilter
        /// allows 0 to 1000000.
        /// </summary>
        private Filter _calbeVanFilter = new Filter("CalbeVanFilter", false)
        {
            Enabled = false,
			Value = 1
        };
        /// <summary>
        /// Starts true; changing it through HideFilteredTrades also clears the collected calbevan
        /// data.
        /// </summary>
        private bool _hideFilteredTrades = true;
        private Rectangle _heatmapRectangle;
        private Rectangle _scrollRectangle;
        private HeatmapControl _heatmapControl;
        #endregion

        #region Properties
        /// <summary>
        /// True when the pointer's X lies strictly right of the price rectangle's right edge,
        /// shifted by the same container offset MainLayoutOffset returns. Example: region X 100,
        /// price rectangle X 50 and width 60 give a threshold of 207, so X 208 is true and X 207 is
        /// false. It requires Container to be an IContainer, or the cast throws.
        /// </summary>
        private bool IsMouseOverOrdersRegion
        {
            get
            {
                return this.ChartInfo.MouseLocationInfo.LastPosition.X > ((IContainer)Container).Region.X - 3 + _priceRectangle.X + _priceRectangle.Width;
            }
        }
        /// <summary>
        /// Container region's X minus 3; the same shift is applied inside IsMouseOverOrdersRegion,
        /// so both must change together.
        /// </summary>
        private int MainLayoutOffset
        {
            get
            {
                return ((IContainer)Container).Region.X - 3;
            }
        }

        /// <summary>
        /// Hidden from the property editor; a plain flag with no side effects.
        /// </summary>
        [Browsable(false)]
        public bool AlredyResetFilter { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AutoCenter), GroupName = nameof(Strings.CommonSettings), Order = 10)]
        public bool EnableAutoCenter
        {
            get
            {
                return _enableAutoCenter;
            }
            set
            {
                _enableAutoCenter = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Mode), GroupName = nameof(Strings.CommonSettings), Order = 15)]
        public CalbeVanVisualTypes CalbeVanVisualType
        {
            get
            {
                return _calbeVanVisualType;
            }
            set
            {
                _calbeVanVisualType = value;
            }
        }

        /// <summary>
        /// The setter swaps the whole filter object instead of copying its value, so any reference
        /// kept to the old filter stops reflecting the setting.
        /// </summary>
        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.LiquidityMap), Name = nameof(Strings.HeatmapType), Description = nameof(Strings.HeatmapTypeDesctiption), Order = 100)]
        public FilterHeatmapTypes HeatmapType
        {
            get
            {
                return _heatmapTypes;
            }
            set
            {
                _heatmapTypes = value;
            }
        }
        
        /// <summary>
        /// The NumericEditor bounds of 0 to 80 only limit the editor; the property itself accepts
        /// any filter without checking.
        /// </summary>
        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.LiquidityMap), Name = nameof(Strings.UpperCutOff), Order = 105)]
        [NumericEditor(NumericEditorTypes.Int, 0, 80)]
        public FilterInt UpperCutOff { get; set; }

        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.LiquidityMap), Name = nameof(Strings.Contrast), Order = 110)]
        [NumericEditor(NumericEditorTypes.Int, 0, 80)]
        public FilterInt Contrast { get; set; }
        
        /// <summary>
        /// Manual mode is the only one that enables VerticalSmoothing, and every other mode
        /// disables it. The setter dereferences VerticalSmoothing, so that filter must be assigned
        /// before SmoothingMode is set.
        /// </summary>
        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.LiquidityMap), Name = nameof(Strings.SmoothingMode), Order = 111)]
        public VerticalSmoothingModes SmoothingMode
        {
            get => _smoothingMode;
            set
            {
                _smoothingMode = value;
                VerticalSmoothing.Enabled = _smoothingMode == VerticalSmoothingModes.Manual;
            }
        }
        
        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.LiquidityMap), Name = nameof(Strings.Smoothing), Order = 112)]
        [NumericEditor(NumericEditorTypes.Int, 0, 100)]
        public FilterInt VerticalSmoothing { get; set; }

        /// <summary>
        /// A plain int whose 1 to 2000 range is enforced only by the editor.
        /// </summary>
        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.LiquidityMap), Name = nameof(Strings.AnimationSpeed), Order = 113)]
        [NumericEditor(NumericEditorTypes.Int, 1, 2000d)]
        public int AnimationSpeed { get; set; }
        
        /// <summary>
        /// Editor range 3 to 12; as with the other filter settings here, the property does no
        /// checking of its own.
        /// </summary>
        [NumericEditor(NumericEditorTypes.Int, 3d, 12d)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PowScale), GroupName = nameof(Strings.LiquidityMap), Order = 114)]
        public FilterInt PowScale { get; set; }

        /// <summary>
        /// Browsable(false) hides this from the property grid even though it carries Display and
        /// editor attributes, so it is changed only from code or saved settings.
        /// </summary>
        [Browsable(false)]
        [NumericEditor(NumericEditorTypes.Int, 1, 20)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ColorStep), GroupName = nameof(Strings.LiquidityMap), Order = 115, Description = nameof(Strings.ColorStepDescription))]
        public FilterInt CustomColorStep { get; set; }
        
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CustomProportion), GroupName = nameof(Strings.LiquidityMap), Order = 117)]
        public Filter CustomFilter { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestBid), GroupName = nameof(Strings.LiquidityMap), Order = 140)]
        public PenSettings BestBidLine
        {
            get => _bestBidLinePen; set => _bestBidLinePen = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestAsk), GroupName = nameof(Strings.LiquidityMap), Order = 145)]
        public PenSettings BestAskLine
        {
            get => _bestAskLinePen; set => _bestAskLinePen = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CalbeVanSize), GroupName = nameof(Strings.LiquidityMapCalbevan), Order = 115, Description = nameof(Strings.CalbeVanSizeDescription))]
        public FilterInt CalbeVanSize
        {
            get => _calbeVanSize;
            set => _calbeVanSize = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CalbeVanCustomMaximumValue), GroupName = nameof(Strings.LiquidityMapCalbevan), Order = 120, Description = nameof(Strings.CalbeVanCustomMaximumValueDescription))]
        public Filter CalbeVanCustomMaximumValue
        {
            get => _calbeVanCustomMaximumValue;
            set => _calbeVanCustomMaximumValue = value;
        }

        /// <summary>
        /// Like every color property in this class, it converts on each get and set, so the editor
        /// works with media colors while drawing code uses the stored System.Drawing.Color.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Buys), GroupName = nameof(Strings.LiquidityMapCalbevan), Order = 125)]
        public Color HeatmapBuyTrades
        {
            get => _heatmapBuyTradesColor.Convert();
            set => _heatmapBuyTradesColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Sells), GroupName = nameof(Strings.LiquidityMapCalbevan), Order = 130)]
        public Color HeatmapSellTrades
        {
            get => _heatmapSellTradesColor.Convert();
            set => _heatmapSellTradesColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Enabled), GroupName = nameof(Strings.LiquidityMapSpeedIndicator), Order = 149)]
        public bool SpeedIndicatorEnabled { get; set; }

        /// <summary>
        /// Has no backing field: the interval lives in _paceCalculator, so that calculator must be
        /// created before this property is read or written, or the access throws.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.OrderSpeedInterval), GroupName = nameof(Strings.LiquidityMapSpeedIndicator), Order = 150, Description = nameof(Strings.OrderSpeedIntervalDescription))]
        public FilterInt OrderSpeedInterval
        {
            get => _paceCalculator.Interval;
            set => _paceCalculator.Interval = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Buys), GroupName = nameof(Strings.LiquidityMapSpeedIndicator), Order = 155)]
        public Color HeatmapSpeedBuys
        {
            get => _heatmapSpeedBuyColor.Convert();
            set => _heatmapSpeedBuyColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Sells), GroupName = nameof(Strings.LiquidityMapSpeedIndicator), Order = 160)]
        public Color HeatmapSpeedSells
        {
            get => _heatmapSpeedSellColor.Convert();
            set => _heatmapSpeedSellColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BuyBorder), GroupName = nameof(Strings.LiquidityMapSpeedIndicator), Order = 165)]
        public PenSettings HeatmapBuyTradesBorder
        {
            get => _heatmapSpeedBuyBorder;
            set => _heatmapSpeedBuyBorder = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SellBorder), GroupName = nameof(Strings.LiquidityMapSpeedIndicator), Order = 170)]
        public PenSettings HeatmapSellTradesBorder
        {
            get => _heatmapSpeedSellBorder;
            set => _heatmapSpeedSellBorder = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CumulativeMode), GroupName = nameof(Strings.CalbevanMode), Order = 200)]
        public FilterBool CumulativeModeFilter
        {
            get => _cumulativeMode;
            set => _cumulativeMode = value;
        }
        
        [Range(0, 1000000)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Filter), GroupName = nameof(Strings.CalbevanMode), Order = 205)]
        public Filter CalbeVanFilter
        {
            get => _calbeVanFilter;
            set => _calbeVanFilter = value;
        }
        
        /// <summary>
        /// Setting the value clears the calbevan collector, dropping data gathered under the old
        /// setting. The null-conditional call means nothing is cleared when the collector does not
        /// exist yet.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HideFilteredTrades), GroupName = nameof(Strings.CalbevanMode), Order = 207)]
        public bool HideFilteredTrades
        {
            get => _hideFilteredTrades;
            set
            {
                _hideFilteredTrades = value;
                _calbeVanCollector?.Clear();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextColor), GroupName = nameof(Strings.CalbevanMode), Order = 210)]
        public FilterColor CalbeVanTextColorFilter
        {
            get => _calbeVanTextColorFilter;
            set => _calbeVanTextColorFilter = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Font), GroupName = nameof(Strings.CalbevanMode), Order = 215)]
        public FontSetting CalbeVanFont
        {
            get => _calbeVanfont;
            set => _calbeVanfont = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Buys), GroupName = nameof(Strings.CalbevanMode), Order = 220)]
        public Color CalbeVanBuyColor
        {
            get => _calbeVanBuyColor.Convert();
            set => _calbeVanBuyColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BuyBorder), GroupName = nameof(Strings.CalbevanMode), Order = 225)]
        public PenSettings CalbeVanBuyBorder
        {
            get => _calbeVanBuyBorder;
            set => _calbeVanBuyBorder = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Sells), GroupName = nameof(Strings.CalbevanMode), Order = 230)]
        public Color CalbeVanSellColor
        {
            get => _calbeVanSellColor.Convert();
            set => _calbeVanSellColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SellBorder), GroupName = nameof(Strings.CalbevanMode), Order = 235)]
        public PenSettings CalbeVanSellBorder
        {
            get => _calbeVanSellBorder;
            set => _calbeVanSellBorder = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Line), GroupName = nameof(Strings.CalbevanMode), Order = 240)]
        public FilterRenderPen CalbeVanLineFilter
        {
            get => _calbeVanLine;
            set => _calbeVanLine = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AsksBackGround), GroupName = nameof(Strings.DOM), Order = 300)]
        public Color AskBackground
        {
            get => _askBackground.Convert();
            set => _askBackground = value.Convert();
        }

        /// <summary>
        /// The bid background has Order 420 while the ask background has 300, so the best-price and
        /// text-color entries at 425 to 435 follow it within the DOM group.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BidsBackGround), GroupName = nameof(Strings.DOM), Order = 420)]
        public Color BidBackground
        {
            get => _bidBackground.Convert();
            set => _bidBackground = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestAsk), GroupName = nameof(Strings.DOM), Order = 425)]
        public FilterColor BestAskHistogramFilter
        {
            get => _bestAskHistogramColor;
            set => _bestAskHistogramColor = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestBid), GroupName = nameof(Strings.DOM), Order = 430)]
        public FilterColor BestBidHistogramFilter
        {
            get => _bestBidHistogramColor;
            set => _bestBidHistogramColor = value;
        }
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextColor), GroupName = nameof(Strings.DOM), Order = 435)]
        public Color DomTextColor
        {
            get => _domTextColor.Convert();
            set => _domTextColor = value.Convert();
        }
        
        /// <summary>
        /// Get-only, so the collection instance can be assigned only in a constructor or
        /// initializer; callers change its contents, not the instance.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Filters), GroupName = nameof(Strings.DOM), Order = 440)]
        public FiltersCollection Filters { get; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SolidColor), GroupName = nameof(Strings.DOM), Order = 480)]
        public FilterColor HistogramColor
        {
            get => _histogramColor;
            set => _histogramColor = value;
        }

        /// <summary>
        /// The Range attribute repeats the 1 to 10000 bounds set on the filter itself, so the
        /// editor and the filter agree on the limits.
        /// </summary>
        [Range(1, 10000)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinorLevelsStep), GroupName = nameof(Strings.Grid), Order = 400)]
        public FilterInt MinorLevelsStep
        {
            get => _minorLevelsStep;
            set => _minorLevelsStep = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinorLevels), GroupName = nameof(Strings.Grid), Order = 405)]
        public PenSettings MinorLevels
        {
            get => _minorLevelsPenSettings;
            set => _minorLevelsPenSettings = value;
        }

        [Range(1, 10000)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MajorLevelsStep), GroupName = nameof(Strings.Grid), Order = 410)]
        public FilterInt MajorLevelsStep
        {
            get => _majorLevelsStep;
            set => _majorLevelsStep = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MajorLevels), GroupName = nameof(Strings.Grid), Order = 420)]
        public PenSettings MajorLevels
        {
            get => _majorLevelsPenSettings;
            set => _majorLevelsPenSettings = value;
        }
        
        /// <summary>
        /// Also sets the position store's IsFIFO flag, true only for FIFO and false for any other
        /// type. _positions is dereferenced without a null check, so the store must exist before
        /// this setting is applied.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CalculationMode), GroupName = nameof(Strings.Trading), Order = 500)]
        public PositionCalculationTypes PositionCalculationType
        {
            get => _positionCalculationType;
            set
            {
                _positionCalculationType = value;
                _positions.IsFIFO = _positionCalculationType == PositionCalculationTypes.FIFO;
            }
        }

        /// <summary>
        /// Order 205 puts PnL first in the Trading group, ahead of PositionBorder at 210, while
        /// CalculationMode at 500 comes last.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PnL), GroupName = nameof(Strings.Trading), Order = 205)]
        public PnLTypes PnLType { get; set; }
        
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PositionBorder), GroupName = nameof(Strings.Trading), Order = 210)]
        public PenSettings PositionBorder
        {
            get => _positionBorder;
            set => _positionBorder = value;
        }

        /// <summary>
        /// The setter also derives the background from the same RGB with alpha 100 of 255, about 39
        /// percent opaque. For example, opaque red gives a translucent red background, which
        /// changes only when this setter runs.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ModifyOrdersColor), GroupName = nameof(Strings.Trading), Order = 215)]
        public Color ModifyOrdersColor
        {
            get => _modifyOrdersColor.Convert();
            set
            {
                _modifyOrdersColor = value.Convert();
                _modifyOrdersColorBackground = System.Drawing.Color.FromArgb(100, _modifyOrdersColor);
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BuyColor), GroupName = nameof(Strings.Trading), Order = 220)]
        public Color BuyColor
        {
            get => _buyOrdersColor.Convert();
            set => _buyOrdersColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SellColor), GroupName = nameof(Strings.Trading), Order = 225)]
        public Color SellColor
        {
            get => _sellOrdersColor.Convert();
            set => _sellOrdersColor = value.Convert();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PositiveProfitColor), GroupName = nameof(Strings.Trading), Order = 230)]
        public FilterColor PositiveProfitColor
        {
            get => _positiveProfitColor;
            set => _positiveProfitColor = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NegativeProfitColor), GroupName = nameof(Strings.Trading), Order = 250)]
        public FilterColor NegativeProfitColor
        {
            get => _negativeProfitColor;
            set => _negativeProfitColor = value;
        }
        
        /// <summary>
        /// Its Order of 600 is higher than the ruler entries at 505 and 510, so the ruler settings
        /// are listed before the mouse color.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MouseColor), GroupName = nameof(Strings.Mouse), Order = 600)]
        public Color MouseOverColor
        {
            get => _mouseOverColor.Convert();
            set
            {
                _mouseOverColor = value.Convert();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Ruler), GroupName = nameof(Strings.Mouse), Order = 505)]
        public RulerModes RulerMode { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.RulerColor), GroupName = nameof(Strings.Mouse), Order = 510)]
        public Color RulerColor
        {
            get => _mouseRulerColor.Convert();
            set
            {
                _mouseRulerColor = value.Convert();
            }
        }

        /// <summary>
        /// Each hotkey is an array of keys; CenterPrice with Order 600 is listed before
        /// StopOrdersMode with 700.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.StopOrdersMode), GroupName = nameof(Strings.Hotkeys), Order = 700)]
        public Key[] StopOrdersModeKey { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CenterPrice), GroupName = nameof(Strings.Hotkeys), Order = 600)]
        public Key[] SetCenterPrice { get; set; }

        [Browsable(false)]
        public PenSettings CalbeVanLine
        {
            // This is a hidden alias for the visible CalbeVanLineFilter. Both names read and
            // write the same pen, so saved settings under either name end up in one place.
            get => CalbeVanLineFilter.Value;
            set => CalbeVanLineFilter.Value = value;
        }

        /// <summary>
        /// Hidden alias for CumulativeModeFilter.Value; it reads and writes only the flag's value,
        /// not the filter's other state.
        /// </summary>
        [Browsable(false)]
        public bool CumulativeMode
        {
            get => CumulativeModeFilter.Value;
            set => CumulativeModeFilter.Value = value;
        }

        /// <summary>
        /// Out-of-range values are dropped without an exception and the previous value stays. For
        /// example, setting 3 leaves 60 in place, while 5 and 100 are both accepted because the
        /// bounds are inclusive.
        /// </summary>
        [Browsable(false)]
        public int CalbeVanInterval
        {
            get => _calbeVanInterval;
            set
            {
                if (value < 5 || value > 100)
                {
                    return;
                }

                _calbeVanInterval = value;
            }
        }
        #endregion
    }
}
