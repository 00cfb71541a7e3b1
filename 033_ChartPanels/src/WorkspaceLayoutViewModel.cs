/*
 * Workspace item for one layout. LoadPanels adds the workspace panels tagged with the layout's id,
 * marks dock panels main when the layout is main, and then sets the expander state.
 * IsAllowedLayoutItem admits only panels that have no layout id.
 */
#nullable enable
using BRARIVIA.Docking.Settings;

internal sealed class WorkspaceLayoutViewModel : WorkspaceItemViewModel
{
    private readonly WorkspaceSettings _wokrspace;

    public WorkspaceLayoutViewModel(
        WorkspaceEditorViewModel layoutManager,
        WorkspaceSettings settings,
        LayoutSettings layout) 
        : base(layoutManager, settings, layout)
    {
        _wokrspace = settings;
    }

    public void LoadPanels(LayoutSettings layout)
    {
        // The Where and Select run lazily, so CreatePanel is called only as AddRange enumerates
        // the sequence.
        var collection = _wokrspace.Panels
                                   .Where(pp => pp.LayoutId == layout.Id)
                                   .Select(pp =>
                                   {
                                       var item = CreatePanel(pp);

                                       if (item is DockPanelItem dockItem)
                                           dockItem.IsMain = layout.IsMain;

                                       return item;
                                   });

        ItemsSource.AddRange(collection);

        // No loaded panels gives null, leaving the expander undetermined; one or more panels gives
        // true.
        IsExpanded =  !ItemsSource.Any() ? null : true;
    }

    protected override bool IsAllowedLayoutItem(
        WorkspaceSettings rootWrapperSettings,
        LayoutSettings layoutSettings, PanelSettings panel)
    {
        // The workspace and layout arguments are ignored; a panel passes only when its LayoutId is
        // null, empty or whitespace.
        return string.IsNullOrWhiteSpace(panel.LayoutId);
    }

    public override string ToString()
    {
        // A null Name shows as an empty string.
        return Name ?? string.Empty;
    }
}
