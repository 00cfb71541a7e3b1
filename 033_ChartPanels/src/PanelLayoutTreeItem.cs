using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tree node for one workspace layout whose children are the workspace panels attached to that
/// layout. PopulateChildren fills the node, and the overridden membership test decides which panels
/// the base class treats as belonging to the current layout.
/// </summary>
internal sealed class PanelLayoutTreeItem : WorkspaceLayoutViewModel2
{
    private readonly WorkspaceManagerViewModel workspaceManager;

    public PanelLayoutTreeItem(WorkspaceManagerViewModel workspaceManager, BRARIVIA.Docking.ViewModels.Layouts.LayoutViewModel layout, IConnectorSettingsCollection connectorSettings) : base(workspaceManager, layout, connectorSettings)
    {
        this.workspaceManager = workspaceManager;
    }

    public void PopulateChildren(BRARIVIA.Docking.ViewModels.Layouts.LayoutViewModel layout)
    {
        // Only panels whose LayoutId equals this layout's Id are taken, and each is turned into a
        // child item by CreateItem.
        IEnumerable<IDrawingObjectItem> items = workspaceManager.Workspace.ActualPanelsSource
            .Where(panel => panel.LayoutId == layout.Id)
            .Select<BRARIVIA.Docking.ViewModels.Panels.IPanelViewModel, IDrawingObjectItem>(CreateItem);
        // AddRange appends to whatever ItemsSource already holds; it does not clear it first.
        ItemsSource.AddRange(items);
        // An empty node gets null rather than false, leaving IsExpanded in its third state.
        this.IsExpanded = ItemsSource.Any() ? true : null;
    }

    /// <summary>
    /// Single panels never count. Any other panel counts only when its LayoutId is null, empty or
    /// whitespace.
    /// </summary>
    protected override bool IsCurrentLayoutContainsChild(BRARIVIA.Docking.ViewModels.Panels.IPanelViewModel panel, BRARIVIA.Docking.ViewModels.Layouts.LayoutViewModel layout)
    {
        if (panel is BRARIVIA.Docking.ViewModels.Panels.ISinglePanelViewModel)
        {
            return false;
        }
        return string.IsNullOrWhiteSpace(panel.LayoutId);
    }

    public override string ToString()
    {
        return Name;
    }
}
