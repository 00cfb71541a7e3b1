/*
 * Holds the settings of the dynamic levels indicator in three groups. The filter group chooses a
 * cluster type, a period from hourly up to all, and a numeric filter. The display group covers the
 * value area, volumes, line width and colours. The alert group covers approximation and
 * level-change alerts. Colours are kept as System.Drawing values and converted to WPF colours for
 * the editor. Spread charts are marked unsupported, and GetPanel returns a plain Panel.
 */
using System;
using System.Drawing;
using OBVENO.Indicators;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Utils.Common.Logger;
using Color = System.Windows.Media.Color;
using Panel = SyveFen.Indicators.other.Panel;
using SyveFen.Indicators.other;
using System.ComponentModel.DataAnnotations;
using SyveFen.Chartingg;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class DynamicLevelsSettings : IndicatorSettings
    {
        public DynamicLevelsSettings()
        { IsSupportedSpreadCharts = false; }

        [Display(ResourceType = typeof(Strings), Name = "Type", GroupName = "Filters")]
        public MiddleClusterType Type { get => clusterType; set { clusterType = value; CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Period", GroupName = "Filters")]
        public Period period { get => periodValue; set { periodValue = value; CreateEvent(); } }

        /// <summary>
        /// No clamp is applied, so zero (the default) and negative values are stored as given.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "Filter", GroupName = "Filters")]
        public int Filter { get => filter; set { filter = value; CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "ShowValueArea", GroupName = "Other")]
        public bool ShowValueArea { get => showValueArea; set { showValueArea = value; CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "ShowVolume", GroupName = "Other")]
        public bool ShowVolumes { get => showVolumes; set { showVolumes = value; CreateEvent(); } }

        /// <summary>
        /// Values below 1 become 1, so a width of 0 is stored as 1.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "LineWidth", GroupName = "Other")]
        public int LineWidth { get => lineWidth; set { lineWidth = Math.Max(value, 1); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "VolumeVisualizationType", GroupName = "Other")]
        public VolumeVizualizationType VizualizationType { get => vizualizationType; set { vizualizationType = value; CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Colors")]
        public Color color { get => cl.To(); set { cl = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "ValueAreaLinesColor", GroupName = "Colors")]
        public Color ValueAreaLinesColor { get => vaLinesColor.To(); set { vaLinesColor = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "ValueAreaColor", GroupName = "Colors")]
        public Color ValueAreaColor { get => vaColor.To(); set { vaColor = value.To(); CreateEvent(); } }

        /// <summary>
        /// The alert properties from here down assign their fields directly without calling
        /// CreateEvent, so changing them does not go through it the way the filter and display
        /// settings do.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "ApproximationAlert", GroupName = "Alerts")]
        public bool UseApproximationAlert { get => useApproximationAlert; set => useApproximationAlert = value; }


        [Display(ResourceType = typeof(Strings), Name = "ApproximationFilter", GroupName = "Alerts")]
        public int ApproximationFilter { get => approximationFilter; set => approximationFilter = value; }



        [Display(ResourceType = typeof(Strings), Name = "ChangingLevelAlert", GroupName = "Alerts")]
        public bool UseAlerts { get => useAlerts; set => useAlerts = value; }


        /// <summary>
        /// Holds a file name, by default the bare relative name sound.wav with no directory.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "AlertFile", GroupName = "Alerts")]
        public string AlertFile { get => alertFile; set => alertFile = value; }


        /// <summary>
        /// Unlike the other colours in this class, these two are private fields with no public
        /// counterpart, so outside code reaches them only through these WPF-typed properties.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "Alerts")]
        public Color AlertForeColor { get => alertForeColor.To(); set => alertForeColor = value.To(); }


        [Display(ResourceType = typeof(Strings), Name = "BackGround", GroupName = "Alerts")]
        public Color AlertBGColor { get => alertBGColor.To(); set => alertBGColor = value.To(); }

        /// <summary>
        /// A dark red at alpha 30 of 255, so the value area fill is mostly transparent beneath
        /// lines drawn in vaLinesColor.
        /// </summary>
        public System.Drawing.Color vaColor = System.Drawing.Color.FromArgb(30, 128, 0, 2);
        public System.Drawing.Color vaLinesColor = System.Drawing.Color.Maroon;
        private bool showValueArea = true;
        private bool showVolumes = true;
        public System.Drawing.Color cl = System.Drawing.Color.Aqua;

        /// <summary>
        /// The defaults are Volume clusters, a daily period, accumulated volume display and a line
        /// width of 1, and filter starts at 0.
        /// </summary>
        private MiddleClusterType clusterType = MiddleClusterType.Volume;
        private Period periodValue = Period.Daily;
        private int filter;
        private VolumeVizualizationType vizualizationType = VolumeVizualizationType.Accumulated;
        private int lineWidth = 1;

        private bool useApproximationAlert;
        /// <summary>
        /// approximationFilter defaults to 3 even though the alert that uses it starts switched
        /// off.
        /// </summary>
        private int approximationFilter = 3;
        private bool useAlerts;

        private string alertFile = "sound.wav";
        private System.Drawing.Color alertForeColor = System.Drawing.Color.FromArgb(255, 247, 249, 249);
        private System.Drawing.Color alertBGColor = System.Drawing.Color.FromArgb(255, 75, 72, 72);


        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }

        /// <summary>
        /// The Display attributes give each member a localized label through Strings. All is the
        /// only member whose resource key differs from its own name.
        /// </summary>
        [Serializable]
        public enum Period
        {
            [Display(ResourceType = typeof(Strings), Name = "Hourly")]
            Hourly,
            [Display(ResourceType = typeof(Strings), Name = "Daily")]
            Daily,
            [Display(ResourceType = typeof(Strings), Name = "Weekly")]
            Weekly,
            [Display(ResourceType = typeof(Strings), Name = "Monthly")]
            Monthly,
            [Display(ResourceType = typeof(Strings), Name = "AllPeriodtxt")]
            All,
        }

        [Serializable]
        public enum VolumeVizualizationType
        {
            [Display(ResourceType = typeof(Strings), Name = "AtStart")]
            AtStart,
            [Display(ResourceType = typeof(Strings), Name = "Accumulated")]
            Accumulated
        }

        public override string ToString()
        {
            return DynamicLevels.Lang;
        }
    }
}
