/*
 * Groups the panels that were not loaded: those flagged to skip on load, or those whose layout id
 * matches no layout in the workspace. It removes itself from the editor's items once it holds
 * nothing.
 */
using System.Linq;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;
using Utils.Common;

internal sealed class SkippedLoadPanel : WorkspaceItemViewModel
{
    private readonly WorkspaceEditorViewModel _layoutInfo;

    public SkippedLoadPanel(WorkspaceEditorViewModel layoutInfo, WorkspaceSettings workspaceSettings)
        : base(layoutInfo, workspaceSettings, new LayoutSettings { Id = "SkippedLoadedLayouts", Name = Strings.SkippedLoadPanels })
    {
        _layoutInfo = layoutInfo;
        // Fires on every change. Only a change that leaves ItemsSource empty detaches this panel
        // from the editor.
        ItemsSource.CollectionChanged += (_, _) =>
        {
            if (ItemsSource.Any())
                return;

            _layoutInfo.ItemsSource.Remove(this);
        };
    }

    protected override bool IsAllowedLayoutItem(WorkspaceSettings workspaceSettings, LayoutSettings layoutSettings, PanelSettings panelSettings)
    {
        // Panels without a layout id are never collected here.
        if (panelSettings.LayoutId.IsNullOrWhiteSpace())
            return false;

        return panelSettings.SkipOnLoad || workspaceSettings.Layouts.All(x => x.Id != panelSettings.LayoutId);
    }
}
