/*
 * Opens a working-time editor dialog when a property grid ButtonEdit's default button is clicked,
 * then writes the result back to the row. The click handler finds the row data and a service host
 * through nested DataContexts. ShowDataEdit then shows the dialog and returns either the edited
 * items or the original list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;

namespace ChartPanels;

internal sealed class WorkingTimeButtonBehavior : Behavior<ButtonEdit>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.DefaultButtonClick += DefaultButtonClick;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.DefaultButtonClick -= DefaultButtonClick;
    }

    private void DefaultButtonClick(object sender, RoutedEventArgs e)
    {
        // If the DataContext is not RowData whose Definition element has an ISupportServices
        // DataContext, the click does nothing.
        if (sender is ButtonEdit { DataContext: RowData { Definition: FrameworkElement { DataContext: ISupportServices serviceSupport } } data })
            data.Value = ShowDataEdit(serviceSupport, data.Value as List<WorkingTime>);
    }

    private List<WorkingTime> ShowDataEdit(ISupportServices serviceSupport, List<WorkingTime> workingTimes)
    {
        // A null or non-list value starts the editor with an empty list.
        var viewModel = new WorkingTimesViewModel(workingTimes ?? new List<WorkingTime>());

        // Only an OK result replaces the value, with each edited item converted back through
        // SaveToModel. Any other result returns the original list unchanged, which may be null.
        return ViewExtension.GetMessageBoxResult(serviceSupport.ServiceContainer.GetService<IDialogService>()
            .ShowDialog(
                new[]
                {
                    new UICommand(MessageBoxResult.OK, Strings.OKButton, viewModel.OkCommand, true, false),
                    new UICommand(MessageBoxResult.Cancel, Strings.Cancel, (ICommand<CancelEventArgs>)null, false, true)
                },
                Strings.WorkingTimes,
                IoCExtension.GetViewKey(typeof(PropertyGridView2)),
                viewModel, null, this), MessageBoxResult.None) == MessageBoxResult.OK
            ? viewModel.ItemsSource.Select(x => x.SaveToModel()).ToList()
            : workingTimes;
    }
}
