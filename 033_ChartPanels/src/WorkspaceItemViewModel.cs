/*
 * Represents one layout in a workspace tree. It gathers the workspace's panels that belong to the
 * layout, wraps each as a chart or plain dock panel item, and keeps a live count of them. Creating
 * each panel also bumps a per-type total on the editor view model, so the editor's totals grow
 * with every chart, tape, DOM or price panel built here. Removed panels are remembered and handed
 * to RefreshAll when the node is activated. Refresh runs the shared problem-fixing pass over the
 * node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Docking.Settings;

internal abstract class WorkspaceItemViewModel : ViewModelBase, IActivatableItem, IItemsHost<IActivatableItem>, IProblemTreeNode
{
    private readonly WorkspaceEditorViewModel _mainViewModel;
    private readonly WorkspaceSettings _workspaceSettings;
    private readonly LayoutSettings _settings;
    private readonly List<IActivatableItem> _deletedPanelItems = new();
    
    private int _count;
    private bool? _isExpanded = true;
    private readonly string _name;
    private readonly DrawingObjectType _itemType = DrawingObjectType.Layout;
    private readonly ObservableCollection<FixItemViewModel> _problems = new();

    protected WorkspaceItemViewModel(WorkspaceEditorViewModel mainViewModel, WorkspaceSettings workspaceSettings, LayoutSettings settings)
    {
        if (mainViewModel == null)
            throw new ArgumentNullException(nameof(mainViewModel));

        if (settings == null)
            throw new ArgumentNullException(nameof(settings));

        _mainViewModel = mainViewModel;
        _workspaceSettings = workspaceSettings;
        _settings = settings;
        _name = settings.Name;
        // The query runs while the collection is built, calling the virtual IsAllowedLayoutItem
        // and CreatePanel from inside this constructor, before any derived constructor body has
        // run.
        ItemsSource = new DXObservableCollection<IActivatableItem>(workspaceSettings.Panels
            .Where(d => IsAllowedLayoutItem(workspaceSettings, settings, d))
            .Select(CreatePanel));

        // Set by hand because the CollectionChanged handler is attached only afterwards; a null
        // IsExpanded marks a layout with no panels.
        Count = ItemsSource.Count;
        IsExpanded = ItemsSource.Any() ? true : null;
        
        ItemsSource.CollectionChanged += ItemsSourceChanged;
    }

    public int Count
    {
        get => _count;
        set => SetProperty(ref _count, value);
    }

    public bool? IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }

    public string Name
        => _name;

    public DrawingObjectType ItemType
        => _itemType;

    public ObservableCollection<FixItemViewModel> Problems
        => _problems;

    public void Refresh()
    {
        ViewModelExtensions.FixAllProblems<IActivatableItem>(this);
    }

    public DXObservableCollection<IActivatableItem> ItemsSource { get; }
    
    public string Id
        => _settings.Id;

    public IEnumerable<ContractIdentifier> GetContractIdentifiers()
    {
        // Only DockPanelItem entries contribute; a panel whose ContractIdentifiers is null adds
        // nothing instead of failing.
        return ItemsSource?.OfType<DockPanelItem>().SelectMany(d => d.ContractIdentifiers ?? Enumerable.Empty<ContractIdentifier>());
    }

    public void RemoveItem(DockPanelItem panelItem)
    {
        ItemsSource.Remove(panelItem);
        
        // Kept so Activate can pass removed panels to RefreshAll.
        _deletedPanelItems.Add(panelItem);
    }

    protected virtual bool IsAllowedLayoutItem(WorkspaceSettings workspaceSettings, LayoutSettings settings, PanelSettings d)
        => d.LayoutId == settings.Id;

    protected IActivatableItem CreatePanel(PanelSettings d)
    {
        DockPanelItem panelItem;

        // A panel whose Parameter is ChartSettings gets the chart-specific view model; any other
        // panel, including one with no Parameter, becomes a plain DockPanelItem.
        if (d is PanelSettings { Parameter: ChartSettings chartSettings })
        {
            panelItem = new ChartPanelViewModel(_mainViewModel, this, _workspaceSettings, d, chartSettings)
                .SetParentViewModel(this);
        }
        else
        {
            panelItem = new DockPanelItem(_mainViewModel, this, _workspaceSettings, d).SetParentViewModel(this);
        }

        // Only these five types are tallied; other item types add to no total.
        switch (panelItem.ItemType)
        {
            case DrawingObjectType.AllPrices:
                _mainViewModel.TotalAllPrices++;
                break;
            case DrawingObjectType.Chart:
                _mainViewModel.TotalCharts++;
                break;
            case DrawingObjectType.SmartTape:
                _mainViewModel.TotalSmartTapes++;
                break;
            case DrawingObjectType.SmartDOM:
                _mainViewModel.TotalSmartDOM++;
                break;
            case DrawingObjectType.BidAskTape:
                _mainViewModel.TotalBidAskTapes++;
                break;
            default:
                break;
        }

        return panelItem;
    }

    void ItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Keeps Count in step after adds and removes, including those made by RemoveItem.
        Count = ItemsSource.Count;
    }

    public virtual void Activate()
    {
        ViewModelExtensions.RefreshAll(this, _deletedPanelItems);
    }
}
