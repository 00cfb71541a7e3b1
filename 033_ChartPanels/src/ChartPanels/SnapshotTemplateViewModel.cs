using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common.Settings;

namespace ChartPanels
{
    /// <summary>
    /// Snapshot list of one chart panel: a snapshot keeps all of a chart's settings, so applying
    /// one replaces them and saving one takes them whole.
    /// </summary>
    internal sealed class SnapshotTemplateViewModel : ChartTemplateEditorBase
    {
        private readonly ChartPanelViewModel2 chartPanel;

        internal SnapshotTemplateViewModel(ChartPanelViewModel2 panel, SettingsGroup settings, FavoriteChartTemplatesViewModel favorites, IChartTemplateReader templateReader)
            : base(panel, settings, favorites, favorites.Snapshots, templateReader)
        {
            chartPanel = panel;
        }

        public override string ToString() => Strings.SnapshotName;

        protected override void ApplyTemplate(ChartSettings settings) => chartPanel.ApplyChartSettings(settings);

        protected override object GetParameter() => chartPanel.FilterDrawingObjects();

        protected override string GetTemplateKey() => Strings.SnapshotName;
    }
}
