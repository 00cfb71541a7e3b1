/*
 * Extends the delta colour settings with a high-low colour, a visual mode chosen from candles,
 * high-low or bars, and a minimized flag. Each of these setters stores its value and then calls
 * CreateEvent. It overrides GetPanel to return a plain Panel.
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
using SyveFen.Indicators.other;
using SyveFen.Chartingg;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class DeltaV2Settings : DeltaIndicatorSettings
    {
        /// <summary>
        /// Repeats the spread-chart flag, which the base constructor has already set to false
        /// before this body runs.
        /// </summary>
        public DeltaV2Settings()
        { IsSupportedSpreadCharts = false; }

        [Display(ResourceType = typeof(Strings), Name = "HighLowColor", GroupName = "Colors")]
        public Color diapazonColor { get => DiapazonColor.To(); set { DiapazonColor = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "VisualMode", GroupName = "Other")]
        public DeltaVisualMode Mode { get => mode; set { mode = value; CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "MinimizedMode", GroupName = "Other")]
        public bool MinimizedMode { get => minimizedMode; set { minimizedMode = value; CreateEvent(); } }


        /// <summary>
        /// Mid grey at alpha 128 of 255, so about half transparent.
        /// </summary>
        public System.Drawing.Color DiapazonColor = System.Drawing.Color.FromArgb(128, 128, 128, 128);

        /// <summary>
        /// With no initialisers, mode starts as Candles, the first enum member, and minimizedMode
        /// starts false.
        /// </summary>
        private DeltaVisualMode mode;
        private bool minimizedMode;

        [Serializable]
        public enum DeltaVisualMode
        {
            [Display(ResourceType = typeof(Strings), Name = "Candles")]
            Candles,
            [Display(ResourceType = typeof(Strings), Name = "HighLow")]
            HighLow,
            [Display(ResourceType = typeof(Strings), Name = "Bars")]
            Bars
        }


        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }
    }

}
