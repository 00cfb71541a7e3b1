/*
 * Adds three delta-display options to DeltaIndicatorSettings: a visual mode, a line width and a
 * session mode flag. Each setter stores its value and calls CreateEvent, and the line width is
 * kept at 1 or more. Spread charts are turned off in the constructor, and GetPanel returns a
 * default panel.
 */
using System;
using System.ComponentModel.DataAnnotations;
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
    public class SessionDeltaIndicatorSettings : DeltaIndicatorSettings
    {
        /// <summary>
        /// Candles is the starting mode out of the three SessionDeltaVisualMode values.
        /// </summary>
        private SessionDeltaIndicatorSettings.SessionDeltaVisualMode _mode = SessionDeltaIndicatorSettings.SessionDeltaVisualMode.Candles;
        private int _lineWidth = 2;
        /// <summary>
        /// Session mode starts on.
        /// </summary>
        private bool _sessiondeltamode = true;

        public SessionDeltaIndicatorSettings()
            : base()
        {
            // Set after the base constructor runs, so this value is the one that takes effect.
            this.IsSupportedSpreadCharts = false;
        }

        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }

        [Display(ResourceType = typeof(Strings), Name = "LineWidth")]
        public int LineWidth
        {
            get { return this._lineWidth; }
            set
            {
                // Line width 0 or below becomes 1.
                this._lineWidth = Math.Max(value, 1);
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "VisualMode")]
        public SessionDeltaIndicatorSettings.SessionDeltaVisualMode Mode
        {
            get { return this._mode; }
            set
            {
                this._mode = value;
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "SessionDeltaMode")]
        public bool SessionDeltaMode
        {
            get { return this._sessiondeltamode; }
            set
            {
                this._sessiondeltamode = value;
                this.CreateEvent();
            }
        }

        public override string ToString()
        {
            return "SessionDelta";
        }

        /// <summary>
        /// Candles, Bars and Line take their display names from Strings under the member names.
        /// </summary>
        [Serializable]
        public enum SessionDeltaVisualMode
        {
            [Display(ResourceType = typeof(Strings), Name = nameof(Candles))]
            Candles,
            [Display(ResourceType = typeof(Strings), Name = nameof(Bars))]
            Bars,
            [Display(ResourceType = typeof(Strings), Name = nameof(Line))]
            Line
        }
    }
}
