/*
 * Holds the user-editable options of a spread volumes indicator: buy and sell colours, spacing,
 * offset and bar width. Each editable property writes a backing field and then calls the inherited
 * CreateEvent. Colours are stored as System.Drawing.Color and converted with To() to the
 * System.Windows.Media.Color type the property exposes. The constructor turns off spread-chart
 * support, and GetPanel asks for a panel overlaid on price with custom drawing.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using OBVENO.Indicators.Painter;
using OBVENO.Indicators;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;

using Utils.Common.Logging;
using SyveFen.Indicators.other;
using System.ComponentModel.DataAnnotations;
using OBVENO.DataFeedsCore;
using Utils.Common.Extensions;
using SyveFen.Indicators.IndicatorsParameters;
using SyveFen.Chartingg;
using Color = System.Windows.Media.Color;
using Utils.Common;

namespace SyveFen.Indicators.IndicatorsParameters
{
    [HelpLink("https://support.example/knowledge-bases/2/articles/2246-spread-volumes-indicator")]
    public class SpreadVolumesIndicatorSettings : IndicatorSettings
    {

        [Display(ResourceType = typeof(Strings), Name = "Buys", GroupName = "Colors")]
        public Color buycolor
        {
            // Both colour properties read the public System.Drawing.Color field and convert it
            // with To(), so property and field refer to the same stored colour.
            get => BuyColor.To();
            set { BuyColor = value.To(); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "Sells", GroupName = "Colors")]
        public Color sellcolor
        {
            get => SellColor.To();
            set { SellColor = value.To(); CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "Spacing", GroupName = "Settings")]
        public int Spacing
        {
            get => spacing;
            // Spacing is not clamped, so zero and negative values are stored as given.
            set { spacing = value; CreateEvent(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "Offset", GroupName = "Settings")]
        public int Offset
        {
            get => offset;
            set
            {
                // Values below 1 become 1; for example, 0 or -3 is stored as 1. The field itself
                // starts at 0, so Offset reads 0 until it is first set.
                offset = Math.Max(value, 1);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Width", GroupName = "Settings")]
        public int width
        {
            get => Width;
            set
            {
                // The floor of 1 applies only through this property. Writing the public Width
                // field directly skips both the clamp and CreateEvent.
                Width = Math.Max(value, 1);
                CreateEvent();
            }
        }

        /// <summary>
        /// Alpha 218 out of 255 makes the default buy and sell colours partly transparent.
        /// </summary>
        public System.Drawing.Color BuyColor = System.Drawing.Color.FromArgb(218, 0, 128, 0);
        public System.Drawing.Color SellColor = System.Drawing.Color.FromArgb(218, 255, 0, 0);
        public int Width = 20;        
        private int spacing;
        private int offset;

        

        public SpreadVolumesIndicatorSettings()
        {
            IsSupportedSpreadCharts = false;
        }

        /// <summary>
        /// Returns a new Panel with OverlayOnPrice and CustomDrawing set to true. The chartBox
        /// argument is not read.
        /// </summary>
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel()
            {
                OverlayOnPrice = true,
                CustomDrawing = true
            };
        }

        public override string ToString()
        {
            return "Spread parameters";
        }
    }
}
