/*
 * Holds the color settings of a volume indicator: three colors labelled Positive, Negative and
 * Neutral, plus a DeltaColored switch. Each Display-annotated property converts to and from its
 * System.Drawing.Color field with CommonExtensions.To and calls the inherited CreateEvent after
 * storing the value. It derives from ShowLegendedSettings, has an empty constructor, and returns
 * an empty Panel from GetPanel.
 */
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Text.Json.Serialization;
using SyveFen.Chartingg;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using OBVENO.Indicators;
using SyveFen.Indicators.other;
using Color = System.Windows.Media.Color;


namespace SyveFen.Indicators.IndicatorsParameters
{
    public class VolumeIndicatorSettings : ShowLegendedSettings
    {
        /// <summary>
        /// Defaults are Green, Red and Gray; writing these fields directly skips CreateEvent.
        /// </summary>
        public System.Drawing.Color BuyColor = System.Drawing.Color.Green;
        public System.Drawing.Color SellColor = System.Drawing.Color.Red;
        public System.Drawing.Color BetweenColor = System.Drawing.Color.Gray;
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Positive", GroupName = "Colors")]
        public Color buycolor
        {
            get => CommonExtensions.To(BuyColor);
            set {
                BuyColor = CommonExtensions.To(value);
                CreateEvent();
            }
        }
        
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Negative", GroupName = "Colors")]
        public Color sellcolor
        {
            get => CommonExtensions.To(SellColor);
            set {
                SellColor = CommonExtensions.To(value);
                CreateEvent();
            }
        }
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Neutral", GroupName = "Colors")]
        public Color betweencolor
        {
            get => CommonExtensions.To(BetweenColor);
            set {
                BetweenColor = CommonExtensions.To(value);
                CreateEvent();
            }
        }

        /// <summary>
        /// Defaults to false; the setter calls CreateEvent even when the new value equals the old
        /// one, as every setter here does.
        /// </summary>
        private bool _deltaColored;
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "DeltaColored", GroupName = "Colors")]
        public bool DeltaColored
        {
            get => _deltaColored;
            set
            {
                _deltaColored = value;
                CreateEvent();
            }
        }

        public VolumeIndicatorSettings()
        {
			
        }
        
        public override Panel GetPanel(IChartCore chartBox)
        {
            // Returns a new, empty Panel on each call.
            return new Panel();
        }
        
        public override string ToString()
        {
            // Gives the class name as its display string.
            return "VolumeIndicatorSettings";
        }

    }
}
