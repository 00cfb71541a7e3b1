/*
 * Keeps a view model's SelectedInstrument in step with whichever of two grids is shown on the
 * instrument tabs. When the view becomes visible, it resets to the first tab and selects the first
 * row of both grids. Switching tabs makes the matching grid active and re-raises that grid's
 * selection event. Only selection events from the active grid reach the view model.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace ChartPanels;

[Guid("7F4BE9DE-6A73-4133-A1E9-6316BD252CE6")]
public sealed partial class InstrumentSelectionView : UserControl
{
    /// <summary>
    /// Null until the first tab change, so no grid selection is forwarded before that.
    /// </summary>
    private GridControl? activeGrid;

    public InstrumentSelectionView()
    {
        InitializeComponent();
        base.IsVisibleChanged += OnIsVisibleChanged;
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        object? newValue = e.NewValue;
        if (!(newValue is bool) || !(bool)newValue)
        {
            return;
        }

        ResetSelection();
    }

    private void ResetSelection()
    {
        instrumentTabs.SelectedIndex = 0;
        SelectFirstRow(instrumentsGrid);
        SelectFirstRow(searchResultsGrid);
    }

    private void SelectFirstRow(GridControl grid)
    {
        // Clearing first means selecting row 0 is reported as a change even when that row was
        // already selected.
        grid.SelectedItem = null;
        int rowHandleByVisibleIndex = grid.GetRowHandleByVisibleIndex(0);
        grid.SelectItem(rowHandleByVisibleIndex);
    }

    private void OnGridSelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
    {
        if (sender == activeGrid)
        {
            InstrumentSelectionViewModel? viewModel = base.DataContext as InstrumentSelectionViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedInstrument = e.NewItem as FilterNode;
            }
        }
    }

    private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (((TabControl)sender).SelectedIndex == 1)
        {
            activeGrid = searchResultsGrid;
        }
        else
        {
            activeGrid = instrumentsGrid;
        }

        // Re-read after the fallback selection below, so an empty grid still reports null here.
        object selectedItem = activeGrid.SelectedItem;
        if (selectedItem == null)
        {
            SelectFirstRow(activeGrid);
            selectedItem = activeGrid.SelectedItem;
        }

        // The old and new items are the same value. Raising the event lets
        // OnGridSelectedItemChanged, when it is attached to the grid's SelectedItemChanged event,
        // push the newly active grid's item to the view model.
        SelectedItemChangedEventArgs selectedItemChangedEventArgs = new SelectedItemChangedEventArgs(activeGrid, selectedItem, selectedItem)
        {
            RoutedEvent = DataControlBase.SelectedItemChangedEvent
        };
        activeGrid.RaiseEvent(selectedItemChangedEventArgs);
    }
}
