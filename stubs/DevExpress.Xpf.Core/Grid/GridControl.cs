// Stand-in for DevExpress.Xpf.Grid (DevExpress WPF data grid): the grid, its views and columns derive from the
// nearest WPF classes and keep what is set on them.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.Grid
{
    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(RoutedEvent routedEvent, object source, object oldItem, object newItem)
            : base(routedEvent, source)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public SelectedItemChangedEventArgs(object source, object oldItem, object newItem)
            : this(null, source, oldItem, newItem)
        {
        }

        public object OldItem { get; }

        public object NewItem { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class GridViewHitInfoBase
    {
        public GridViewHitInfoBase(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; }
    }

    public class TreeListViewHitInfo : GridViewHitInfoBase
    {
        public TreeListViewHitInfo(int rowHandle, bool inRowCell)
            : base(rowHandle)
        {
            InRowCell = inRowCell;
        }

        public bool InRowCell { get; }
    }

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(RoutedEvent routedEvent, DataViewBase source, GridViewHitInfoBase hitInfo, System.Windows.Input.MouseButton changedButton)
            : base(routedEvent, source)
        {
            HitInfo = hitInfo;
            ChangedButton = changedButton;
        }

        public new DataViewBase Source => (DataViewBase)base.Source;

        public GridViewHitInfoBase HitInfo { get; }

        public System.Windows.Input.MouseButton ChangedButton { get; }
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public class ColumnContentChangedEventArgs : EventArgs
    {
        public ColumnContentChangedEventArgs(DependencyProperty property)
        {
            Property = property;
        }

        public DependencyProperty Property { get; }
    }

    public delegate void ColumnContentChangedEventHandler(object sender, ColumnContentChangedEventArgs e);

    public abstract class BaseColumn : ContentControl
    {
        public static readonly DependencyProperty ActualHeaderWidthProperty = DependencyProperty.Register(
            nameof(ActualHeaderWidth), typeof(double), typeof(BaseColumn), new PropertyMetadata(double.NaN));

        public event ColumnContentChangedEventHandler ContentChanged;

        public double ActualHeaderWidth
        {
            get => (double)GetValue(ActualHeaderWidthProperty);
            set => SetValue(ActualHeaderWidthProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            ContentChanged?.Invoke(this, new ColumnContentChangedEventArgs(e.Property));
        }
    }

    public abstract class ColumnBase : BaseColumn
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(
            nameof(FieldName), typeof(string), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            nameof(CellTemplate), typeof(DataTemplate), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            nameof(Visible), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));

        public string FieldName
        {
            get => (string)GetValue(FieldNameProperty);
            set => SetValue(FieldNameProperty, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate CellTemplate
        {
            get => (DataTemplate)GetValue(CellTemplateProperty);
            set => SetValue(CellTemplateProperty, value);
        }

        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        public static readonly DependencyProperty VisibleIndexProperty = DependencyProperty.Register(
            nameof(VisibleIndex), typeof(int), typeof(ColumnBase), new PropertyMetadata(-1));

        public int VisibleIndex
        {
            get => (int)GetValue(VisibleIndexProperty);
            set => SetValue(VisibleIndexProperty, value);
        }

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            nameof(Width), typeof(double), typeof(ColumnBase), new PropertyMetadata(double.NaN));

        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }
    }

    public class GridColumn : ColumnBase
    {
    }

    public enum DropTargetType
    {
        None,
        InsertRowsBefore,
        InsertRowsAfter,
        InsertRowsIntoNode,
    }

    public class BaseGridHeader : Control
    {
    }

    /// <summary>
    /// The header of a column as the column chooser lists it.
    /// </summary>
    public class ExtendedColumnChooserGridColumnHeader : BaseGridHeader
    {
    }

    public class RowData : DependencyObject
    {
        public object Row { get; set; }

        public DataViewBase View { get; set; }

        public int RowHandle { get; set; }
    }

    public class GridCellData : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(GridCellData), new PropertyMetadata(null));

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public RowData RowData { get; set; }

        public ColumnBase Column { get; set; }
    }

    public class EditGridCellData : GridCellData
    {
    }

    public class TreeListNode
    {
        public object Content { get; set; }

        public TreeListNode ParentNode { get; set; }

        public System.Collections.Generic.List<TreeListNode> Nodes { get; } = new System.Collections.Generic.List<TreeListNode>();

        public bool IsExpanded { get; set; }
    }

    public class TreeListNodeImageSelector
    {
        public virtual System.Windows.Media.ImageSource Select(TreeList.TreeListRowData rowData)
        {
            return null;
        }
    }

    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
        public GridSelectionChangedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    public class PastingFromClipboardEventArgs : RoutedEventArgs
    {
        public PastingFromClipboardEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public delegate void PastingFromClipboardEventHandler(object sender, PastingFromClipboardEventArgs e);

    public class ItemsSourceChangedEventArgs : EventArgs
    {
        public ItemsSourceChangedEventArgs(object oldItemsSource, object newItemsSource)
        {
            OldItemsSource = oldItemsSource;
            NewItemsSource = newItemsSource;
        }

        public object OldItemsSource { get; }

        public object NewItemsSource { get; }
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
    }

    public abstract partial class DataViewBase : Control
    {
        public static readonly DependencyProperty TopRowIndexProperty = DependencyProperty.Register(
            nameof(TopRowIndex), typeof(int), typeof(DataViewBase), new PropertyMetadata(0));

        public int TopRowIndex
        {
            get => (int)GetValue(TopRowIndexProperty);
            set => SetValue(TopRowIndexProperty, value);
        }

        public DataControlBase DataControl { get; internal set; }

        /// <summary>
        /// Always null in this stub, whereas DevExpress returns the element of a row that is
        /// currently shown.
        /// </summary>
        public FrameworkElement GetRowElementByRowHandle(int rowHandle) => null;

        /// <summary>
        /// The row's index in the source list becomes TopRowIndex, ignoring any sorting. Nothing
        /// changes when ItemsSource is not an IList or lacks the row. For example, the third item
        /// of a list gives TopRowIndex 2.
        /// </summary>
        public void ScrollIntoView(object row)
        {
            if (DataControl?.ItemsSource is System.Collections.IList list && list.IndexOf(row) is int index and >= 0)
                TopRowIndex = index;
        }

        /// <summary>
        /// This scrolls only when the applied template contains a ScrollViewer named
        /// PART_ScrollViewer. Otherwise the call does nothing.
        /// </summary>
        public void ChangeVerticalScrollOffsetBy(double offset)
        {
            if (GetTemplateChild("PART_ScrollViewer") is ScrollViewer viewer)
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset + offset);
        }

        public void ChangeHorizontalScrollOffsetBy(double offset)
        {
            if (GetTemplateChild("PART_ScrollViewer") is ScrollViewer viewer)
                viewer.ScrollToHorizontalOffset(viewer.HorizontalOffset + offset);
        }
    }

    public abstract class GridDataViewBase : DataViewBase
    {
    }

    public interface IColumnChooser
    {
        void Show();
        void Hide();
    }

    public interface IColumnChooserFactory
    {
        IColumnChooser Create(Control owner);
    }

    public class DefaultColumnChooser : IColumnChooser
    {
        protected DefaultColumnChooser()
        {
        }

        public DefaultColumnChooser(DataViewBase view)
        {
            View = view;
        }

        public DataViewBase View { get; }

        public Control Container { get; protected set; }

        /// <summary>
        /// Show and Hide act only when a derived class has set Container to a Window, so a chooser
        /// built with the public constructor shows nothing.
        /// </summary>
        public virtual void Show()
        {
            (Container as Window)?.Show();
        }

        public virtual void Hide()
        {
            (Container as Window)?.Hide();
        }
    }

    public class TableView : GridDataViewBase
    {
        /// <summary>
        /// Widths are reset to NaN rather than measured from cell content as DevExpress does.
        /// </summary>
        public void BestFitColumns()
        {
            if (DataControl is GridControl grid)
                foreach (GridColumn column in grid.Columns)
                    column.Width = double.NaN;
        }

        public static readonly DependencyProperty ColumnChooserFactoryProperty = DependencyProperty.Register(
            nameof(ColumnChooserFactory), typeof(IColumnChooserFactory), typeof(TableView), new PropertyMetadata(null));

        private Native.DataViewBehavior viewBehavior;

        public IColumnChooserFactory ColumnChooserFactory
        {
            get => (IColumnChooserFactory)GetValue(ColumnChooserFactoryProperty);
            set => SetValue(ColumnChooserFactoryProperty, value);
        }

        protected Native.DataViewBehavior ViewBehavior
        {
            get
            {
                if (viewBehavior == null)
                {
                    viewBehavior = CreateViewBehavior();
                    viewBehavior.View ??= this;
                }
                return viewBehavior;
            }
        }

        protected virtual Native.DataViewBehavior CreateViewBehavior()
        {
            return new Native.GridTableViewBehavior(this);
        }
    }

    public class TreeListView : DataViewBase
    {
        private readonly System.Collections.Generic.Dictionary<int, TreeListNode> nodes = new System.Collections.Generic.Dictionary<int, TreeListNode>();

        private readonly System.Collections.Generic.Dictionary<object, bool> savedNodesState = new System.Collections.Generic.Dictionary<object, bool>();

        /// <summary>
        /// Nothing in this class adds to the node map, so every handle gives null here, unlike
        /// DevExpress, which returns the node for a valid handle.
        /// </summary>
        public TreeListNode GetNodeByRowHandle(int rowHandle) => nodes.TryGetValue(rowHandle, out TreeListNode node) ? node : null;

        /// <summary>
        /// The expanded state is keyed by node content. Because the node map stays empty, this
        /// saves nothing.
        /// </summary>
        public void SaveNodesState()
        {
            savedNodesState.Clear();
            foreach (TreeListNode node in nodes.Values)
                if (node.Content != null)
                    savedNodesState[node.Content] = node.IsExpanded;
        }

        /// <summary>
        /// Nothing in the stub raises this event, whereas DevExpress raises it when a row is
        /// double-clicked.
        /// </summary>
        public static readonly RoutedEvent RowDoubleClickEvent = EventManager.RegisterRoutedEvent(
            nameof(RowDoubleClick), RoutingStrategy.Direct, typeof(RowDoubleClickEventHandler), typeof(TreeListView));

        public event RowDoubleClickEventHandler RowDoubleClick
        {
            add => AddHandler(RowDoubleClickEvent, value);
            remove => RemoveHandler(RowDoubleClickEvent, value);
        }
    }

    public abstract class DataControlBase : Control
    {
        public static bool AllowInfiniteGridSize { get; set; }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(DataControlBase), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Raised with the old and the new source each time ItemsSource changes.
        /// </summary>
        public event ItemsSourceChangedEventHandler ItemsSourceChanged;

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControlBase)d;
            control.ItemsSourceChanged?.Invoke(control, new ItemsSourceChangedEventArgs(e.OldValue, e.NewValue));
        }

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedItemChanged), RoutingStrategy.Direct, typeof(SelectedItemChangedEventHandler), typeof(DataControlBase));

        public event SelectedItemChangedEventHandler SelectedItemChanged
        {
            add => AddHandler(SelectedItemChangedEvent, value);
            remove => RemoveHandler(SelectedItemChangedEvent, value);
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The criteria are only stored, and rows are not filtered, unlike DevExpress.
        /// </summary>
        public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register(
            nameof(FilterCriteria), typeof(DevExpress.Data.Filtering.CriteriaOperator), typeof(DataControlBase), new PropertyMetadata(null));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectionChanged), RoutingStrategy.Direct, typeof(GridSelectionChangedEventHandler), typeof(DataControlBase));

        private int dataUpdateCount;

        public event GridSelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria
        {
            get => (DevExpress.Data.Filtering.CriteriaOperator)GetValue(FilterCriteriaProperty);
            set => SetValue(FilterCriteriaProperty, value);
        }

        public bool IsUpdateLocked => dataUpdateCount > 0;

        /// <summary>
        /// This only counts nesting, and nothing is deferred or refreshed when the count returns to
        /// zero. EndDataUpdate stops at zero, so an extra call is ignored.
        /// </summary>
        public void BeginDataUpdate() => dataUpdateCount++;

        public void EndDataUpdate()
        {
            if (dataUpdateCount > 0)
                dataUpdateCount--;
        }

        public void SaveLayoutToStream(System.IO.Stream stream) => DevExpress.Xpf.Core.Serialization.DXSerializer.Serialize(this, stream, GetType().Name, null);

        public void RestoreLayoutFromStream(System.IO.Stream stream) => DevExpress.Xpf.Core.Serialization.DXSerializer.Deserialize(this, stream, GetType().Name, null);

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControlBase)d;
            control.RaiseEvent(new SelectedItemChangedEventArgs(SelectedItemChangedEvent, control, e.OldValue, e.NewValue));
            control.RaiseEvent(new GridSelectionChangedEventArgs(SelectionChangedEvent, control));
        }
    }

    [ContentProperty(nameof(Columns))]
    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            nameof(View), typeof(DataViewBase), typeof(GridControl), new PropertyMetadata(null, OnViewChanged));

        public static readonly RoutedEvent PastingFromClipboardEvent = EventManager.RegisterRoutedEvent(
            nameof(PastingFromClipboard), RoutingStrategy.Bubble, typeof(PastingFromClipboardEventHandler), typeof(GridControl));

        /// <summary>
        /// The grid raises PastingFromClipboard when the Paste command is executed on it.
        /// </summary>
        public GridControl()
        {
            CommandBindings.Add(new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Paste,
                (sender, e) => RaiseEvent(new PastingFromClipboardEventArgs(PastingFromClipboardEvent, this))));
        }

        public event PastingFromClipboardEventHandler PastingFromClipboard
        {
            add => AddHandler(PastingFromClipboardEvent, value);
            remove => RemoveHandler(PastingFromClipboardEvent, value);
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        /// <summary>
        /// The visible index is returned unchanged, with no mapping through sorting or grouping as
        /// in DevExpress.
        /// </summary>
        public int GetRowHandleByVisibleIndex(int visibleIndex) => visibleIndex;

        /// <summary>
        /// The handle is treated as an index into an IList ItemsSource. Handles outside 0 to
        /// Count-1 and sources that are not lists leave the selection unchanged.
        /// </summary>
        public void SelectItem(int rowHandle)
        {
            if (ItemsSource is System.Collections.IList list && rowHandle >= 0 && rowHandle < list.Count)
                SelectedItem = list[rowHandle];
        }

        public DataViewBase View
        {
            get => (DataViewBase)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is DataViewBase view)
                view.DataControl = (GridControl)d;
        }
    }
}

