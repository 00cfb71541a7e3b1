/*
 * Extends SMASettings with a deviation multiplier and a deviation color. Both setters call
 * CreateEvent. The color is kept as a System.Drawing value and exposed as a WPF color through
 * To().
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using SyveFen.Indicators.other;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Color = System.Drawing.Color;
using Colors = System.Windows.Media.Colors;


namespace SyveFen.Indicators.IndicatorsParameters
{
    public class BBandsSetting : SMASettings
    {
        private double _stDev = 2.0;

        public Color DevColor = Color.PaleVioletRed;

        public BBandsSetting()
        {
        }

        
        public override Panel GetPanel(Chartingg.IChartCore chartBox)
        {
            // Returns a new Panel without setting OverlayOnPrice, unlike the overlaying settings.
            return new Panel();
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NoOfStdDev), GroupName = nameof(Strings.Settings))]
        public double StDev
        {
            get => _stDev;
            set
            {
                // Negatives become 0: -1.5 is stored as 0, 2.5 stays 2.5.
                _stDev = Math.Max(value, 0);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DevColor), GroupName = nameof(Strings.Settings))]
        public System.Windows.Media.Color devColor
        {
            get => DevColor.To();
            set
            {
                DevColor = value.To();
                CreateEvent();
            }
        }

        public override string ToString()
        {
            // Shows as the localized Strings.Band text.
            return Strings.Band;
        }
    }
}
