// Stand-in for DevExpress.Xpf.Grid drag-and-drop managers (DevExpress WPF data grid): behaviors that raise StartDrag
// and Dropped for rows dragged in the grid they are attached to.
using System.Collections;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Xpf.Grid.DragDrop
{
    public class GridStartDragEventArgs : RoutedEventArgs
    {
        public IList DraggedRows { get; set; }

        public bool CanDrag { get; set; } = true;
    }

    public delegate void GridStartDragEventHandler(object sender, GridStartDragEventArgs e);

    public class GridDroppedEventArgs : RoutedEventArgs
    {
        public IList DraggedRows { get; set; }

        public object TargetRow { get; set; }
    }

    public delegate void GridDroppedEventHandler(object sender, GridDroppedEventArgs e);

    public class TreeListStartDragEventArgs : RoutedEventArgs
    {
        public TreeListStartDragEventArgs(TreeListDragDropManager manager)
        {
            Manager = manager;
        }

        public TreeListDragDropManager Manager { get; }

        public bool CanDrag { get; set; } = true;
    }

    public delegate void TreeListStartDragEventHandler(object sender, TreeListStartDragEventArgs e);

    public class TreeListDragOverEventArgs : RoutedEventArgs
    {
        public TreeListNode TargetNode { get; set; }

        public IList DraggedRows { get; set; }

        public DropTargetType DropTargetType { get; set; }

        public bool AllowDrop { get; set; }
    }

    public delegate void TreeListDragOverEventHandler(object sender, TreeListDragOverEventArgs e);

    public class TreeListDropEventArgs : RoutedEventArgs
    {
        public TreeListNode TargetNode { get; set; }

        public IList DraggedRows { get; set; }

        public DropTargetType DropTargetType { get; set; }
    }

    public delegate void TreeListDropEventHandler(object sender, TreeListDropEventArgs e);
}

namespace DevExpress.Xpf.Grid
{
    using DevExpress.Xpf.Grid.DragDrop;

    public class GridDragDropManager : Behavior<FrameworkElement>
    {
        public event GridStartDragEventHandler StartDrag;
        public event GridDroppedEventHandler Dropped;

        /// <summary>
        /// No mouse handling is attached in this stub, so StartDrag and Dropped fire only when a
        /// derived class calls these raisers. The DevExpress manager raises them itself while the
        /// user drags rows.
        /// </summary>
        protected void OnStartDrag(GridStartDragEventArgs e) => StartDrag?.Invoke(this, e);

        protected void OnDropped(GridDroppedEventArgs e) => Dropped?.Invoke(this, e);
    }

    public class TreeListDragDropManager : Behavior<FrameworkElement>
    {
        public bool AllowDrag { get; set; }

        public bool AllowDrop { get; set; }

        /// <summary>
        /// The stub never fills this list, whereas the DevExpress manager holds the rows being
        /// dragged here.
        /// </summary>
        public IList DraggingRows { get; } = new ArrayList();

        public event TreeListStartDragEventHandler StartDrag;
        public event TreeListDragOverEventHandler DragOver;
        public event TreeListDropEventHandler Drop;

        protected void OnStartDrag(TreeListStartDragEventArgs e) => StartDrag?.Invoke(this, e);

        protected void OnDragOver(TreeListDragOverEventArgs e) => DragOver?.Invoke(this, e);

        protected void OnDrop(TreeListDropEventArgs e) => Drop?.Invoke(this, e);
    }
}
