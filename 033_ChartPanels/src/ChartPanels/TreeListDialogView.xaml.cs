/*
 * Dialog view for a tree list that takes its view model as DataContext and wires drag-drop and a
 * flyout onto named XAML elements.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class TreeListDialogView : UserControl
    {
        public TreeListDialogView(WorkspaceEditorViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // Must follow InitializeComponent, because TreeDragDrop, TreeGrid and FlyoutHost come
            // from the markup.
            DragDropExtensions.EnableDragDrop(TreeDragDrop);
            FlyoutControlBehavior.SetFlyoutControl(TreeGrid.View, FlyoutHost);
        }
    }
}
