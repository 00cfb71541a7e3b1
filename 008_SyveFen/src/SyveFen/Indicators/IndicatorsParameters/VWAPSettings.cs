/*
 * Holds the editable settings of a VWAP indicator: the period type, the main line's color, width
 * and dash style, and two standard-deviation multipliers with their own period, color and width.
 * Each Display-annotated property wraps a field, clamps numeric input where needed, and calls the
 * inherited CreateEvent after storing the value. Colors are stored as System.Drawing.Color fields
 * and shown to the editor as System.Windows.Media.Color through CommonExtensions.To. The
 * constructor turns off spread-chart support, and GetPanel supplies an empty Panel.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.Json.Serialization;
using SyveFen.Chartingg;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using OBVENO.Indicators;
using SyveFen.Indicators.other;
using Color = System.Windows.Media.Color;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class VWAPSettings : IndicatorSettings
    {
        /// <summary>
        /// Main line color and width as public fields; writing them directly skips the clamp and
        /// the CreateEvent call made by the lineColor and width properties.
        /// </summary>
        public System.Drawing.Color LineColor = System.Drawing.Color.Firebrick;
        public int Width = 1;
        /// <summary>
        /// Deviation multipliers, defaulting to 1.0 and 2.0; the StDev and StDev1 setters keep them
        /// at zero or above.
        /// </summary>
        private double _stDev = 1.0;
        private double _stDev1 = 2.0;
        /// <summary>
        /// Period for the Stddev group; the Period setter keeps it at 1 or more.
        /// </summary>
        public int period = 300;
        public System.Drawing.Color LineColor1 = System.Drawing.Color.DodgerBlue;
        public int Width1 = 1;
        public enum VWAPPeriodType
        {
            Daily,
            Weekly,
            Monthly,
            All
        }
        /// <summary>
        /// Shares the display name "Period" with the Period property but is placed in the
        /// CalculationSettings group; the setter accepts any enum value without a check.
        /// </summary>
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Period", GroupName = "CalculationSettings")]
        public VWAPPeriodType Type
        {
            get => m_type;
            set
            {
                m_type = value;
                CreateEvent();
            }
        }
        private VWAPPeriodType m_type = VWAPPeriodType.Daily;
        private DashStyle m_dashStyle = DashStyle.Solid;
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Color", GroupName = "Settings")]
        public Color lineColor
        {
            // Converts on every get and set, so the editor works with System.Windows.Media.Color
            // while LineColor keeps System.Drawing.Color.
            get => CommonExtensions.To(LineColor);
            set {
                    LineColor = CommonExtensions.To(value);
                    CreateEvent();
            }

        }
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Width", GroupName = "Settings")]
        public int width
        {
            get => Width;
            set {
                // Widths below 1 are raised to 1, so 0 or -3 are stored as 1.
                Width = Math.Max(value, 1);
                CreateEvent();
            }
        }
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "DashStyle", GroupName = "Settings")]
        public DashStyle Style
        {
            get => m_dashStyle;
            set {
                m_dashStyle = value;
                CreateEvent();
            }
        }
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "FirstDev", GroupName = "Stddev")]
        public double StDev
        {
            get => _stDev;
            set {
                // Negative multipliers become 0, so -0.5 is stored as 0, while 0 itself is
                // allowed.
                _stDev = Math.Max(value, 0);
                CreateEvent();
            }
        }
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "SecondDev", GroupName = "Stddev")]
        public double StDev1
        {
            get => _stDev1;
            set {
                _stDev1 = Math.Max(value, 0);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Period", GroupName = "Stddev")]
        public int Period
        {
            get => period;
            set {
                // A period of 0 or less is stored as 1.
                period = Math.Max(value, 1);
                CreateEvent();
            }
        }
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Color", GroupName = "Stddev")]
        public Color lineColor1
        {
            get => CommonExtensions.To(LineColor1);
            set {
                LineColor1 = CommonExtensions.To(value);
                CreateEvent();
            }

        }
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "LineWidth", GroupName = "Stddev")]
        public int LineWidth1
        {
            get => Width1;
            set {
                // Uses the same lower bound as width: values below 1 are stored as 1.
                Width1 = Math.Max(value, 1);
                CreateEvent();
            }
        }
        
        public VWAPSettings()
        {
            // Marks this indicator as unsupported on spread charts.
            this.IsSupportedSpreadCharts = false;
        }

        public override Panel GetPanel(IChartCore chartBox)
        {
            // Returns a new, empty Panel each time it is called.
            return new Panel();
        }
        
        public override string ToString()
        {
            return "VWAP";
        }
    }
}
