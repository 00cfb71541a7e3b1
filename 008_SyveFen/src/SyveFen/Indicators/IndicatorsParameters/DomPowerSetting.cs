/*
 * Colour settings for the DOM power indicator: a cumulative bid colour, a cumulative ask colour
 * and a delta colour. Each is stored as a public System.Drawing colour and edited as a WPF colour
 * through a property whose setter calls CreateEvent. Spread charts are marked unsupported, and
 * GetPanel returns a plain Panel.
 */
using System.Drawing;
using OBVENO.Indicators;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Utils.Common.Logger;
using Color = System.Windows.Media.Color;
using Panel = SyveFen.Indicators.other.Panel;
using System.ComponentModel.DataAnnotations;
using SyveFen.Chartingg;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class DomPowerSetting : ShowLegendedSettings
    {
        public DomPowerSetting()
        { IsSupportedSpreadCharts = false; }

        [Display(ResourceType = typeof(Strings), Name = "CumulativeBids", GroupName = "Colors")]
        public Color bids { get => Bids.To(); set { Bids = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "CumulativeAsks", GroupName = "Colors")]
        public Color asks { get => Asks.To(); set { Asks = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "DeltaColor", GroupName = "Colors")]
        public Color delta { get => Delta.To(); set { Delta = value.To(); CreateEvent(); } }


        public System.Drawing.Color Bids = System.Drawing.Color.Green;
        public System.Drawing.Color Asks = System.Drawing.Color.Red;
        /// <summary>
        /// The three-argument FromArgb sets alpha to 255, so the delta colour is opaque, like the
        /// green and red defaults above it.
        /// </summary>
        public System.Drawing.Color Delta = System.Drawing.Color.FromArgb(27, 134, 198);

        public override string ToString()
        {
            return DomPower.Lang;
        }

        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }
    }
}
