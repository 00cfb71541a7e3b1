/*
 * Colour settings for the delta indicator, built on ShowLegendedSettings. Buy and sell colours are
 * kept as System.Drawing colours in public fields and shown to the editor as WPF colours, and each
 * setter calls CreateEvent after storing the value.
 */
using System;
using System.Drawing;
using OBVENO.Indicators;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Utils.Common.Logger;
using Color = System.Windows.Media.Color;
using Panel = SyveFen.Indicators.other.Panel;
using System.ComponentModel.DataAnnotations;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class DeltaIndicatorSettings : ShowLegendedSettings
    {
        /// <summary>
        /// Marks the indicator as not available on spread charts.
        /// </summary>
        public DeltaIndicatorSettings()
        { IsSupportedSpreadCharts = false; }

        [Display(ResourceType = typeof(Strings), Name = "Buys", GroupName = "Colors")]
        public Color buycolor { get => BuyColor.To(); set { BuyColor = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Sells", GroupName = "Colors")]
        public Color sellcolor { get => SellColor.To(); set { SellColor = value.To(); CreateEvent(); } }

        /// <summary>
        /// The defaults are opaque green for buys and opaque red for sells.
        /// </summary>
        public System.Drawing.Color BuyColor = System.Drawing.Color.Green;
        public System.Drawing.Color SellColor = System.Drawing.Color.Red;

        public event EventHandler onChanging;


        public override string ToString()
        {
            return DeltaIndicator.Lang;
        }
    }
}
