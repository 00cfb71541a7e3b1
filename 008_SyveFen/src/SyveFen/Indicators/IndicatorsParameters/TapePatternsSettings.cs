/*
 * Holds every option of a tape-patterns indicator: colours for buy, sell and between trades, an
 * optional time-of-day window, the calculation filters that select prints, and the size, shape and
 * transparency of drawn objects. Most setters store their value and then call the inherited
 * CreateEvent; BetweenColor only stores. Numeric inputs are clamped on write, volumes and counts
 * to at least 0 and the two transparency values to 0 through 100. Colours are kept as
 * System.Drawing.Color and converted with To() to the WPF colour type the properties expose. The
 * constructor turns off spread-chart support, and GetPanel requests a panel overlaid on price.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using OBVENO.Indicators.Painter;
using OBVENO.Indicators.Properties;
using OBVENO.Indicators;
using Plazas.Market.Footprint.Headmaps.Properties;
using Color = System.Windows.Media.Color;
using Plazas.Market.Footprint.HeadMaps.Panel;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Localization;
using OBVENO.Indicators.Drawing;
using System.ComponentModel.DataAnnotations;
using Utils.Common.Logging;
using SyveFen.Indicators.other;
using OBVENO.DataFeedsCore;
using Utils.Common.Extensions;
using SyveFen.Indicators.IndicatorsParameters;
using SyveFen.Chartingg;

namespace SyveFen.Indicators.IndicatorsParameters
{
    /// <summary>
    /// Trades parameters
    /// </summary>
    [HelpLink("https://support.example/knowledge-bases/2/articles/3047-tape-patterns")]
    public class TapePatternsSettings : IndicatorSettings
    {
        #region Nested Types
        /// <summary>
        /// These are the choices for CalculationMode, each with a localized display name. Any, the
        /// first member, is the default because _calcMode has no initializer.
        /// </summary>
        public enum TicksType
        {
            [Display(ResourceType = typeof(Strings), Name = "Any")]
            Any,
            [Display(ResourceType = typeof(Strings), Name = "Bid")]
            Bid,
            [Display(ResourceType = typeof(Strings), Name = "Ask")]
            Ask,
            [Display(ResourceType = typeof(Strings), Name = "Between")]
            Between,
            [Display(ResourceType = typeof(Strings), Name = "BidOrAsk")]
            BidOrAsk,
            [Display(ResourceType = typeof(Strings), Name = "BidAndAsk")]
            BidAndAsk
        }
        #endregion
        #region Fields
        [Display(ResourceType = typeof(Strings), Name = "Buys", GroupName = "Colors")]
        public Color buycolor
        {
            get => BuyColor.To();
            set { BuyColor = value.To(); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "Sells", GroupName = "Colors")]
        public Color sellcolor
        {
            get => SellColor.To();
            set { SellColor = value.To(); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "Betweencolor", GroupName = "Colors")]
        public Color BetweenColor
        {
            get => betweencolor.To();
            set { betweencolor = value.To(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "UseTimeFilter", GroupName = "TimeFiltration", Order = 10)]
        public bool UseTimeFilter
        {
            get => _useTimeFilter;
            set { _useTimeFilter = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "TimeFrom", GroupName = "TimeFiltration", Order = 20)]
        public TimeSpan TimeFrom
        {
            get => _timefrom;
            // TimeFrom and TimeTo both start at TimeSpan.Zero. The setters accept any TimeSpan and
            // do not compare the two values.
            set { _timefrom = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "TimeTo", GroupName = "TimeFiltration", Order = 30)]
        public TimeSpan TimeTo
        {
            get => _timeto;
            set { _timeto = value; CreateEvent(); }
        }

        public event EventHandler? onChanging;

        [Display(ResourceType = typeof(Strings), Name = "CumulativeTrades", GroupName = "Calculation", Order = 10)]
        public bool CumulativeTrades
        {
            get => _useCumulativeTrades;
            set { _useCumulativeTrades = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MinPrintVolume", GroupName = "Calculation", Order = 10)]
        public decimal MinVol
        {
            get => _minVol;
            // Negative volumes become 0; for example, -5 is stored as 0. The decimal type keeps
            // fractional volumes such as 0.5 unchanged.
            set { _minVol = Math.Max(0, value); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MaxPrintVolume", GroupName = "Calculation", Order = 20)]
        public decimal MaxVol
        {
            get => _maxVol;
            // Each bound is clamped on its own. Setting MaxVol to 10 while MinVol is 20 stores
            // both values as given.
            set { _maxVol = Math.Max(0, value); CreateEvent(); }
        }


        [Display(ResourceType = typeof(Strings), Name = "MinimumCount", GroupName = "Calculation", Order = 30)]
        public int MinCount
        {
            get => _mincount;
            // Counts are clamped at 0 rather than 1, so a minimum count of 0 can be stored.
            // MaxCount also starts at 0.
            set { _mincount = Math.Max(0, value); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MaximumCount", GroupName = "Calculation", Order = 30)]
        public int MaxCount
        {
            get => _maxcount;
            set { _maxcount = Math.Max(0, value); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MinCumulativeVolume", GroupName = "Calculation", Order = 30)]
        public decimal MinCumulativeVolume
        {
            get => _mincumVol;
            // The default of 100 makes this the only volume threshold that starts above zero.
            set { _mincumVol = Math.Max(0, value); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MaxCumulativeVolume", GroupName = "Calculation", Order = 40)]
        public decimal MaxCumulativeVolume
        {
            get => _maxcumVol;
            set { _maxcumVol = Math.Max(0, value); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "TimeFilter", GroupName = "Calculation", Order = 50)]
        public int TimeFilter
        {
            get => _timefilter;
            // The value is clamped to at least 0 and defaults to 1000.
            set { _timefilter = Math.Max(0, value); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "SearchPrintsInsideTimeFilter", GroupName = "Calculation", Order = 50)]
        public bool SearchPrintsInsideTimeFilter
        {
            get => _searchPrintsInsideTimeFiilter;
            set { _searchPrintsInsideTimeFiilter = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "RangeFilter", GroupName = "Calculation", Order = 60)]
        public int RangeFilter
        {
            get => _rangefilter;
            // Negative ranges become 0, and the default is 1.
            set { _rangefilter = Math.Max(0, value); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "CalculationMode", GroupName = "Calculation", Order = 70)]
        public TicksType CalculationMode
        {
            get => _calcMode;
            set { _calcMode = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "VisualObjectsTransparency", GroupName = "Visualization")]
        public int VisualObjectsTransparency
        {
            get => _visualobjectstransparency;
            // Applying Max and then Min keeps the value within 0..100: 150 becomes 100, -20
            // becomes 0, and 45 stays 45. The default is 70.
            set { _visualobjectstransparency = Math.Min(Math.Max(0, value), 100); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "ClusterSelectionTransparency", GroupName = "Visualization")]
        public int Transparency
        {
            get => _transparency;
            // The same 0..100 clamp applies here, and the default is 20.
            set { _transparency = Math.Min(Math.Max(0, value), 100); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "FixedSizes", GroupName = "Visualization")]
        public bool FixedSizes
        {
            get => _fixedSizes;
            set { _fixedSizes = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "Size", GroupName = "Visualization")]
        public int Size
        {
            get => _size;
            // Size, MaxSize and MinSize have no clamps and are not checked against each other.
            // Their defaults are 10, 50 and 5.
            set { _size = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MaximumSize", GroupName = "Visualization")]
        public int MaxSize
        {
            get => _maxSize;
            set { _maxSize = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MinimumSize", GroupName = "Visualization")]
        public int MinSize
        {
            get => _minSize;
            set { _minSize = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "VisualMode", GroupName = "Visualization")]
        public ObjectType VisualType
        {
            get => visualType;
            set { visualType = value; CreateEvent(); }
        }


        /// <summary>
        /// These colour fields are public, so writing them directly skips the property setters and
        /// CreateEvent.
        /// </summary>
        public System.Drawing.Color BuyColor = System.Drawing.Color.Green;
        public System.Drawing.Color SellColor = System.Drawing.Color.Red;
        private ObjectType visualType = ObjectType.Circle;
        public System.Drawing.Color betweencolor = System.Drawing.Color.Gray;

        private bool _useTimeFilter = false;
        private TimeSpan _timefrom;
        private TimeSpan _timeto;
        private bool _fixedSizes = false;
        private int _size = 10;
        private int _maxSize = 50;
        private int _minSize = 5;
        private bool _useCumulativeTrades = false;
        private decimal _minVol;
        private decimal _maxVol = 0;
        private int _mincount;
        private int _maxcount = 0;
        private decimal _mincumVol = 100;
        private decimal _maxcumVol = 0;
        private int _timefilter = 1000;
        private bool _searchPrintsInsideTimeFiilter = false;
        private int _rangefilter = 1;
        private TicksType _calcMode;
        private int _visualobjectstransparency = 70;
        private int _transparency = 20;
        #endregion
        #region Constructor
        public TapePatternsSettings()
        {
            // Sets the inherited IsSupportedSpreadCharts flag to false as soon as the object is
            // built.
            IsSupportedSpreadCharts = false;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns a new Panel with only OverlayOnPrice set, leaving CustomDrawing at the Panel
        /// default. The chartBox argument is not read.
        /// </summary>
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel()
            {
                OverlayOnPrice = true
            };
        }

        public override string ToString()
        {
            return "Time And Sales Tape patterns Indicator Settings";
        }
        #endregion
    }
}
