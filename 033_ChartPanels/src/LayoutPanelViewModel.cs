/*
 * Represents one workspace panel as a node in a layout tree. The node stays under the layout that
 * holds it: when the model's LayoutId changes, or its display parameter is regenerated, it asks
 * its current layout to move it and keeps the layout returned. When the panel closes, the node
 * removes itself and unhooks from the panel. Drag-and-drop checks decide where the node may go and
 * perform the move. Delete and drag both take a separate path when the current layout is the
 * skipped-panels node.
 */
using System;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;

internal class LayoutPanelViewModel
  : PanelItem<PanelViewModel>, 
    ChartPanels.IDeletableItem, 
    IDropTargetValidator
{
  /// <summary>
  /// Not readonly because UpdateLayout replaces it with the layout that MovePanelToLayout returns.
  /// </summary>
  private WorkspaceLayoutViewModel2 layout;
  private readonly IPanelViewModel panel;
  private readonly ICommand deleteCommand;

  public LayoutPanelViewModel(
    WorkspaceManagerViewModel manager,
    WorkspaceLayoutViewModel2 workspace,
    PanelViewModel model,
    IConnectorSettingsCollection panelLayoutViewModel)
    : base(manager, model, panelLayoutViewModel)
  {
    if (workspace == null) {
      throw new ArgumentNullException(nameof (workspace));
    }

    layout = workspace;
    panel = model;
    // This handler is removed again in DisposeManaged, so the panel does not keep the node alive
    // after disposal.
    panel.Closed += OnPanelClosed;
    deleteCommand = new DelegateCommand(DeleteAndRefreshManager);
  }

  private void OnPanelClosed(IPanelViewModel closedPanel)
  {
    // Takes the node out of the tree before Dispose detaches the Closed handler.
    layout.ItemsSource.Remove(this);
    Dispose();
  }

  private void UpdateLayout()
  {
    // Storing the returned layout keeps the later checks on the layout holding the node, in Delete
    // and CanDrag, correct.
    layout = layout.MovePanelToLayout(this, Model.LayoutId);
    RefreshProblems(true);
  }

  protected override void DisposeManaged(bool disposing)
  {
    base.DisposeManaged(disposing);
    panel.Closed -= OnPanelClosed;
  }

  protected override string CreateDisplayParameter()
  {
    // For example, a SmartDom with no selected account shows the localized account label, an
    // underscore placeholder and then the TIF on a second line.
    switch (Model.DataContext) {
      case SmartDomViewModel smartDomViewModel:
        return $"{BRARIVIA.Localization.Strings.Account}: {smartDomViewModel.SelectedAccountID ?? "_________"}\n{smartDomViewModel.SelectedTif}";
      case AllPricesViewModel allPricesViewModel:
        return ChartExtensions.ToIntervalLabel(allPricesViewModel.SelectedDatePeriod);
      case WatchlistViewModel watchlistViewModel:
        return $"{BRARIVIA.Localization.Strings.ShortInstrumentsCount}: {watchlistViewModel.ItemsSource.Count}";
      default:
        return string.Empty;
    }
  }

  protected override void OnModelPropertyChangedCore(object sender, string propertyName)
  {
    base.OnModelPropertyChangedCore(sender, propertyName);
    // Only a LayoutId change moves the node; the base handles every other property.
    if (propertyName != "LayoutId") {
      return;
    }

    UpdateLayout();
  }

  protected override void GenerateDisplayParameter()
  {
    base.GenerateDisplayParameter();
    UpdateLayout();
  }

  public virtual void Delete()
  {
    // A skipped panel is closed and removed through the workspace; any other panel runs its own
    // closing command.
    if (layout is SkippedPanelsViewModel) {
      Workspace.TryCloseAndRemove(panel);
    }
    else {
      panel.ClosingCommand.TryExecute(null);
    }
  }

  bool IDropTargetValidator.CanDrop(
    IProblemTreeNode node,
    DropTargetType type)
  {
    switch (node) {
      case SkippedPanelsViewModel:
        return false;
      // The drop is accepted only for a row insert into a layout that does not already contain
      // this node.
      case WorkspaceLayoutViewModel2 layoutViewModel when type == DropTargetType.InsertRowsIntoNode && !layoutViewModel.ItemsSource.Contains(this):
        return true;
      default:
        return false;
    }
  }

  bool IDropTargetValidator.CanDrag(
    IProblemTreeNode node)
  {
    // A layout node gives its own Id and a panel node gives its LayoutId. Any other node falls
    // back to this panel's LayoutId, so the check below returns true without moving anything.
    string targetLayoutId = node is WorkspaceLayoutViewModel2 layoutViewModel ? layoutViewModel.Model.Id : (node is LayoutPanelViewModel panelViewModel ? panelViewModel.Model.LayoutId : Model.LayoutId);
    if (targetLayoutId == Model.LayoutId) {
      return true;
    }

    // For example, dragging onto a panel in layout "B" while in "A" gives "B", and the move is
    // made here.
    if (layout is SkippedPanelsViewModel) {
      Workspace.ShowSkippedPanelInLayout(panel, targetLayoutId);
    }
    else {
      Model.AttachDetachLayoutCommand.TryExecute(targetLayoutId);
    }

    RefreshProblems(true);
    // Once the move is done, the current window service's Top action is queued with GuiAsync.
    this.GuiAsync(this.GetService<BRARIVIA.Docking.Behaviors.ICurrentWindowServiceEx>().Top);
    return true;
  }

  public ICommand DeleteCommand => deleteCommand;

  private void DeleteAndRefreshManager()
  {
    Delete();
    // After the delete, the manager's problem flag is recomputed over all of its items.
    Manager.HasProblems = ViewModelExtensions.HasAnyProblems(Manager.ItemsSource);
  }
}
