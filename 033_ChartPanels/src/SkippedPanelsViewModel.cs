/*
 * Layout view model that lists the workspace's panels flagged SkipOnLoad, under a layout named by
 * the SkippedLoadPanels string. It watches its own item collection and, once that collection is
 * empty, removes itself from the manager and disposes. Managed disposal unhooks that handler.
 */
#nullable enable

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Workspaces;

internal sealed class SkippedPanelsViewModel : WorkspaceLayoutViewModel2
{
    private readonly WorkspaceManagerViewModel _manager;

    public SkippedPanelsViewModel(WorkspaceManagerViewModel manager, IConnectorSettingsCollection settings)
        : base(manager,
               new LayoutViewModel(new LayoutSettings
               {
                   Id = nameof(BRARIVIA.Localization.Strings.SkippedLoadPanels),
                   Name = BRARIVIA.Localization.Strings.SkippedLoadPanels
               }),
               settings)
    {
        _manager = manager;
        ((ObservableCollection<IDrawingObjectItem>)ItemsSource).CollectionChanged += ItemSourceOnCollectionChanged;
    }

    private void ItemSourceOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A change that leaves at least one item returns here, so only emptying the collection
        // removes and disposes this view model.
        if (ItemsSource.Any() ) return;

        _manager.ItemsSource.Remove(this);
        Dispose();
    }

    protected override IEnumerable<IDrawingObjectItem> EnumeratePanelItems(WorkspaceViewModel wrapper, LayoutViewModel layout)
    {
       // Only panels with SkipOnLoad set become items; the layout argument plays no part in the
       // filter.
       return wrapper.PanelsSource.Where(p => p.SkipOnLoad).Select(CreateItem);
    }
    protected override void DisposeManaged(bool disposing)
    {
        base.DisposeManaged(disposing);
        if (!disposing) return;
        ((ObservableCollection<IDrawingObjectItem>)ItemsSource).CollectionChanged -= ItemSourceOnCollectionChanged;
    }
}
