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

        public object OldItem { get; }

        public object NewItem { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(RoutedEvent routedEvent, object source, int rowHandle)
            : base(routedEvent, source)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; }
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public abstract class ColumnBase : ContentControl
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
    }

    public class GridColumn : ColumnBase
    {
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
    }

    public abstract partial class DataViewBase : Control
    {
        public DataControlBase DataControl { get; internal set; }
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
        public DefaultColumnChooser(DataViewBase view)
        {
            View = view;
        }

        public DataViewBase View { get; }

        public Control Container { get; protected set; }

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
        public static readonly DependencyProperty ColumnChooserFactoryProperty = DependencyProperty.Register(
            nameof(ColumnChooserFactory), typeof(IColumnChooserFactory), typeof(TableView), new PropertyMetadata(null));

        private Native.DataViewBehavior viewBehavior;

        public IColumnChooserFactory ColumnChooserFactory
        {
            get => (IColumnChooserFactory)GetValue(ColumnChooserFactoryProperty);
            set => SetValue(ColumnChooserFactoryProperty, value);
        }

        protected Native.DataViewBehavior ViewBehavior => viewBehavior ??= CreateViewBehavior();

        protected virtual Native.DataViewBehavior CreateViewBehavior()
        {
            return new Native.GridTableViewBehavior(this);
        }
    }

    public class TreeListView : DataViewBase
    {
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
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(DataControlBase), new PropertyMetadata(null));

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

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControlBase)d;
            control.RaiseEvent(new SelectedItemChangedEventArgs(SelectedItemChangedEvent, control, e.OldValue, e.NewValue));
        }
    }

    [ContentProperty(nameof(Columns))]
    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            nameof(View), typeof(DataViewBase), typeof(GridControl), new PropertyMetadata(null, OnViewChanged));

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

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

