/*
 * Represents one workspace layout as a tree node whose children are item view models for the
 * panels it holds, built from the workspace at construction. CreateItem picks the item class by
 * panel type, and AddPanel, RemovePanel and MovePanelToLayout then edit ItemsSource directly. A
 * CollectionChanged handler keeps Count in step with ItemsSource and expands the node once it has
 * items, while OnModelPropertyChangedCore mirrors the layout's Name and IsActive. The handler is
 * detached on managed disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using Utils.Common;

internal abstract class WorkspaceLayoutViewModel2 : ModelNodeViewModel<LayoutViewModel>, IActivatable2
{
    private readonly WorkspaceManagerViewModel _service;
    private readonly LayoutViewModel _layout;
    private readonly IConnectorSettingsCollection _settingsLocalization;
    private int _count;

    private bool _isActive;
    private readonly DrawingObjectType _type = DrawingObjectType.Layout;

    protected WorkspaceLayoutViewModel2(WorkspaceManagerViewModel service, LayoutViewModel layout, IConnectorSettingsCollection settingsLocalization)
        : base(layout)
    {
        if (service == null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        if (settingsLocalization == null)
        {
            throw new ArgumentNullException(nameof(settingsLocalization));
        }

        // These fields must be set before the enumeration below runs, because CreateItem reads
        // _service and _settingsLocalization while the collection consumes the lazy iterator.
        _service = service;
        _layout = layout;
        _settingsLocalization = settingsLocalization;

        IsActive = layout.IsActive;
        Name = layout.Name;

        var items = EnumeratePanelItems(service.Workspace, layout);
        ItemsSource = new DXObservableCollection<IDrawingObjectItem>(items);
        ItemsSource.CollectionChanged += ItemsCollectionChanged;
        // A layout with no panels gets a null IsExpanded rather than false, and Count is set
        // directly because the handler only sees later changes.
        IsExpanded = ItemsSource.Any() ? true : (bool?)null;

        Count = ItemsSource.Count;
    }

    public int Count
    {
        get => _count;
        set => SetProperty(ref _count, value);
    }

    public void AddPanel(PanelViewModelBase removeViewModel)
    {
        // Duplicates are detected only among LayoutPanelViewModel items whose Model is this panel;
        // a match makes the call do nothing.
        if (ItemsSource.OfType<LayoutPanelViewModel>().Any(pvm => pvm.Model == removeViewModel))
        {
            return;
        }

        var item = CreateItem(removeViewModel);
        ItemsSource.Add(item);
    }

    public void RemovePanel(PanelViewModelBase removeViewModel)
    {
        // ToArray snapshots the matches, so removing them does not modify ItemsSource while it is
        // being enumerated.
        foreach (var childPanelViewModel in ItemsSource.OfType<LayoutPanelViewModel>().Where(pvm => pvm.Model == removeViewModel).ToArray())
        {
            ItemsSource.Remove(childPanelViewModel);
        }
    }

    public WorkspaceLayoutViewModel2 MovePanelToLayout(LayoutPanelViewModel asPanelViewModel, string id)
    {
        // The panel leaves this layout first and joins the target only if it is not already there;
        // the target layout is returned to the caller.
        var newWorkspaceLayout = _service.FindWorkspaceById(id);
        ItemsSource.Remove(asPanelViewModel);

        if (newWorkspaceLayout.ItemsSource.All(pvm => pvm != asPanelViewModel))
        {
            newWorkspaceLayout.ItemsSource.Add(asPanelViewModel);
        }

        return newWorkspaceLayout;
    }

    protected virtual IEnumerable<IDrawingObjectItem> EnumeratePanelItems(
        WorkspaceViewModel workspace,
        LayoutViewModel layout)
    {
        // A layout whose Id is null or whitespace also lists every single panel of the workspace,
        // ahead of the panels assigned to it.
        if (layout.Id.IsNullOrWhiteSpace())
        {
            foreach (var singlePanel in workspace.SinglePanelsSource)
            {
                yield return CreateItem(singlePanel);
            }
        }

        var layouts = workspace.ActualPanelsSource.Where(
            instance => IsCurrentLayoutContainsChild(instance, layout));

        foreach (var layoutPanel in layouts)
        {
            yield return CreateItem(layoutPanel);
        }
    }

    protected virtual bool IsCurrentLayoutContainsChild(IPanelViewModel instance, LayoutViewModel layout)
    {
        // Membership is a plain match of the panel's LayoutId against the layout's Id, which
        // subclasses may override.
        return instance.LayoutId == layout.Id;
    }

    protected IDrawingObjectItem CreateItem(IPanelViewModel viewModel)
    {
        IDrawingObjectItem workspaceItemViewModel;

        // A SinglePanelViewModel gives a SinglePanelItemViewModel. A PanelViewModel whose
        // DataContext is a ChartPanelViewModel2 gives a TimeFramePanelViewModel, and any other
        // PanelViewModel gives a LayoutPanelViewModel. Any other type throws.
        var theme = viewModel as SinglePanelViewModel;

        if (theme != null)
        {
            workspaceItemViewModel = new SinglePanelItemViewModel(_service, theme, _settingsLocalization).SetParentViewModel(this);
        }
        else
        {
            var panelViewModel = viewModel as PanelViewModel;

            if (panelViewModel != null)
            {
                var oldPanelLayout = panelViewModel.DataContext as ChartPanelViewModel2;

                if (oldPanelLayout != null)
                {
                    workspaceItemViewModel = new TimeFramePanelViewModel(_service, this, panelViewModel, oldPanelLayout, _settingsLocalization).SetParentViewModel(this);
                }
                else
                {
                    workspaceItemViewModel = new LayoutPanelViewModel(_service, this, panelViewModel, _settingsLocalization).SetParentViewModel(this);
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(viewModel));
            }
        }

        return workspaceItemViewModel;
    }

    private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Count = ItemsSource.Count;

        // IsExpanded is set to true when items exist but is left unchanged when the last item is
        // removed.
        if (Count > 0){
            IsExpanded = true;
        }
    }

    protected override void OnModelPropertyChangedCore(object sender, string propertyName)
    {
        base.OnModelPropertyChangedCore(sender, propertyName);

        switch (propertyName)
        {
            case nameof(LayoutViewModel.Name):
                Name = _layout.Name;
                break;
            case nameof(LayoutViewModel.IsActive):
                IsActive = _layout.IsActive;
                break;
        }
    }

    public override DrawingObjectType ItemType => _type;

    protected override void DisposeManaged(bool disposing)
    {
        base.DisposeManaged(disposing);

        // Unsubscribing happens only on an explicit dispose call, not when disposing is false.
        if (!disposing)
        {
            return;
        }

        ItemsSource.CollectionChanged -= ItemsCollectionChanged;
    }

    public bool IsActive
    {
        get => _isActive;
        set => SetProperty(ref _isActive, value);
    }
}
