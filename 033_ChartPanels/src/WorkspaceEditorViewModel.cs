/*
 * Backs a workspace editor dialog. When a WorkspaceSettings arrives as the view parameter, the
 * class parses its layout string into an XtraDocument on a worker thread. It builds the list of
 * editable items, with the main layout first, then the other layouts, then a skipped-panels node
 * when that node has entries, and computes instrument and module counters. Layouts the user
 * detaches wait in a pending list until OK, when a worker thread activates them and then every
 * listed item, ensures an active layout, sets panel visibility and strips orphaned docking panels
 * from the layout string. If saving throws, the workspace is reloaded from its backup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Docking.DXSerialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class WorkspaceEditorViewModel : ViewModelBase
{
    /// <summary>
    /// Layouts taken out of ItemsSource by DetachItem; ApplyChanges activates these before the
    /// items that are still listed.
    /// </summary>
    private readonly List<IActivatableItem> _layoutsForRemoval;
    private readonly IWorkspaceProvider _workspaceProvider;
    private readonly IXtraDocumentParser _xtraDocumentParser;
    private IActivatableItem _selected;
    private bool _isBusy;
    private ObservableCollection<IActivatableItem> _items;
    private int _totalLayouts;
    private int _totalInstruments;
    private int _totalCharts;
    private int _totalDrawingObjects;
    private int _totalSmartTapes;
    private int _totalBidAskTapes;
    private int _totalAllPrices;
    private int _totalSmartDOM;
    /// <summary>
    /// Document from the most recent load, assigned on the worker thread; it is a new empty
    /// document when the layout string is null or whitespace, and ReadPanelSize queries it.
    /// </summary>
    private XtraDocument _xtraDocument;
    private bool _hasProblems;
    private bool _hasManyModules;
    private WorkspaceSettings _workspace;

    public WorkspaceEditorViewModel(
        IWorkspaceProvider workspaceProvider,
        IXtraDocumentParser xtraDocumentParser)
    {
        if (workspaceProvider is null)
            throw new ArgumentNullException(nameof(workspaceProvider));

        if (xtraDocumentParser is null)
            throw new ArgumentNullException(nameof(xtraDocumentParser));

        _workspaceProvider = workspaceProvider;
        _xtraDocumentParser = xtraDocumentParser;
        _layoutsForRemoval = new List<IActivatableItem>();

        // Delete is enabled only while the selected item implements IDeletable, and it forwards to
        // that item's own DeleteCommand; FixAll can run only while HasProblems is true.
        DeleteCommand = new DelegateCommand(OnDelete, () => SelectedItem is ChartPanels.IDeletable);
        OkCommand = new AsyncCommand<CancelEventArgs>(OnOkAsync);
        FixAllCommand = new DelegateCommand(OnFixAll, OnFixAllCanShow);
    }

    /// <summary>
    /// Assigned by LoadAsync; OnOkAsync and ApplyChanges read it for the workspace name and for the
    /// settings that saving rewrites.
    /// </summary>
    public WorkspaceSettings Workspace
    {
        get => _workspace;
        private set => _workspace = value;
    }

    public ObservableCollection<IActivatableItem> ItemsSource
    {
        get => _items;
        set => SetProperty(ref _items, value, nameof(ItemsSource));
    }

    public IActivatableItem SelectedItem
    {
        get => _selected;
        set => SetProperty(ref _selected, value, nameof(SelectedItem));
    }

    public bool IsBusy
    {
        get => _isBusy;
        set => SetProperty(ref _isBusy, value, nameof(IsBusy));
    }

    public int TotalLayouts
    {
        get => _totalLayouts;
        set => SetProperty(ref _totalLayouts, value, nameof(TotalLayouts));
    }

    public int TotalInstruments
    {
        get => _totalInstruments;
        set => SetProperty(ref _totalInstruments, value, nameof(TotalInstruments));
    }

    public int TotalCharts
    {
        get => _totalCharts;
        set => SetProperty(ref _totalCharts, value, nameof(TotalCharts));
    }

    public int TotalDrawingObjects
    {
        get => _totalDrawingObjects;
        set => SetProperty(ref _totalDrawingObjects, value, nameof(TotalDrawingObjects));
    }

    public int TotalSmartTapes
    {
        get => _totalSmartTapes;
        set => SetProperty(ref _totalSmartTapes, value, nameof(TotalSmartTapes));
    }

    public int TotalBidAskTapes
    {
        get => _totalBidAskTapes;
        set => SetProperty(ref _totalBidAskTapes, value, nameof(TotalBidAskTapes));
    }

    public int TotalAllPrices
    {
        get => _totalAllPrices;
        set => SetProperty(ref _totalAllPrices, value, nameof(TotalAllPrices));
    }

    public int TotalSmartDOM
    {
        get => _totalSmartDOM;
        set => SetProperty(ref _totalSmartDOM, value, nameof(TotalSmartDOM));
    }

    public bool HasProblems
    {
        get => _hasProblems;
        set => SetProperty(ref _hasProblems, value, nameof(HasProblems));
    }

    public bool HasManyModules
    {
        get => _hasManyModules;
        set => SetProperty(ref _hasManyModules, value, nameof(HasManyModules));
    }

    /// <summary>
    /// Only moves the layout from the visible list to the pending list; the workspace settings are
    /// untouched until OK runs ApplyChanges, and the counters wait for RefreshCounters.
    /// </summary>
    public void DetachItem(LayoutItemViewModel item)
    {
        ItemsSource.Remove(item);
        _layoutsForRemoval.Add(item);
    }

    /// <summary>
    /// Recomputes the module flag and the distinct instrument count from the current list;
    /// TotalLayouts is left unchanged.
    /// </summary>
    public void RefreshCounters()
    {
        HasManyModules = HasTooManyModules(ItemsSource);
        TotalInstruments = GetInstrumentsTotalNumber(ItemsSource);
    }

    /// <summary>
    /// Passes 1024×800 to the parser as the default size, together with the document from the last
    /// load.
    /// </summary>
    public Size ReadPanelSize(string panelName) => _xtraDocumentParser.GetPanelSize(_xtraDocument, panelName, new Size(1024, 800));

    /// <summary>
    /// Counts distinct contract identifiers over all WorkspaceItemViewModel entries, so an
    /// instrument used in several layouts counts once: items holding {X, Y} and {Y} give 2. Other
    /// item types add nothing, and a null list gives 0.
    /// </summary>
    private int GetInstrumentsTotalNumber(IEnumerable<IProblemTreeNode> items)
    {
        if (items is null)
            return 0;

        return items
            .OfType<WorkspaceItemViewModel>()
            .SelectMany(x => x.GetContractIdentifiers())
            .Distinct()
            .Count();
    }

    private async Task LoadAsync(WorkspaceSettings workspace, bool createBackup)
    {
        try
        {
            IsBusy = true;
            Workspace = workspace;

            // Backup, parsing and item building run on the thread pool; only the returned results
            // are assigned to the bound properties after the await. TotalLayouts, however, is
            // incremented inside Parse during this work.
            var result = await Task.Run(() =>
            {
                // The backup is requested before anything is parsed, so it holds the settings as
                // they arrived.
                if (createBackup)
                    _workspaceProvider.TryCreateBackup(workspace.Name);

                var layoutString = workspace.LayoutString;
                _xtraDocument = string.IsNullOrWhiteSpace(layoutString)
                    ? new XtraDocument()
                    : _xtraDocumentParser.FromString(workspace.LayoutString);

                var items = new ObservableCollection<IActivatableItem>(Parse(workspace));

                return new SourceStats<ObservableCollection<IActivatableItem>, int, bool>(
                    items,
                    GetInstrumentsTotalNumber(items),
                    HasTooManyModules(items));
            });

            ItemsSource = result.ItemsSource;
            TotalInstruments = result.TotalInstruments;
            HasManyModules = result.HasManyModules;
        }
        finally
        {
            // Clears the busy flag even when parsing throws; the exception still propagates to the
            // caller.
            IsBusy = false;
        }
    }

    /// <summary>
    /// A lazy iterator, enumerated by the ObservableCollection constructor in LoadAsync. The main
    /// entry always comes first, whatever its position in workspace.Layouts, and takes the panels
    /// of every layout flagged IsMain. Non-main layouts follow in their original order, and each
    /// one adds one to TotalLayouts. The skipped-panels node is yielded only when its ItemsSource
    /// has entries.
    /// </summary>
    private IEnumerable<IActivatableItem> Parse(WorkspaceSettings workspace)
    {
        var layouts = new LinkedList<IActivatableItem>();
        // Built from empty settings, so a main entry exists even when no layout is flagged IsMain.
        var mainLayout = new WorkspaceLayoutViewModel(this, workspace, ViewModelExtensions.CreateEmptyLayoutSettings())
            .SetParentViewModel(this);

        foreach (var layout in workspace.Layouts)
        {
            if (layout.IsMain)
            {
                mainLayout.LoadPanels(layout);
            }
            else
            {
                TotalLayouts++;
                layouts.AddLast(new LayoutItemViewModel(this, workspace, layout).SetParentViewModel(this));
            }
        }

        yield return mainLayout;

        foreach (var layout in layouts)
        {
            yield return layout;
        }

        var skippedPanels = new SkippedLoadPanel(this, workspace);

        if (skippedPanels.ItemsSource?.Any() == true)
            yield return skippedPanels;
    }

    /// <summary>
    /// Collects the Panel of every DockPanelItem inside each workspace item and leaves the
    /// threshold decision to PanelSettingsExtensions.HasEnoughWeight.
    /// </summary>
    private bool HasTooManyModules(IEnumerable<IActivatableItem> wrappers)
    {
        var allPanels = wrappers
            .OfType<WorkspaceItemViewModel>()
            .SelectMany(x => x.ItemsSource)
            .OfType<DockPanelItem>()
            .Select(x => x.Panel);

        return PanelSettingsExtensions.HasEnoughWeight(allPanels);
    }

    private Task SaveAsync()
    {
        return Task.Run(ApplyChanges);
    }

    /// <summary>
    /// Ensures the workspace has a layout and an active layout, then sets panel visibility from the
    /// first active one. For example, with inactive layouts L1 and L2, L1 is activated; a panel on
    /// L2 is hidden, while a panel with a blank LayoutId stays visible.
    /// </summary>
    private void AjustLayoutsPositions(WorkspaceSettings workspace)
    {
        if (workspace.Layouts.Count == 0)
        {
            workspace.Layouts.Add(CreateNewLayout());
        }

        if (workspace.Layouts.All(x => !x.IsActive))
        {
            var layout = workspace.Layouts.FirstOrDefault();

            if (layout != null)
                ActivateLayout(workspace, layout);
        }

        // After the two steps above at least one layout is active, so First finds a match; the
        // loop below overrides any visibility that ActivateLayout set.
        var mainLayout = workspace.Layouts.First(x => x.IsActive);

        foreach (var panel in workspace.Panels)
        {
            panel.IsVisible = panel.LayoutId.IsNullOrWhiteSpace() || panel.LayoutId == mainLayout.Id;
        }
    }

    /// <summary>
    /// Returns the original string unchanged when it does not parse or has no
    /// DockingManager/LayoutRoot node. Otherwise stale XtraPanel children are removed, and the
    /// children named by their LayoutIDs are dropped too, unless a remaining child still refers to
    /// them. The result is reindexed and serialized back to a string.
    /// </summary>
    private string RemoveHiddenPanels(WorkspaceSettings workspace)
    {
        var xtraDocument = _xtraDocumentParser.FromString(workspace.LayoutString);

        if (xtraDocument is null)
            return workspace.LayoutString;

        var xtraDockingManager = FindXtraDockingManager(xtraDocument);

        if (xtraDockingManager is null)
            return workspace.LayoutString;

        var existingPanels = GetExistingPanelIds(workspace);

        var removedLayoutIds = ClearLayouts(xtraDockingManager, existingPanels);

        var layoutsForRemove = xtraDockingManager.Children
            .Where(x => removedLayoutIds.Contains(x["Name"]))
            .ToArray();

        for (var i = 0; i < layoutsForRemove.Length; i++)
        {
            var item = layoutsForRemove[i];

            // Example: panels P1 and P2 both carry LayoutID "G" and only P1 is removed; "G" stays
            // because P2 still points to it.
            if (xtraDockingManager.Children.All(x => x["LayoutID"] != item["Name"]))
                xtraDockingManager.Children.Remove(item);
        }

        // Runs once, after both removal passes, on the LayoutRoot node.
        _xtraDocumentParser.ReindexForItems(xtraDockingManager);

        return _xtraDocumentParser.ConvertToString(xtraDocument);
    }

    private void ActivateLayout(WorkspaceSettings workspace, LayoutSettings layout)
    {
        layout.IsActive = true;

        foreach (var panel in workspace.Panels.Where(x => x.LayoutId == layout.Id))
        {
            panel.IsVisible = true;
        }
    }

    /// <summary>
    /// The new layout is both main and active and gets the default name; its Id is a fresh Guid,
    /// formatted with a looked-up format string.
    /// </summary>
    private LayoutSettings CreateNewLayout()
    {
        var mainLayout = new LayoutSettings
        {
            Id = Guid.NewGuid().ToString(EmbeddedStringLoader.Lookup(1805350293)),
            IsMain = true,
            IsActive = true,
            Name = Strings.DefaultLayoutName
        };

        return mainLayout;
    }

    /// <summary>
    /// Finds the top-level DockingManager child and then its LayoutRoot child; returns null if
    /// either one is missing.
    /// </summary>
    private XtraProperty FindXtraDockingManager(XtraDocument xtraDocument)
    {
        var dockingManagerPair = xtraDocument.Children
            .FirstOrDefault(x => x.Name == "DockingManager");

        if (dockingManagerPair is null)
            return null;

        var dockingManager = dockingManagerPair.Children
            .FirstOrDefault(pd => pd.Name == "LayoutRoot");

        return dockingManager;
    }

    /// <summary>
    /// Collects names from both SinglePanels and Panels; duplicate names collapse into one entry.
    /// </summary>
    private HashSet<string> GetExistingPanelIds(WorkspaceSettings workspace)
    {
        var existingPanelIds = workspace.SinglePanels.Select(y => y.Name)
            .Concat(workspace.Panels.Select(y => y.Name));

        return new HashSet<string>(existingPanelIds);
    }

    /// <summary>
    /// Iterates over a copied array, so removing from Children inside the loop does not disturb the
    /// enumeration. Returns the distinct LayoutIDs of the removed panels.
    /// </summary>
    private HashSet<string> ClearLayouts(XtraProperty dockingManager, HashSet<string> existingPanelIds)
    {
        var panels = dockingManager.Children
            .ToArray();

        var panelsIdForRemoving = new HashSet<string>();

        foreach (var dxPanel in panels)
        {
            var indexXtraPanel = dxPanel["name"]?.IndexOf("XtraPanel", StringComparison.Ordinal);

            // Covers both a missing "name" entry (null) and a name that does not contain the
            // ordinal substring (-1).
            if (indexXtraPanel is null or < 0)
                continue;

            if (existingPanelIds.Contains(dxPanel["Name"]))
                continue;

            dockingManager.Children.Remove(dxPanel);

            var panelId = dxPanel["LayoutID"];

            if (!panelsIdForRemoving.Contains(panelId))
                panelsIdForRemoving.Add(panelId);
        }

        return panelsIdForRemoving;
    }

    protected override async void OnParameterChanged(object parameter)
    {
        base.OnParameterChanged(parameter);

        // Parameters of any other type are ignored; a first load always requests a backup.
        if (parameter is WorkspaceSettings workspace)
        {
            await LoadAsync(workspace, createBackup: true);
        }
    }

    public ICommand DeleteCommand { get; }

    private void OnDelete()
    {
        if (SelectedItem is ChartPanels.IDeletable item)
            item.DeleteCommand.TryExecute(null);
    }

    public ICommand OkCommand { get; }

    /// <summary>
    /// On failure the error is logged and shown with the workspace name in the title. The backup is
    /// then reloaded with createBackup false, so reloading does not take a new backup.
    /// </summary>
    private async Task OnOkAsync(CancelEventArgs _)
    {
        IsBusy = true;

        try
        {
            try
            {
                await SaveAsync();
                var dialogService = GetService<ICurrentDialogService>();
                // First throws when the dialog has no command whose Id is OK.
                var okCommand = dialogService.UICommands
                    .First(x => Equals(x.Id, MessageBoxResult.OK));
                dialogService.Close(okCommand);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                this.LogError("Can not save workspace", ex, true);

                GetService<IMessageBoxService>().Show(
                    Strings.SaveWorkspaceErrorAndAfterReload,
                    Utils.Common.FormatExtensions.Put(Strings.EditWorkspaceTitle, new object[]
                    {
                        Workspace.Name
                    }),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                var backup = _workspaceProvider.GetBackup(Workspace.Name);
                await LoadAsync(backup, false);
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    public ICommand FixAllCommand { get; }

    private bool OnFixAllCanShow() => HasProblems;

    /// <summary>
    /// HasProblems is read only after every item has refreshed; if it is still true, an information
    /// box titled with the workspace name reports the unresolved problems.
    /// </summary>
    private void OnFixAll()
    {
        foreach (var item in ItemsSource)
        {
            item.Refresh();
        }

        if (!HasProblems)
        {
            return;
        }

        DialogExtensions3.ShowConfiguredMessageBox(this, Strings.HasNotFixedProblemsMessage, Utils.Common.FormatExtensions.Put(Strings.WorkspaceEditorTitle, new object[]
        {
            Workspace.Name
        }), MessageBoxButton.OK, MessageBoxImage.Information, EmbeddedStringLoader.Lookup(1805379895));
    }

    /// <summary>
    /// Runs on the thread pool through SaveAsync. All items are activated before the cleanup steps,
    /// which read the workspace's Layouts, Panels and SinglePanels, so those steps see whatever the
    /// activations wrote.
    /// </summary>
    private void ApplyChanges()
    {
        foreach (var layout in _layoutsForRemoval)
        {
            layout.Activate();
        }

        foreach (var item in ItemsSource)
        {
            item.Activate();
        }

        var workspace = Workspace;
        AjustLayoutsPositions(workspace);
        workspace.LayoutString = RemoveHiddenPanels(workspace);
    }
}

/// <summary>
/// What reading a workspace for the editor gives: its items, how many instruments they hold and
/// whether there are too many modules.
/// </summary>
internal sealed record SourceStats<TItems, TTotal, TFlag>(TItems ItemsSource, TTotal TotalInstruments, TFlag HasManyModules);
