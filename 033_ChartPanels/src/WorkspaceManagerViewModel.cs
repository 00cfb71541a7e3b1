/*
 * Inspects a workspace and presents its layouts as a list of problem items, alongside counts of
 * distinct instruments and of each panel kind. A WorkspaceViewModel arriving as the view parameter
 * starts Load, which builds the items and counters on a worker thread, applies them back on the
 * calling context and only then subscribes to the workspace's panel and layout collections. From
 * then on the two change handlers keep the items and counters in step with the workspace. Dispose
 * detaches those handlers and disposes every item, and the close command runs it. FixAll refreshes
 * each item and reports when HasProblems is still set afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using Utils.Common;
using Utils.Common.Logging;
using BRARIVIAStrings = BRARIVIA.Localization.Strings;

/// <summary>
/// Serves as a dialog view model whose DefaultDialogSize is a fixed 500 by 600.
/// </summary>
sealed class WorkspaceManagerViewModel : ViewModelBase,
  IDisposable,
  IWithDefaultDialogSize
{
  private readonly Size defaultDialogSize = new Size(500, 600);

  /// <summary>
  /// Passed into every item this class creates: the main layout tree, each layout item and the
  /// skipped-panels item.
  /// </summary>
  private readonly IConnectorSettingsCollection container;

  /// <summary>
  /// Assigned at the start of Load; FixAll and Dispose both read it.
  /// </summary>
  private WorkspaceViewModel workspace;

  private ObservableCollection<IDrawingObjectItem> itemsSource;

  private bool isBusy;

  /// <summary>
  /// Grows by one for each layout while GetProblems is enumerated, and is reset to the layout count
  /// (or 1 when there are none) whenever the layouts collection changes.
  /// </summary>
  private int totalLayouts;

  private int totalInstruments;

  private int totalCharts;

  private int totalDrawingObjects;

  private int totalSmartTapes;

  private int totalBidAskTapes;

  private int totalAllPrices;

  private int totalSmartDOM;

  private bool hasProblems;

  private bool hasManyModules;

  private readonly ICommand fixAllCommand;

  private readonly ICommand closeCommand;

  public WorkspaceManagerViewModel(IConnectorSettingsCollection container)
  {
    ArgumentNullException.ThrowIfNull(container);
    this.container = container;
    // The command's can-execute check is CanFixAll, so it follows the HasProblems flag.
    this.fixAllCommand = (ICommand)new DelegateCommand(new Action(this.FixAll), new Func<bool>(this.CanFixAll), (bool?)null);
    this.closeCommand = (ICommand)new DelegateCommand(new Action(this.Close));
  }

  public ObservableCollection<IDrawingObjectItem> ItemsSource
  {
    get
    {
      return this.itemsSource;
    }
    set
    {
      this.SetProperty<ObservableCollection<IDrawingObjectItem>>(ref this.itemsSource, value, "ItemsSource");
    }
  }

  public bool IsBusy
  {
    get
    {
      return this.isBusy;
    }
    set
    {
      this.SetProperty<bool>(ref this.isBusy, value, "IsBusy");
    }
  }

  public WorkspaceViewModel Workspace
  {
    get
    {
      return this.workspace;
    }
  }

  public int TotalLayouts
  {
    get
    {
      return this.totalLayouts;
    }
    set
    {
      this.SetProperty<int>(ref this.totalLayouts, value, "TotalLayouts");
    }
  }

  public int TotalInstruments
  {
    get
    {
      return this.totalInstruments;
    }
    set
    {
      this.SetProperty<int>(ref this.totalInstruments, value, "TotalInstruments");
    }
  }

  public int TotalCharts
  {
    get
    {
      return this.totalCharts;
    }
    set
    {
      this.SetProperty<int>(ref this.totalCharts, value, "TotalCharts");
    }
  }

  public int TotalDrawingObjects
  {
    get
    {
      return this.totalDrawingObjects;
    }
    set
    {
      this.SetProperty<int>(ref this.totalDrawingObjects, value, "TotalDrawingObjects");
    }
  }

  public int TotalSmartTapes
  {
    get
    {
      return this.totalSmartTapes;
    }
    set
    {
      this.SetProperty<int>(ref this.totalSmartTapes, value, "TotalSmartTapes");
    }
  }

  public int TotalBidAskTapes
  {
    get
    {
      return this.totalBidAskTapes;
    }
    set
    {
      this.SetProperty<int>(ref this.totalBidAskTapes, value, "TotalBidAskTapes");
    }
  }

  public int TotalAllPrices
  {
    get
    {
      return this.totalAllPrices;
    }
    set
    {
      this.SetProperty<int>(ref this.totalAllPrices, value, "TotalAllPrices");
    }
  }

  public int TotalSmartDOM
  {
    get
    {
      return this.totalSmartDOM;
    }
    set
    {
      this.SetProperty<int>(ref this.totalSmartDOM, value, "TotalSmartDOM");
    }
  }

  public bool HasProblems
  {
    get
    {
      return this.hasProblems;
    }
    set
    {
      this.SetProperty<bool>(ref this.hasProblems, value, "HasProblems");
    }
  }

  public bool HasManyModules
  {
    get
    {
      return this.hasManyModules;
    }
    set
    {
      this.SetProperty<bool>(ref this.hasManyModules, value, "HasManyModules");
    }
  }

  public WorkspaceLayoutViewModel2 FindWorkspaceById(string layoutId)
  {
    // Only WorkspaceLayoutViewModel2 entries are searched, and other item kinds are skipped; the
    // first item whose model Id equals layoutId is returned, or null when none matches.
    return Enumerable.FirstOrDefault<WorkspaceLayoutViewModel2>(Enumerable.OfType<WorkspaceLayoutViewModel2>((IEnumerable) this.ItemsSource), l => l.Model.Id == layoutId);
  }

  private async Task Load(WorkspaceViewModel source)
  {
    this.IsBusy = true;
    try
    {
      this.workspace = source;
      // Awaiting this short delay hands control back to the caller after IsBusy is raised and
      // before the heavy work begins.
      await Task.Delay(50);
      // The ObservableCollection constructor enumerates GetProblems here, so every item is built,
      // and TotalLayouts is incremented, on the worker thread; ConfigureAwait(true) brings the
      // assignments below back to the captured context.
      var p = await Task.Run(() =>
      {
        ObservableCollection<IDrawingObjectItem> items = new ObservableCollection<IDrawingObjectItem>(this.GetProblems(source));
        (int charts, int smartDom, int smartTapes, int bidAskTapes, int allPrices) = this.GetCounters(source.PanelsSource);
        return new
        {
          ItemsSource = items,
          TotalInstruments = this.GetModulesCount(source.PanelsSource),
          TotalCharts = charts,
          TotalSmartDOM = smartDom,
          TotalSmartTapes = smartTapes,
          TotalBidAskTapes = bidAskTapes,
          TotalAllPrices = allPrices,
          HasManyModules = PanelSettingsExtensions.HasEnoughWeight(Enumerable.Select(source.PanelsSource, panel => panel.LastSettings))
        };
      }).ConfigureAwait(true);
      this.ItemsSource = p.ItemsSource;
      this.HasManyModules = p.HasManyModules;
      this.TotalInstruments = p.TotalInstruments;
      this.TotalCharts = p.TotalCharts;
      this.TotalSmartDOM = p.TotalSmartDOM;
      this.TotalSmartTapes = p.TotalSmartTapes;
      this.TotalBidAskTapes = p.TotalBidAskTapes;
      this.TotalAllPrices = p.TotalAllPrices;
      // Subscribing only after the counters are assigned means any change raised before this point
      // is not handled.
      source.PanelsSource.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnPanelsSourceChanged);
      source.LayoutsSource.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnLayoutsSourceChanged);
    }
    finally
    {
      // Because this is in finally, IsBusy is cleared through the GUI dispatcher even when
      // building the items throws.
      ViewModelThreadExtensions.GuiAsync((object) this, new Action(() => this.IsBusy = false));
    }
  }

  private int GetModulesCount(ICollection<IPanelViewModel> panels)
  {
    // Takes the contract identifier of each panel whose DataContext is an IContractHolder, and
    // yields null for a panel without a contract.
    IEnumerable<ContractIdentifier?> contracts = Enumerable.Select(Enumerable.OfType<IContractHolder>(Enumerable.Select(panels, panel => panel.DataContext)), holder => holder.Contract?.Identifier);
    // Adds one identifier for each watchlist row, also null when the row has no instrument or
    // contract.
    IEnumerable<ContractIdentifier?> watchlistContracts = Enumerable.SelectMany(Enumerable.OfType<WatchlistViewModel>(Enumerable.Select(panels, panel => panel.DataContext)), watchlist => Enumerable.Select(watchlist.ItemsSource, item => item.Instrument?.GetContract()?.Identifier));
    // Grouping maps null to the default identifier, and the predicate holds for every group, so
    // the result is the number of distinct keys. For example, two charts on A, a watchlist with A
    // and B, and one contract-less panel give the groups A, B and default, so 3.
    return Enumerable.Count(Enumerable.GroupBy(Enumerable.Concat(contracts, watchlistContracts), id => id.GetValueOrDefault()), group => group != null);
  }

  private (int, int, int, int, int) GetCounters(ICollection<IPanelViewModel> panels)
  {
    int charts = 0;
    int smartDom = 0;
    int smartTapes = 0;
    int bidAskTapes = 0;
    int allPrices = 0;
    // Every panel adds to at most one counter, the first case its DataContext matches, and panels
    // of any other type add to none.
    foreach (object context in Enumerable.Select(panels, panel => panel.DataContext))
    {
      switch (context)
      {
        case ChartPanelViewModel2:
          charts++;
          break;
        case SmartDomViewModel:
          smartDom++;
          break;
        case SmartTapeViewModel:
          smartTapes++;
          break;
        case BidAskTapeViewModel:
          bidAskTapes++;
          break;
        case AllPricesViewModel:
          allPrices++;
          break;
      }
    }
    return (charts, smartDom, smartTapes, bidAskTapes, allPrices);
  }

  protected override async void OnParameterChanged(object parameter)
  {
    base.OnParameterChanged(parameter);
    // Parameters that are not a WorkspaceViewModel are passed to the base and otherwise ignored.
    if (!(parameter is WorkspaceViewModel p))
      return;
    await this.Load(p);
  }

  private void OnPanelsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    try
    {
      // The sender is taken to be the workspace's panel collection, and all counters are
      // recomputed from it in full.
      ICollection<IPanelViewModel> viewModels = (ICollection<IPanelViewModel>) sender;
      // Only added panels are attached to their layouts; removals and other actions change nothing
      // but the recount below.
      if (e.Action == NotifyCollectionChangedAction.Add)
        this.AddPanels(Enumerable.ToArray<PanelViewModelBase>(Enumerable.OfType<PanelViewModelBase>((IEnumerable) e.NewItems)));
      this.HasManyModules = PanelSettingsExtensions.HasEnoughWeight(Enumerable.Select(viewModels, vm => vm.LastSettings));
      this.TotalInstruments = this.GetModulesCount(viewModels);
      (int charts, int smartDom, int smartTapes, int bidAskTapes, int allPrices) = this.GetCounters(viewModels);
      this.TotalCharts = charts;
      this.TotalSmartDOM = smartDom;
      this.TotalSmartTapes = smartTapes;
      this.TotalBidAskTapes = bidAskTapes;
      this.TotalAllPrices = allPrices;
    }
    catch (Exception ex)
    {
      // Failures are logged rather than rethrown, so a bad panel does not break the workspace's
      // own change notification.
      LoggerHelper.LogError((object) this, "Error while handling a change of the workspace panels.", ex, true);
    }
  }

  private void OnLayoutsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    try
    {
      // Added layouts get a new item appended, and removed layouts have their items disposed and
      // dropped; Reset, Replace and Move change only the count.
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          this.AddLayouts(Enumerable.ToArray<LayoutViewModel>(Enumerable.OfType<LayoutViewModel>((IEnumerable) e.NewItems)));
          break;
        case NotifyCollectionChangedAction.Remove:
          this.RemoveLayouts(Enumerable.ToArray<LayoutViewModel>(Enumerable.OfType<LayoutViewModel>((IEnumerable) e.OldItems)));
          break;
      }
      // An empty collection is still reported as one layout.
      this.TotalLayouts = this.Workspace.LayoutsSource.Count == 0 ? 1 : this.Workspace.LayoutsSource.Count;
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((object) this, "Error while handling a change of the workspace layouts.", ex, true);
    }
  }

  private void AddPanels(
    IEnumerable<PanelViewModelBase> panels)
  {
    foreach (PanelViewModelBase viewModelBase in panels)
    {
      // A panel whose LayoutId matches no layout item is skipped without notice.
      WorkspaceLayoutViewModel2 layout = this.FindWorkspaceById(viewModelBase.LayoutId);
      if (layout != null)
        layout.AddPanel(viewModelBase);
    }
  }

  private void AddLayouts(
    IEnumerable<LayoutViewModel> layouts)
  {
    foreach (LayoutViewModel layoutViewModel in layouts)
    {
      IDrawingObjectItem problemViewModel = this.CreateLayoutProblemsSource(layoutViewModel);
      this.ItemsSource.Add(problemViewModel);
    }
  }

  private void RemoveLayouts(
    IEnumerable<LayoutViewModel> layouts)
  {
    // The ToArray snapshot is needed because items are removed from ItemsSource inside this loop.
    foreach (WorkspaceLayoutViewModel2 problemViewModel in Enumerable.ToArray<WorkspaceLayoutViewModel2>(Enumerable.Where<WorkspaceLayoutViewModel2>(Enumerable.OfType<WorkspaceLayoutViewModel2>((IEnumerable) this.ItemsSource), l => Enumerable.Contains<LayoutViewModel>(layouts, l.Model))))
    {
      // Each item is disposed before it leaves the collection.
      problemViewModel.Dispose();
      this.ItemsSource.Remove((IDrawingObjectItem) problemViewModel);
    }
  }

  private IEnumerable<IDrawingObjectItem> GetProblems(
    WorkspaceViewModel source)
  {
    // The main layout tree starts from empty layout settings and is filled in only when the
    // current layout is the main one.
    PanelLayoutTreeItem mainLayout = POCOViewModelExtensions.SetParentViewModel<PanelLayoutTreeItem>(new PanelLayoutTreeItem(this, new LayoutViewModel(ViewModelExtensions.CreateEmptyLayoutSettings()), this.container), (object) this);
    LayoutViewModel currentLayout = source.CurrentLayout;
    if (currentLayout != null && currentLayout.IsMain)
      mainLayout.PopulateChildren(currentLayout);
    // Items come out in order: the main tree, but only if it has children; then one item per
    // layout; then skipped panels, again only if any exist.
    if (Enumerable.Any<IDrawingObjectItem>(mainLayout.ItemsSource))
      yield return mainLayout;
    foreach (IDrawingObjectItem layoutProblems in Enumerable.Select<LayoutViewModel, IDrawingObjectItem>(source.LayoutsSource, this.CreateLayoutProblemsSource))
    {
      // This counter moves only as the caller enumerates, one step per layout item produced.
      this.TotalLayouts++;
      yield return layoutProblems;
    }
    SkippedPanelsViewModel skippedPanels = new SkippedPanelsViewModel(this, this.container);
    if (Enumerable.Any<IDrawingObjectItem>(skippedPanels.ItemsSource))
      yield return POCOViewModelExtensions.SetParentViewModel<SkippedPanelsViewModel>(skippedPanels, (object) this);
  }

  private IDrawingObjectItem CreateLayoutProblemsSource(
    LayoutViewModel layout)
  {
    // Every layout item gets this view model as its parent and shares the same container.
    return POCOViewModelExtensions.SetParentViewModel<LayoutItemViewModel2>(new LayoutItemViewModel2(this, layout, this.container), (object) this);
  }

  public void Dispose()
  {
    // Dispose reads workspace directly, so it relies on Load having run first.
    this.workspace.LayoutsSource.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnLayoutsSourceChanged);
    this.workspace.PanelsSource.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnPanelsSourceChanged);
    // A null ItemsSource is treated as empty; disposed items stay in the collection.
    foreach (IDrawingObjectItem problemViewModelBase in this.ItemsSource ?? Enumerable.Empty<IDrawingObjectItem>())
      problemViewModelBase.Dispose();
  }

  public Size DefaultDialogSize
  {
    get
    {
      return this.defaultDialogSize;
    }
  }

  public ICommand FixAllCommand
  {
    get
    {
      return this.fixAllCommand;
    }
  }

  private bool CanFixAll()
  {
    return this.HasProblems;
  }

  private void FixAll()
  {
    // Each item is refreshed first, and the message is shown only if HasProblems is still true
    // afterwards.
    foreach (IDrawingObjectItem viewModel in this.ItemsSource)
      viewModel.Refresh();
    if (!this.HasProblems)
      return;
    // The message box title is built from WorkspaceManagerTitle with the workspace name.
    DialogExtensions3.ShowConfiguredMessageBox(this, BRARIVIAStrings.HasNotFixedProblemsMessage, BRARIVIAStrings.WorkspaceManagerTitle.Put(new object[1]
    {
      (object) this.Workspace.Name
    }), MessageBoxButton.OK, MessageBoxImage.Information, (string) null);
  }

  public ICommand CloseCommand
  {
    get
    {
      return this.closeCommand;
    }
  }

  private void Close()
  {
    // Closing does nothing but Dispose, which detaches the collection handlers and disposes the
    // items.
    this.Dispose();
  }
}
