/*
 * Replaces the grid's conditional formatting manager with a dialog owned by the floating pane
 * window that holds the grid. The dialog offers OK, Cancel and Apply: Apply saves changes while
 * the dialog stays open, and OK saves them on close.
 */
using DevExpress.Mvvm;
using DevExpress.Utils.Localization;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.ConditionalFormatting;
using DevExpress.Xpf.Core.ConditionalFormattingManager;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking.Platform;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

internal sealed class FloatingPaneTableViewBehavior : GridTableViewBehavior {
    public FloatingPaneTableViewBehavior(TableView view) : base(view) { }

    protected override void ShowConditionalFormattingManagerCore(ColumnBase column) { 
        var grid = (GridControl)this.DataControl;
        // The context comes from the given column. Without one, it falls back to the data control
        // alone when there is no control or no column, and otherwise to the first column.
        var context = column != null ? new DataControlDialogContext(column) : this.DataControl == null || grid.Columns.Count <= 0
                ? new DataControlDialogContext(null, this.DataControl)
                : new DataControlDialogContext(grid.Columns[0]);
        var manager = ManagerViewModel.Factory(context);

        var dialogWindow = new DXDialogWindow(manager.Description) {
            SizeToContent = SizeToContent.WidthAndHeight,
            ShowIcon = false,
            ResizeMode = ResizeMode.NoResize,
            DataContext = manager,
            Content = new ConditionalFormattingManagerView(),
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };
        // With no enclosing FloatingPaneWindow, the dialog has no owner to center over.
        var parent = LayoutHelper.FindParentObject<FloatingPaneWindow>(grid);
        if (parent != null) {
            dialogWindow.Owner = parent;
        }

        List<UICommand> conditions = UICommand.GenerateFromMessageBoxButton(MessageBoxButton.OKCancel, new DXDialogWindowMessageBoxButtonLocalizer(), null, null);
        conditions.Add(new UICommand() {
            Caption = XtraLocalizer<ConditionalFormattingStringId>.Active.GetLocalizedString(ConditionalFormattingStringId.MessageBoxButtonApply),
            IsCancel = false,
            IsDefault = false,
            Command = new DelegateCommand<CancelEventArgs>(e => {
                // Cancelling the close keeps the dialog open after Apply. The button is enabled
                // only while manager.CanApply is true.
                e.Cancel = true;
                manager.ApplyChanges();
            },
                e => manager.CanApply)
        });
        dialogWindow.CommandsSource = conditions;

        // Only the first command generated for OKCancel saves changes. Cancel or closing the
        // window leaves the rules as they are.
        if (dialogWindow.ShowDialogWindow() != conditions[0]) return;
        manager.ApplyChanges();
    }
}
