/*
 * Holds the options of a multi-market power indicator that is drawn in its own panel rather than
 * overlaid on price. Five numbered filters each carry an enabled flag, a minimum and a maximum
 * volume, a line color and a line width, and each filter's properties share one Display group with
 * localized names from Strings. Every setter clamps where needed, stores the value and calls
 * CreateEvent. Colors are kept as System.Drawing.Color and exposed through Color1 to Color5 as
 * System.Windows.Media.Color, converted by To().
 */
namespace SyveFen.Indicators.IndicatorsParameters
{
    using System;
    using System.ComponentModel.DataAnnotations;

    using BRARIVIA.Attributes;
    using BRARIVIA.Localization;

    using SyveFen.Chartingg;
    using SyveFen.Indicators.other;

    [HelpLink("https://help.chartsuite.example/knowledge-bases/2/articles/371-multi-market-powers")]
    public class MultiMarketPowerSettings : ShowLegendedSettings
    {
        #region Fields
        //ряд 1
        private decimal _volFrom1 = 0;
        /// <summary>
        /// Filter 1 defaults to volumes 0 to 5; the later filters default to 6 to 10, 11 to 20, 21
        /// to 40, and 41 with a maximum of 0.
        /// </summary>
        private decimal _volTo1 = 5;
        private bool _use1Filter = true;
        /// <summary>
        /// The five color fields are public, unlike the other fields, so assigning one directly
        /// goes around its Color property and does not call CreateEvent.
        /// </summary>
        public System.Drawing.Color _color1 = System.Drawing.Color.SkyBlue;
        private int _width1 = 1;

        //ряд 2
        private decimal _volFrom2 = 6;
        private decimal _volTo2 = 10;
        private bool _use2Filter = true;
        public System.Drawing.Color _color2 = System.Drawing.Color.Red;
        private int _width2 = 1;

        //ряд 3
        private decimal _volFrom3 = 11;
        private decimal _volTo3 = 20;
        private bool _use3Filter = true;
        public System.Drawing.Color _color3 = System.Drawing.Color.Green;
        private int _width3 = 1;

        //ряд 4
        private decimal _volFrom4 = 21;
        private decimal _volTo4 = 40;
        private bool _use4Filter = true;
        public System.Drawing.Color _color4 = System.Drawing.Color.Gray;
        /// <summary>
        /// Filters 4 and 5 default to width 2, the first three to width 1.
        /// </summary>
        private int _width4 = 2;

        //ряд 5
        private decimal _volFrom5 = 41;
        /// <summary>
        /// This default maximum of 0 is below the minimum of 41; no setter compares a minimum with
        /// its maximum, so such pairs are stored as given.
        /// </summary>
        private decimal _volTo5 = 0;
        private bool _use5Filter = true;
        public System.Drawing.Color _color5 = System.Drawing.Color.IndianRed;
        private int _width5 = 2;
        #endregion

        /// <summary>
        /// Turns off spread-chart support; all filter values keep their field defaults.
        /// </summary>
        public MultiMarketPowerSettings()
        {
            IsSupportedSpreadCharts = false;
        }

        /// <summary>
        /// Returns a new Panel on each call without reading chartBox; OverlayOnPrice is false, so
        /// the lines are kept off the price area, and CustomDrawing is not set.
        /// </summary>
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel() { OverlayOnPrice = false };
        }

