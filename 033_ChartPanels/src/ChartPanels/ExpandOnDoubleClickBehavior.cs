/*
 * Makes double-clicking a tree list row toggle that node between expanded and collapsed. The
 * handler is subscribed on attach and removed on detach.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace ChartPanels
{
    internal sealed class ExpandOnDoubleClickBehavior : Behavior<TreeListView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.RowDoubleClick += OnRowDoubleClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.RowDoubleClick -= OnRowDoubleClick;
        }

        private void OnRowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            TreeListView treeListView = sender as TreeListView;
            if (treeListView == null)
            {
                return;
            }
            // A row handle that maps to no node returns null, and in that case the double-click
            // does nothing.
            TreeListNode treeListNode = treeListView.GetNodeByRowHandle(e.HitInfo.RowHandle);
            if (treeListNode != null)
            {
                treeListNode.IsExpanded = !treeListNode.IsExpanded;
            }
        }
    }
}
