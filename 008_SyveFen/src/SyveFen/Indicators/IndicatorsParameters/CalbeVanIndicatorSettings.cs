/*
 * Defines the editable options of the CalbeVan indicator as properties grouped by their Display
 * attributes into Visualization, Settings, Location, Filters and Alerts sections. Each property
 * stores its value in a field. Most setters then call CreateEvent, but the DoNotShowAboveChart,
 * DigitsAfterComma and alert setters do not. Color properties expose System.Windows.Media colors
 * while keeping System.Drawing.Color fields, converting with To() in both directions. The line
 * color and width are held in a PenSettings object, whose own PropertyChanged event is forwarded
 * to CreateEvent once a pen is assigned through LinePen. GetPanel asks for a custom-drawn panel
 * laid over the price chart.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Windows.Media;

using Utils.Common.Localization;

using OBVENO.Drawings;
using OBVENO.Indicators;

using BRARIVIA.Attributes.Editors;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Localization;

using Color = System.Drawing.Color;
using SyveFen.Indicators.other;
using SyveFen.Chartingg;
using BRARIVIA.Attributes;

using BRARIVIA.Localization;
using System.Resources;
using System.ComponentModel.DataAnnotations;

namespace SyveFen.Indicators.IndicatorsParameters
{
    /// <summary>
    /// The constructor turns off spread chart support, and GetPanel returns an overlay panel rather
    /// than a separate one.
    /// </summary>
    [HelpLink("https://help.example/knowledge-bases/2/articles/461-calbevan-indicator")]
    public class CalbeVanIndicatorSettings : IndicatorSettings
    {
        private bool _linkingToBar;
        private bool _combineSmallTrades;
        /// <summary>
        /// Circles is the starting mode; Rectangles is the only other VisualMode value.
        /// </summary>
        private CalbeVanIndicatorSettings.VisualMode _mode = CalbeVanIndicatorSettings.VisualMode.Circles;
        private int _digitsAfterComma;
        private bool _doNotShowAboveChart;
        private bool _useAlerts;

        /// <summary>
        /// The lineColor property does not read this field; it goes through LinePen.Color instead.
        /// </summary>
        public Color LineColor = Color.Firebrick;
        /// <summary>
        /// BuyColor and SellColor are kept as System.Drawing colors with an alpha below 255, so
        /// they are drawn partly transparent; buycolor and sellcolor are the editable views of
        /// them.
        /// </summary>
        public Color BuyColor = Color.FromArgb((int)218, (int)0, (int)128, (int)0);
        public Color SellColor = Color.FromArgb((int)218, (int)255, (int)0, (int)0);

        /// <summary>
        /// Stays "F0" until DigitsAfterComma is set, which replaces it with a "0." pattern.
        /// </summary>
        public string StringFormat = "F0";

        public Color textColor = Color.Black;

        /// <summary>
        /// The alert fields are changed by setters that only store the value and call no
        /// CreateEvent.
        /// </summary>
        private decimal _alertfilter = 1000m;
        private string _alertFile = "Alert2.wav";
        private Color _alertBGColor = Color.Black;
        private int _spacing = 8;
        /// <summary>
        /// The SpeedInterval setter never lets this drop below 100.
        /// </summary>
        private int _speedInterval = 300;
        private decimal _filter = 10m;
        private bool _showSmallTrades = true;
        /// <summary>
        /// The Offset setter keeps this at 1 or more.
        /// </summary>
        private int _offset = 100;
        /// <summary>
        /// Holds the line color and width that the hidden lineColor and width properties read and
        /// write.
        /// </summary>
        private PenSettings _pen = new PenSettings() { Color = Colors.Firebrick };

        public CalbeVanIndicatorSettings()
            : base()
        {
            // Marks this indicator as not available on spread charts.
            this.IsSupportedSpreadCharts = false;
        }

        [Display(ResourceType = typeof(Strings), Name = "VisualMode", GroupName = "Visualization", Order = 5)]
        public CalbeVanIndicatorSettings.VisualMode Mode
        {
            get { return this._mode; }
            set
            {
                this._mode = value;
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Buys", GroupName = "Visualization", Order = 10)]
        public System.Windows.Media.Color buycolor
        {
            // The stored System.Drawing color is converted to a WPF color on every read, and the
            // setter converts back, so the field stays the single copy.
            get { return this.BuyColor.To(); }
            set
            {
                this.BuyColor = value.To();
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Sells", GroupName = "Visualization", Order = 20)]
        public System.Windows.Media.Color sellcolor
        {
            get { return this.SellColor.To(); }
            set
            {
                this.SellColor = value.To();
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "TextColor", GroupName = "Visualization", Order = 30)]
        public System.Windows.Media.Color TextColor
        {
            get => textColor.To();
            set
            {
                textColor = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), GroupName = "Visualization", Name = "Line", Order = 40)]
        public PenSettings LinePen
        {
            get => _pen;
            set
            {
                _pen = value;
                // Hooks the new pen so changes raised inside it also reach CreateEvent through
                // OnPenSettingPropertyChanged.
                _pen.PropertyChanged += OnPenSettingPropertyChanged;
                CreateEvent();
            }
        }

        /// <summary>
        /// Hidden from the property editor; it reads and writes LinePen.Color directly and does not
        /// touch the LineColor field.
        /// </summary>
        [Browsable(false)]
        public System.Windows.Media.Color lineColor
        {
            get => LinePen.Color;
            set
            {
                LinePen.Color = value;
                CreateEvent();
            }
        }

        [Browsable(false)]
        public int width
        {
            get => LinePen.Width;
            set
            {
                // Values below 1 are raised to 1, so 0 or -3 both give a width of 1.
                LinePen.Width = Math.Max(value, 1);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Spacing", GroupName = "Visualization", Order = 50)]
        public int Spacing
        {
            get { return this._spacing; }
            set
            {
                this._spacing = value;
                this.CreateEvent();
            }
        }

        /// <summary>
        /// Unlike the Visualization setters around it, this one stores the flag without calling
        /// CreateEvent.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "DoNotShowAboveChart", GroupName = "Visualization", Order = 60)]
        public bool DoNotShowAboveChart
        {
            get { return this._doNotShowAboveChart; }
            set
            {
                this._doNotShowAboveChart = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "OFSpeedInterval", GroupName = "Visualization", Order = 70)]
        public int SpeedInterval
        {
            get { return this._speedInterval; }
            set
            {
                // Anything under 100 is raised to 100, so 50 becomes 100 while 300 is kept.
                this._speedInterval = Math.Max(value, 100);
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "DigitsAfterComma", GroupName = "Settings", Order = 75)]
        public int DigitsAfterComma
        {
            get { return this._digitsAfterComma; }
            // StringFormat is rebuilt on every set and no CreateEvent is raised. Zero or a
            // negative count leaves the loop empty, so the format is "0." and shows no decimals.
            // With 2 it becomes "0.00".
            set
            {
                this._digitsAfterComma = value;
                string stringF = "0.";
                for (int i = 0; i < this._digitsAfterComma; i++)
                    stringF = stringF + "0";
                this.StringFormat = stringF;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "LinkingToBar", GroupName = "Location", Order = 80)]
        public bool LinkingToBar
        {
            get { return this._linkingToBar; }
            set
            {
                this._linkingToBar = value;
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Offset", GroupName = "Location", Order = 90)]
        public int Offset
        {
            get { return this._offset; }
            set
            {
                // Offset cannot go below 1; 0 or negative input becomes 1.
                this._offset = Math.Max(value, 1);
                this.CreateEvent();
            }
        }

        /// <summary>
        /// Stored as given, with no lower bound.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "Filter", GroupName = "Filters", Order = 100)]
        public decimal Filter
        {
            get { return this._filter; }
            set
            {
                this._filter = value;
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "ShowSmallTrades", GroupName = "Filters", Order = 110)]
        public bool ShowSmallTrades
        {
            get { return this._showSmallTrades; }
            set
            {
                this._showSmallTrades = value;
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "CombineSmallTrades", GroupName = "Filters", Order = 120)]
        public bool CombineSmallTrades
        {
            get { return this._combineSmallTrades; }
            set
            {
                this._combineSmallTrades = value;
                this.CreateEvent();
            }
        }

        /// <summary>
        /// None of the Alerts setters call CreateEvent.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "UseAlerts", GroupName = "Alerts", Order = 130)]
        public bool UseAlerts
        {
            get { return this._useAlerts; }
            set
            {
                this._useAlerts = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "AlertFilter", GroupName = "Alerts", Order = 140)]
        public decimal AlertFilter
        {
            get { return this._alertfilter; }
            set
            {
                this._alertfilter = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "AlertFile", GroupName = "Alerts", Order = 160)]
        public string AlertFile
        {
            get { return this._alertFile; }
            set
            {
                this._alertFile = value;
            }
        }

        /// <summary>
        /// Order 150 places this between AlertFilter (140) and AlertFile (160) in the editor, even
        /// though it comes last in the source.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "BackGround", GroupName = "Alerts", Order = 150)]
        public System.Windows.Media.Color AlertBGColor
        {
            get => _alertBGColor.To();
            // Converts on both get and set like the other colors, but the setter calls no
            // CreateEvent.
            set=> _alertBGColor = value.To();
        }

        /// <summary>
        /// OverlayOnPrice puts the indicator on the price chart, and CustomDrawing requests a
        /// custom-drawn panel.
        /// </summary>
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel
            {
                OverlayOnPrice = true,
                CustomDrawing = true,
            };
        }

        public override string ToString()
        {
            return "CalbeVan";
        }

        /// <summary>
        /// The display names of the members are looked up in Strings under each member's own name.
        /// </summary>
        [Serializable]
        public enum VisualMode
        {
            [Display(ResourceType = typeof(Strings), Name = nameof(Circles))]
            Circles,
            [Display(ResourceType = typeof(Strings), Name = nameof(Rectangles))]
            Rectangles,
        }

        /// <summary>
        /// Forwards any property change inside the pen as a settings change, whatever property
        /// changed.
        /// </summary>
        private void OnPenSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CreateEvent();
        }
    }
}