        #region Properties

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Enabled), GroupName = nameof(Strings.Filter1))]
        public bool Use1Filter
        {
            get => _use1Filter;
            set
            {
                // Turning a filter off only changes this flag; its volume bounds, color and width
                // stay stored.
                _use1Filter = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LineWidth), GroupName = nameof(Strings.Filter1))]
        public int Width1
        {
            get => _width1;
            set
            {
                // Widths below 1 become 1: 0 stores 1, 3 stays 3. All five width setters use this
                // same clamp.
                _width1 = Math.Max(value, 1);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinVolume), GroupName = nameof(Strings.Filter1))]
        public decimal VolFrom1
        {
            get => _volFrom1;
            set
            {
                // Negative volumes are raised to 0, so -2 stores 0, while 2.5 stays 2.5 because
                // the bounds are decimals.
                _volFrom1 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVol), GroupName = nameof(Strings.Filter1))]
        public decimal VolTo1
        {
            get => _volTo1;
            set
            {
                // Clamped independently of VolFrom1: setting VolTo1 to 3 while VolFrom1 is 4
                // stores 3, leaving the maximum below the minimum.
                _volTo1 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Filter1))]
        public System.Windows.Media.Color Color1
        {
            get => _color1.To();
            set
            {
                // To() turns the WPF color into the System.Drawing.Color kept in _color1; the
                // getter converts it back on each read.
                _color1 = value.To();
                CreateEvent();
            }
        }

        /// <summary>
        /// Filter 2 repeats filter 1's rules under the Filter2 group: width at least 1, volumes at
        /// least 0, and CreateEvent on every set.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LineWidth), GroupName = nameof(Strings.Filter2))]
        public int Width2
        {
            get => _width2;
            set
            {
                _width2 = Math.Max(value, 1);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Enabled), GroupName = nameof(Strings.Filter2))]
        public bool Use2Filter
        {
            get => _use2Filter;
            set
            {
                _use2Filter = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinVolume), GroupName = nameof(Strings.Filter2))]
        public decimal VolFrom2
        {
            get => _volFrom2;
            set
            {
                // With the defaults of 6 and 10, raising VolFrom2 to 12 is accepted and leaves the
                // minimum above the maximum.
                _volFrom2 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVol), GroupName = nameof(Strings.Filter2))]
        public decimal VolTo2
        {
            get => _volTo2;
            set
            {
                _volTo2 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Filter2))]
        public System.Windows.Media.Color Color2
        {
            get => _color2.To();
            set
            {
                _color2 = value.To();
                CreateEvent();
            }
        }

        /// <summary>
        /// The third filter's properties use the Filter31 group name, while the other filters use
        /// the group whose number matches their own.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LineWidth), GroupName = nameof(Strings.Filter31))]
        public int Width3
        {
            get => _width3;
            set
            {
                _width3 = Math.Max(value, 1);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Enabled), GroupName = nameof(Strings.Filter31))]
        public bool Use3Filter
        {
            get => _use3Filter;
            set
            {
                // Same flag rule as the other filters: only _use3Filter changes, the stored range
                // stays as it is.
                _use3Filter = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinVolume), GroupName = nameof(Strings.Filter31))]
        public decimal VolFrom3
        {
            get => _volFrom3;
            set
            {
                _volFrom3 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVol), GroupName = nameof(Strings.Filter31))]
        public decimal VolTo3
        {
            get => _volTo3;
            set
            {
                // The default of 20 sits one below filter 4's default minimum of 21, so the
                // default ranges do not overlap.
                _volTo3 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Filter31))]
        public System.Windows.Media.Color Color3
        {
            get => _color3.To();
            set
            {
                _color3 = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LineWidth), GroupName = nameof(Strings.Filter4))]
        public int Width4
        {
            get => _width4;
            set
            {
                // Same clamp as the other widths; this filter starts at 2, and setting 0 stores 1.
                _width4 = Math.Max(value, 1);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Enabled), GroupName = nameof(Strings.Filter4))]
        public bool Use4Filter
        {
            get => _use4Filter;
            set
            {
                _use4Filter = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinVolume), GroupName = nameof(Strings.Filter4))]
        public decimal VolFrom4
        {
            get => _volFrom4;
            set
            {
                // Defaults to 21; setting -1 stores 0, which makes this range overlap the lower
                // filters' default ranges.
                _volFrom4 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVol), GroupName = nameof(Strings.Filter4))]
        public decimal VolTo4
        {
            get => _volTo4;
            set
            {
                _volTo4 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Filter4))]
        public System.Windows.Media.Color Color4
        {
            get => _color4.To();
            set
            {
                _color4 = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LineWidth), GroupName = nameof(Strings.Filter5))]
        public int Width5
        {
            get => _width5;
            set
            {
                // Filter 5's width starts at 2 and follows the same lower bound of 1.
                _width5 = Math.Max(value, 1);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Enabled), GroupName = nameof(Strings.Filter5))]
        public bool Use5Filter
        {
            get => _use5Filter;
            set
            {
                // Set to true by default, like the other four enabled flags.
                _use5Filter = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinVolume), GroupName = nameof(Strings.Filter5))]
        public decimal VolFrom5
        {
            get => _volFrom5;
            set
            {
                // Defaults to 41, the highest default minimum of the five filters.
                _volFrom5 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVol), GroupName = nameof(Strings.Filter5))]
        public decimal VolTo5
        {
            get => _volTo5;
            set
            {
                // A negative maximum such as -10 is stored as 0, the same value this filter starts
                // with.
                _volTo5 = Math.Max(value, 0m);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Filter5))]
        public System.Windows.Media.Color Color5
        {
            get => _color5.To();
            set
            {
                // Like every setter in this class, this calls CreateEvent after each assignment,
                // even when the new color equals the stored one.
                _color5 = value.To();
                CreateEvent();
            }
        }

        #endregion

        public override string ToString()
        {
            // Fixed label, whichever filters are enabled.
            return "Multi-Market powers";
        }
    }
}
