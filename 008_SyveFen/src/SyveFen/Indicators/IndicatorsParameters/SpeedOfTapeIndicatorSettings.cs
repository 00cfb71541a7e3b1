/*
 * Defines the options of a tape-speed indicator and inherits the ShowLegend flag by deriving from
 * ShowLegendedSettings. Colors, bar painting and line width sit in a Colors group. The auto
 * filter, its period, a seconds window, a trades count and the calculation type sit in a Filters
 * group. Several values live in public fields that drawing code can read directly, with properties
 * on top that convert colors, clamp numbers and call CreateEvent. Width, AutoFilterPeriod, Sec and
 * Trades are all kept at 1 or more. Spread charts are turned off.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Drawing;

using Utils.Common.Localization;

using OBVENO.Indicators;

using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;

using Color = System.Drawing.Color;
using SyveFen.Indicators.other;
using SyveFen.Chartingg;
using BRARIVIA.Localization;
using System.Resources;
using System.ComponentModel.DataAnnotations;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class SpeedOfTapeIndicatorSettings : ShowLegendedSettings
    {
        /// <summary>
        /// paintBars and type are public and shared with the PaintBars and Type properties, so
        /// setting the field directly skips CreateEvent.
        /// </summary>
        public bool paintBars = true;
        public SpeedOfTapeType type = SpeedOfTapeType.Ticks;

        /// <summary>
        /// The three colors are System.Drawing colors that MainColor, MaxSpeedColor and SMAColor
        /// convert to and from WPF colors.
        /// </summary>
        public Color mainColor = Color.Aqua;
        public Color maxSpeed = Color.Yellow;
        public Color sMAColor = Color.LightBlue;

        /// <summary>
        /// The auto filter starts on with a period of 14.
        /// </summary>
        private bool _autoFilter = true;
        private int _autoFilterPeriod = 14;
        private int _width = 2;
        /// <summary>
        /// Defaults are 15 for Sec and 100 for Trades.
        /// </summary>
        private int _sec = 15;
        private int _trades = 100;

        public SpeedOfTapeIndicatorSettings()
            : base()
        {
            // Disables spread charts after the base constructor has run.
            this.IsSupportedSpreadCharts = false;
        }

        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }

        [Display(ResourceType = typeof(Strings), Name = "PaintBars", GroupName = "Colors")]
        public bool PaintBars
        {
            get { return this.paintBars; }
            set
            {
                this.paintBars = value;

                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Colors")]
        public System.Windows.Media.Color MainColor
        {
            // Converted on each read; the setter converts back into mainColor.
            get { return this.mainColor.To(); }
            set
            {
                this.mainColor = value.To();
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "MaxSpeedColor", GroupName = "Colors")]
        public System.Windows.Media.Color MaxSpeedColor
        {
            get { return this.maxSpeed.To(); }
            set
            {
                this.maxSpeed = value.To();
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "SMAColor", GroupName = "Colors")]
        public System.Windows.Media.Color SMAColor
        {
            get { return this.sMAColor.To(); }
            set
            {
                this.sMAColor = value.To();
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "LineWidth", GroupName = "Colors")]
        public int Width
        {
            get { return this._width; }
            set
            {
                // Width 0 or below becomes 1.
                this._width = Math.Max(value, 1);
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "AutoFilter", GroupName = "Filters")]
        public bool AutoFilter
        {
            get { return this._autoFilter; }
            set
            {
                this._autoFilter = value;

                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "AutoFilterPeriod", GroupName = "Filters")]
        public int AutoFilterPeriod
        {
            get { return this._autoFilterPeriod; }
            set
            {
                // The period is at least 1, so 0 or -5 becomes 1.
                this._autoFilterPeriod = Math.Max(1, value);
                this.CreateEvent();

            }
        }

        [Display(ResourceType = typeof(Strings), Name = "TimeFilterSec", GroupName = "Filters")]
        public int Sec
        {
            get { return this._sec; }
            set
            {
                // The seconds window is at least 1, so 0 becomes 1.
                this._sec = Math.Max(1, value);
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "TradesFilter", GroupName = "Filters")]
        public int Trades
        {
            get { return this._trades; }
            set
            {
                // Trades is kept at 1 or more.
                this._trades = Math.Max(1, value);
                this.CreateEvent();
            }
        }

        /// <summary>
        /// Ticks is the default; the value is shared with the public type field.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "CalculationMode", GroupName = "Filters")]
        public SpeedOfTapeType Type
        {
            get { return this.type; }
            set
            {
                this.type = value;
                this.CreateEvent();
            }
        }

        public override string ToString()
        {
            // Returned as the indicator's display name.
            return "Speed Of Tape";
        }
    }
}
