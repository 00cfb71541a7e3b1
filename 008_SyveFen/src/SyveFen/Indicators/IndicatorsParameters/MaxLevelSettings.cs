/*
 * Holds the user-editable options of a maximum-level indicator that is drawn over the price chart
 * with custom drawing. Each property setter stores its value, raising font size and width to a
 * lower bound where needed, and then calls CreateEvent so the change is announced. Colors are kept
 * in System.Drawing.Color fields but exposed as System.Windows.Media.Color, converted by To() in
 * both directions. The Display attributes give every property a localized name from Strings and
 * place all of them in the main category.
 */
namespace SyveFen.Indicators.IndicatorsParameters
{
    using System;
    using System.ComponentModel.DataAnnotations;

    using BRARIVIA.Attributes;
    using BRARIVIA.Localization;

    using SyveFen.Chartingg;
    using SyveFen.Indicators.other;

    [HelpLink("https://help.chartsuite.example/knowledge-bases/2/articles/421-maximum-levels")]
    public class MaxLevelSettings : IndicatorSettings
    {
        #region Fields

        /// <summary>
        /// Not initialized here, so the interval starts at the default value of its type until the
        /// Interval setter runs.
        /// </summary>
        private OBVENO.Types.AllPriceInterval _interval;
        private bool _showText = false;
        private WideClusterType _type = WideClusterType.Volume;
        private System.Drawing.Color _color = System.Drawing.Color.Aqua;
        private System.Drawing.Color _textColor = System.Drawing.Color.Black;
        private int _fontSize = 8;
        private int _width = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// Marks the indicator as not available on spread charts; every other option keeps its
        /// field default.
        /// </summary>
        public MaxLevelSettings() : base()
        {
            IsSupportedSpreadCharts = false;
        }

        /// <summary>
        /// Copies through the property setters, so their clamps apply and CreateEvent() runs once
        /// per property. FontSize is copied as well. IsSupportedSpreadCharts is not set
        /// here, unlike in the parameterless constructor. A null line throws
        /// NullReferenceException.
        /// </summary>
        public MaxLevelSettings(MaxLevelSettings line)
        {
            Interval = line.Interval;
            Color = line.Color;
            ShowText = line.ShowText;
            Type = line.Type;
            Width = line.Width;
            TextColor = line.TextColor;
            FontSize = line.FontSize;

            Init();
        }

        /// <summary>
        /// Creates a new Panel on each call and never reads chartBox; OverlayOnPrice puts the
        /// indicator on the price area and CustomDrawing is switched on.
        /// </summary>
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel() { OverlayOnPrice = true, CustomDrawing = true };
        }

        #endregion

        #region Properties

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Interval), GroupName = nameof(Strings.CategoryMain))]
        public OBVENO.Types.AllPriceInterval Interval
        {
            get => _interval;
            set
            {
                _interval = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.CategoryMain))]
        public System.Windows.Media.Color Color
        {
            get => _color.To();
            set
            {
                _color = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextColor), GroupName = nameof(Strings.CategoryMain))]
        public System.Windows.Media.Color TextColor
        {
            get => _textColor.To();
            set
            {
                _textColor = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontSize), GroupName = nameof(Strings.CategoryMain))]
        public int FontSize
        {
            get => _fontSize;
            set
            {
                // Values under 7 are raised to 7: setting 5 stores 7, while 12 stays 12.
                _fontSize = Math.Max(7, value);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowDescription), GroupName = nameof(Strings.CategoryMain))]
        public bool ShowText
        {
            get => _showText;
            set
            {
                // Defaults to false, so the option stays off until the setter is used.
                _showText = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Type), GroupName = nameof(Strings.CategoryMain))]
        public WideClusterType Type
        {
            get => _type;
            set
            {
                _type = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Width), GroupName = nameof(Strings.CategoryMain))]
        public int Width
        {
            get => _width;
            set
            {
                // Widths below 1 are raised to 1, so 0 or -4 both store 1 and the width is never
                // zero or negative.
                _width = Math.Max(1, value);
                CreateEvent();
            }
        }
        #endregion

        public void Init()
        {

        }

        public override string ToString()
        {
            // Fixed label, returned whatever the option values are.
            return "Max level ";
        }
    }
}
