/*
 * Wraps one docked panel's settings as a node in the workspace editor tree, below a parent
 * workspace item. At construction the panel's parameter object picks the panel kind, a summary
 * text and the contracts it uses, and the display name comes from that kind unless the stored
 * title is usable. Problems are rebuilt from the parent, the panel's layout id and the workspace
 * layouts, and fed into the editor's overall HasProblems flag. Delete and Activate update the
 * editor's per-kind counters and write the edited layout assignment or removal back into the
 * workspace settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.AllPrices;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Platform.Settings.SmartTape;

internal class DockPanelItem : ViewModelBase, IWorkspaceTreeItem, IActivatableItem, IItemsHost<IActivatableItem>,
    IProblemTreeNode, IDropTargetValidator, ChartPanels.IDeletable
{
    #region Private fields

    /// <summary>
    /// Stored titles made of this prefix followed only by digits are swapped for the kind-based
    /// default name, so "TdChartControlAdapter12" is never shown; the match ignores case.
    /// </summary>
    private static readonly Regex UnacceptableTitle = new("^TdChartControlAdapter\\d+$",
        RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

    /// <summary>
    /// Not readonly: CanDrag reassigns it to the node being dragged over, and Activate and
    /// BuildProblems then read that parent's Id.
    /// </summary>
    private WorkspaceItemViewModel Parent;
    private readonly WorkspaceSettings _workspaceSettings;
    private bool? _isExpanded;
    private readonly PanelSettings _panel;
    private string _displayParameter;
    private bool _isDeleted;
    private readonly ObservableCollection<FixItemViewModel> _problems = new();
    private IEnumerable<ContractIdentifier> _contractIdentifiers;
    private readonly WorkspaceEditorViewModel _workspace;
    private bool _isMain;
    private readonly string _name;
    private DrawingObjectType _itemType;
    private readonly DXObservableCollection<IActivatableItem> _itemsSource;
    private readonly ICommand _deleteCommand;

    #endregion
    /// <summary>
    /// All four arguments are required because SetPanelData already reads the parent, the panel,
    /// the workspace settings and the editor through RefreshProblems.
    /// </summary>
    public DockPanelItem(WorkspaceEditorViewModel workspace, WorkspaceItemViewModel parent, WorkspaceSettings workspaceSettings,
        PanelSettings panelSettings)
    {
        if(workspace is null)
        {
            throw new ArgumentNullException(nameof(workspace));
        }
        
        if(parent is null)
        {
            throw new ArgumentNullException(nameof(parent));
        }

        if(workspaceSettings is null)
        {
            throw new ArgumentNullException(nameof(workspaceSettings));
        }

        if(panelSettings is null)
        {
            throw new ArgumentNullException(nameof(panelSettings));
        }
        
        _workspace = workspace;
        Parent = parent;
        _workspaceSettings = workspaceSettings;
        _panel = panelSettings;
        _itemsSource = new DXObservableCollection<IActivatableItem>();
        // Must run before the name is chosen, since GetDefaultName switches on the ItemType that
        // SetPanelData assigns.
        SetPanelData(panelSettings.Parameter);
        
        _name = panelSettings.Title is null || UnacceptableTitle.IsMatch(panelSettings.Title)
            ? GetDefaultName()
            : panelSettings.Title;
        
        _deleteCommand = new DelegateCommand(OnDelete);
    }

    #region Public properties
    public PanelSettings Panel => _panel;
    
    public string DisplayParameter
    {
        get => _displayParameter;
        private set => _displayParameter = value;
    }

    public bool IsDeleted
    {
        get => _isDeleted;
        private set => _isDeleted = value;
    }

    public ObservableCollection<FixItemViewModel> Problems => _problems;

    public void Refresh()
    {
        ViewModelExtensions.FixAllProblems<IActivatableItem>(this);
    }

    public IEnumerable<ContractIdentifier> ContractIdentifiers
    {
        get => _contractIdentifiers;
        private set => _contractIdentifiers = value;
    }

    protected WorkspaceEditorViewModel GetWorkspace() => _workspace;

    public bool IsMain
    {
        get => _isMain;
        set => _isMain = value;
    }

    /// <summary>
    /// Rebuilds this node's problem list in place; when isSettingsPageView is true the editor's
    /// flag is recomputed over every tree item, so it can also drop back to false.
    /// </summary>
    protected void RefreshProblems(bool isSettingsPageView)
    {
        var problems = BuildProblems();
        
        ViewModelExtensions.SyncProblems(Problems, problems);

        if (isSettingsPageView)
        {
            GetWorkspace().HasProblems = ViewModelExtensions.HasAnyProblems<IActivatableItem>(GetWorkspace().ItemsSource);
        }
    }

    /// <summary>
    /// Flags a panel whose parent has an empty Id while it still names a layout that no workspace
    /// layout has; when Layouts is empty, All is true, so any non-null LayoutId is flagged.
    /// </summary>
    protected virtual IEnumerable<FixItemViewModel> BuildProblems()
    {
        if(Parent.Id == string.Empty
           && Panel.LayoutId is not null
           && _workspaceSettings.Layouts.All(IsForeignLayout))
        {
            var panelIsDeleted = new FixItemViewModel("panelIsDeleted", Strings.PanelWithoutLayout, null);
            yield return panelIsDeleted;
        }
    }

    protected virtual void OnParameterChanged(object parameter)
    {
    }
    #endregion

    /// <summary>
    /// Falls back to the panel kind's localized label; a chart uses its time frame title, and the
    /// drawing object kinds and unknown kinds keep Panel.Title, which may be null.
    /// </summary>
    private string GetDefaultName()
    {
        return _itemType switch
        {
            DrawingObjectType.Watchlist => Strings.Watchlist,
            DrawingObjectType.SmartDOM => Strings.SmartDOMMenu,
            DrawingObjectType.SmartTape => Strings.SmartTapeMenu,
            DrawingObjectType.BidAskTape => Strings.BidAskTape,
            DrawingObjectType.AllPrices => Strings.AllPricesMenu,
            DrawingObjectType.Chart
                // ReSharper disable once PatternIsPreferred
                => _panel.Parameter is ChartSettings chartSettings
                    ? chartSettings.TimeFrame.GetTimeFrameTitle()
                    : Strings.ChartMenu,
            DrawingObjectType.DrawingObject or DrawingObjectType.DrawingObjectsList
                => Panel.Title,
            _ => Panel.Title
        };
    }

    /// <summary>
    /// An explicit ContractIdentifier wins over the plain ContractId, and a settings object with
    /// neither yields an empty sequence rather than null.
    /// </summary>
    private IEnumerable<ContractIdentifier> GetContracts(IContractSettings contract)
    {
        // ReSharper disable once ConvertIfStatementToReturnStatement
        if(contract.ContractIdentifier is { } ci)
        {
            return new[] { ci };
        }

        // ReSharper disable once InvertIf
        if(contract.ContractId is { } ci2)
        {
            return new[] { new ContractIdentifier(ci2) };
        }

        return Array.Empty<ContractIdentifier>();
    }
    
    /// <summary>
    /// ContractIdentifiers is returned as is; only the older Contracts list is converted, one
    /// identifier per entry.
    /// </summary>
    private IEnumerable<ContractIdentifier> GetContracts(WatchlistSettings list)
    {
        // ReSharper disable once ConvertIfStatementToReturnStatement
        if(list.ContractIdentifiers is not null)
        {
            return list.ContractIdentifiers;
        }

        // ReSharper disable once InvertIf
        if(list.Contracts is not null)
        {
            return list.Contracts.Select(x => new ContractIdentifier(x)).ToArray();
        }

        return Array.Empty<ContractIdentifier>();
    }
    
    /// <summary>
    /// Each known settings type sets the summary text, the kind and the contracts; for an unknown
    /// or null parameter the kind is None and ContractIdentifiers is not assigned.
    /// </summary>
    private void SetPanelData(object? param)
    {
        switch(param)
        {
            case WatchlistSettings list:
                // Counts ContractIdentifiers first, then Contracts, then 0; with
                // ContractIdentifiers null and three Contracts this shows the label followed by ":
                // 3".
                DisplayParameter =
                    $"{Strings.ShortInstrumentsCount}: {list.ContractIdentifiers?.Length ?? list.Contracts?.Length ?? 0}";
                ItemType = DrawingObjectType.Watchlist;
                ContractIdentifiers = GetContracts(list);
                break;
            case SmartDOMSettings smartDom:
                // A DOM shows its account and time-in-force joined by ", ", and a null account
                // leaves the text after "Account: " empty.
                DisplayParameter =
                    string.Join(
                        ", ",
                        $"{Strings.Account}: {smartDom.SelectedAccountID ?? string.Empty}",
                        $"TIF: {smartDom.SelectedTif}");
                ItemType = DrawingObjectType.SmartDOM;
                ContractIdentifiers = GetContracts(smartDom);
                break;
            case SmartTapeSettings smartTape:
                DisplayParameter = string.Empty;
                ItemType = DrawingObjectType.SmartTape;
                ContractIdentifiers = GetContracts(smartTape);
                break;
            case BidAskTapeSettings bidAskTapeSettings:
                DisplayParameter = string.Empty;
                ItemType = DrawingObjectType.BidAskTape;
                ContractIdentifiers = GetContracts(bidAskTapeSettings);
                break;
            case ChartSettings chartSettings:
                DisplayParameter = string.Empty;
                ItemType = DrawingObjectType.Chart;
                ContractIdentifiers = GetContracts(chartSettings);
                break;
            case AllPricesSettings allPricesSettings:
                DisplayParameter = string.Empty;
                ItemType = DrawingObjectType.AllPrices;
                ContractIdentifiers = GetContracts(allPricesSettings);
                break;
            default:
                DisplayParameter = string.Empty;
                ItemType = DrawingObjectType.None;
                break;
        }

        // Runs after the switch, so overrides already see the new ItemType and contracts.
        OnParameterChanged(param);
        RefreshProblems(false);

        // Can only set the editor's flag, never clear it, so one panel with a problem keeps it
        // raised until a full recompute through RefreshProblems(true).
        if(!GetWorkspace().HasProblems)
        {
            GetWorkspace().HasProblems = Problems.Any();
        }
    }

    public bool? IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value, nameof(IsExpanded));
    }

    public string Name => _name;

    public DrawingObjectType ItemType
    {
        get => _itemType;
        private set => _itemType = value;
    }

    public DXObservableCollection<IActivatableItem> ItemsSource => _itemsSource;

    /// <summary>
    /// Decrements the editor counter for the panel kind; Watchlist, drawing object and None kinds
    /// have no counter here and skip straight to removal.
    /// </summary>
    public virtual void Delete()
    {
        switch(ItemType)
        {
            case DrawingObjectType.AllPrices:
                GetWorkspace().TotalAllPrices--;
                break;
            case DrawingObjectType.BidAskTape:
                GetWorkspace().TotalBidAskTapes--;
                break;
            case DrawingObjectType.Chart:
                GetWorkspace().TotalCharts--;
                break;
            case DrawingObjectType.SmartDOM:
                GetWorkspace().TotalSmartDOM--;
                break;
            case DrawingObjectType.SmartTape:
                GetWorkspace().TotalSmartTapes--;
                break;
        }

        Parent.RemoveItem(this);
        GetWorkspace().RefreshCounters();
        // Only marks the node; the panel stays in the workspace settings until Activate removes
        // it.
        IsDeleted = true;
    }

    /// <summary>
    /// Panels other than charts keep no drawing objects, so there is nothing to recount.
    /// </summary>
    public virtual void RecalculateDrawingObjectCount()
    {
    }

    /// <summary>
    /// Writes edits back to the settings: a non-main panel is moved to its parent's layout when
    /// that parent has a non-empty Id, and a deleted panel is dropped from the panel list.
    /// </summary>
    public virtual void Activate()
    {
        if(!IsMain)
        {
            if(Parent.Id != string.Empty)
            {
                Panel.LayoutId = Parent.Id;
            }
        }

        if(IsDeleted)
        {
            _workspaceSettings.Panels.Remove(Panel);
        }
    }

    /// <summary>
    /// Dropping onto a workspace item is allowed only as an insert into that node and only when the
    /// item does not already hold this panel; dropping beside another panel is allowed only when
    /// that panel's parent does not hold this one.
    /// </summary>
    bool IDropTargetValidator.CanDrop(IProblemTreeNode source, DropTargetType target)
    {
        if(source is WorkspaceItemViewModel workspaceItem)
        {
            if(target == DropTargetType.InsertRowsIntoNode && !workspaceItem.ItemsSource.Contains(this))
            {
                return true;
            }

            return false;
        }

        if(source is DockPanelItem panelItem)
        {
            if(!panelItem.Parent.ItemsSource.Contains(this) && target != DropTargetType.InsertRowsIntoNode)
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Adopts the source's parent, or the source itself when it is a workspace item, keeping the
    /// old parent when the source is neither, then refreshes problems across the whole editor; it
    /// returns false for every source.
    /// </summary>
    bool IDropTargetValidator.CanDrag(IProblemTreeNode source)
    {
        var workspaceItem = source as WorkspaceItemViewModel;
        var parentItem = (source as DockPanelItem)?.Parent;

        Parent = workspaceItem ?? parentItem ?? Parent;

        RefreshProblems(true);
        
        return false;
    }

    public override string ToString() => Name;

    public ICommand DeleteCommand => _deleteCommand;

    private void OnDelete()
    {
        Delete();
    }

    /// <summary>
    /// Used with All in BuildProblems: every layout being foreign means none has the panel's
    /// LayoutId.
    /// </summary>
    private bool IsForeignLayout(LayoutSettings layout)
    {
        return layout.Id != Panel.LayoutId;
    }
}
