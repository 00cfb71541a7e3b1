/*
 * Defines a colored time window by a start time, an end time and an area color, each raising
 * CreateEvent when set. The area color is stored as a System.Drawing.Color, exposed to the editor
 * as a WPF color, and copied into a separate read-only FillBrush field. That copy happens in the
 * constructor and in the AreaColor setter, so the two fields never differ. GetPanel returns a
 * default panel.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows.Media;

using Utils.Common.Localization;

using OBVENO.Drawings;
using OBVENO.Indicators;

using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using Color = System.Drawing.Color;
using SyveFen.Indicators.other;
using SyveFen.Chartingg;
using OBVENO.Indicators.Filters;

using Utils.Common;
using System.Windows;
using BRARIVIA.Localization;
using System.Resources;
using System.ComponentModel.DataAnnotations;

namespace SyveFen.Indicators.IndicatorsParameters
{
    /// <summary>
    /// HelpLink attaches a help article reference to these settings.
    /// </summary>
    [HelpLink("https://help.example/knowledge-bases/2/articles/3602-session-color")]
    public class SessionColorSettings : IndicatorSettings
    {
        /// <summary>
        /// Copied from _areaColor in the constructor and whenever AreaColor is set, so FillBrush
        /// matches _areaColor.
        /// </summary>
        private Color _fillbrush;
        /// <summary>
        /// Default fill is partly transparent, since its alpha of 63 is well below 255.
        /// </summary>
        private Color _areaColor = System.Drawing.Color.FromArgb(63, 65, 105, 225);
        /// <summary>
        /// Starts at TimeSpan.Zero, while the end defaults to 12 hours, so the initial window
        /// covers the first half of the day.
        /// </summary>
        private TimeSpan _startTime;
        private TimeSpan _endTime = new TimeSpan(12, 0, 0);

        public SessionColorSettings()
        {
            this._fillbrush = this._areaColor;
        }

        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }

        /// <summary>
        /// Hidden from the editor and read-only; it changes only through AreaColor.
        /// </summary>
        [Browsable(false)]
        public Color FillBrush
        {
            get { return this._fillbrush; }
        }

        [Display(ResourceType = typeof(Strings), Name = "AreaColor", GroupName = "Settings", Order = 30)]
        public System.Windows.Media.Color AreaColor
        {
            get { return this._areaColor.To(); }
            set
            {
                this._areaColor = value.To();
                // FillBrush is updated here and in the constructor, so it always mirrors the current
                // AreaColor.
                this._fillbrush = this._areaColor;
                CreateEvent();
            }
        }

        /// <summary>
        /// Order 10 and 20 put Start and End above AreaColor (30) in the editor.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "Start", GroupName = "Settings", Order = 10)]
        public TimeSpan StartTime
        {
            get { return this._startTime; }
            set
            {
                // Stored as given; neither time setter compares the start with the end.
                this._startTime = value;
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "End", GroupName = "Settings", Order = 20)]
        public TimeSpan EndTime
        {
            get { return this._endTime; }
            set
            {
                this._endTime = value;
                this.CreateEvent();
            }
        }

        public override string ToString()
        {
            return "Session Color";
        }
    }
}
