/*
 * Tree-list control bound to the passed view model, wiring up drag-drop and a flyout.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class TreeListView2 : UserControl
    {
        public TreeListView2(WorkspaceManagerViewModel viewModel)
        {
            InitializeComponent();
            base.DataContext = viewModel;
            // Must follow InitializeComponent, which assigns these named XAML elements.
            DragDropExtensions.EnableDragDrop(DragDropManager);
            FlyoutControlBehavior.SetFlyoutControl(Grid.View, Flyout);
        }
    }
}
