/*
 * A DevExpress grid whose column headers lay out a separate RenderSurface that draws the table
 * body. Header widths are converted to device pixels and stored in the GridColumnBase configs kept
 * in each column's Tag. At render time those configs are ordered by VisibleIndex and given
 * cumulative Left offsets. They are then passed, with the scroll offset and canvas size, to render
 * subscribers. Vertical scrolling lives in dependency properties bound to the ScrollableTableView,
 * and every scroll, resize or column change raises the layout-changed handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace ChartPanels;

internal sealed partial class TableControl : GridControl
{
    /// <summary>
    /// Upper bound for VerticalScrollOffset, bound one-way into the view; OnPropertyChanged clamps
    /// the offset whenever this value changes.
    /// </summary>
    public static readonly DependencyProperty VerticalScrollMaximumProperty =
        DependencyProperty.Register(nameof(VerticalScrollMaximum), typeof(double), typeof(TableControl),
            new PropertyMetadata(0d));

    /// <summary>
    /// Bound two-way with the view, so a scroll in the view and a mouse wheel both pass through
    /// VerticalScrollOffsetChanged, which caches the value and raises layout changed.
    /// </summary>
    public static readonly DependencyProperty VerticalScrollOffsetProperty = DependencyProperty.Register(
        nameof(VerticalScrollOffset), typeof(double), typeof(TableControl),
        new PropertyMetadata(0d, VerticalScrollOffsetChanged));

    /// <summary>
    /// Forwarded to the view on change and also used as the mouse-wheel step in
    /// OnRenderControlMouseWheel.
    /// </summary>
    public static readonly DependencyProperty RowsHeightProperty = DependencyProperty.Register(
        nameof(RowsHeight), typeof(int), typeof(TableControl),
        new PropertyMetadata(0, RowsHeightChanged));

    /// <summary>
    /// Copy of VerticalScrollOffset taken in OnScrollOffsetChanged and handed to render subscribers
    /// in OnRender.
    /// </summary>
    private double _scrollOffset;

    /// <summary>
    /// Starts empty so OnRender can run before any column exists; rebuilt from the column Tags on
    /// every collection change.
    /// </summary>
    private GridColumnBase[] _columns = Array.Empty<GridColumnBase>();

    /// <summary>
    /// Backing delegates for the Add/Remove handler pairs below, changed only through Combine and
    /// Remove.
    /// </summary>
    private RenderControlMouseEventHandler _renderControlContextMenu;

    private EventHandler _renderControlResize;

    private EventHandler _renderControlMouseLeave;

    private EventHandler _renderControlMouseEnter;

    private RenderControlMouseEventHandler _renderControlMouseClick;

    private RenderControlMouseEventHandler _renderControlMouseWheel;

    private EventHandler<ChartRenderEventArgs> _render;

    /// <summary>
    /// Raised on surface resize, scroll offset change, column add or reset, and grid load.
    /// </summary>
    private EventHandler _layoutChanged;


    public TableControl()
    {
        InitializeComponent();

        RenderSurface.RenderControlShowContextMenu += OnRenderControlShowContextMenu;
        // Layout-changed handlers run before resize handlers for the same resize.
        RenderSurface.RenderControlResize += (d, s) =>
        {
            _layoutChanged?.Invoke(this, EventArgs.Empty);
            _renderControlResize?.Invoke(d, s);
        };
        RenderSurface.RenderControlMouseLeave += OnRenderControlMouseLeave;
        RenderSurface.RenderControlMouseEnter += OnRenderControlMouseEnter;
        RenderSurface.RenderControlMouseDown += OnRenderControlMouseDown;
        // Mouse up and move are forwarded as they come, with no context-menu check.
        RenderSurface.RenderControlMouseUp += (d, s) => RenderMouseUp?.Invoke(d, s);
        RenderSurface.RenderControlMouseMove += (d, s) => RenderMouseMove?.Invoke(d, s);
        RenderSurface.RenderControlMouseClick += OnRenderControlMouseClick;
        RenderSurface.RenderControlMouseDoubleClick += OnRenderControlMouseDoubleClick;
        RenderSurface.RenderControlMouseWheel += OnRenderControlMouseWheel;
        RenderSurface.Render += OnRender;

        Columns.CollectionChanged += OnColumnsCollectionChanged;
        View.SetBinding(ScrollableTableView.VerticalScrollMaximumProperty,
            new Binding(nameof(VerticalScrollMaximum)) { Source = this, Mode = BindingMode.OneWay });
        View.SetBinding(ScrollableTableView.VerticalScrollOffsetProperty,
            new Binding(nameof(VerticalScrollOffset)) { Mode = BindingMode.TwoWay, Source = this });

        // Column widths need a PresentationSource, so widths skipped earlier by UpdateColumnWidth
        // are computed again once the grid is loaded.
        Loaded += OnGridLoaded;
    }

    public event RenderControlMouseEventHandler RenderMouseDown;

    public event RenderControlMouseEventHandler RenderMouseUp;

    public event RenderControlMouseEventHandler RenderMouseMove;

    public event RenderControlMouseEventHandler RenderMouseDoubleClick;

    public void AddContextMenuShowingHandler(RenderControlMouseEventHandler handler)
    {
        Combine(ref _renderControlContextMenu, handler);
    }

    public void RemoveContextMenuShowingHandler(RenderControlMouseEventHandler handler)
    {
        Remove(ref _renderControlContextMenu, handler);
    }

    public void AddResizeHandler(EventHandler handler)
    {
        Combine(ref _renderControlResize, handler);
    }

    public void RemoveResizeHandler(EventHandler handler)
    {
        Remove(ref _renderControlResize, handler);
    }

    public void AddMouseLeaveHandler(EventHandler handler)
    {
        Combine(ref _renderControlMouseLeave, handler);
    }

    public void RemoveMouseLeaveHandler(EventHandler handler)
    {
        Remove(ref _renderControlMouseLeave, handler);
    }

    public void AddMouseEnterHandler(EventHandler handler)
    {
        Combine(ref _renderControlMouseEnter, handler);
    }

    public void RemoveMouseEnterHandler(EventHandler handler)
    {
        Remove(ref _renderControlMouseEnter, handler);
    }

    public void AddMouseClickHandler(RenderControlMouseEventHandler handler)
    {
        Combine(ref _renderControlMouseClick, handler);
    }

    public void RemoveMouseClickHandler(RenderControlMouseEventHandler handler)
    {
        Remove(ref _renderControlMouseClick, handler);
    }

    public void AddMouseWheelHandler(RenderControlMouseEventHandler handler)
    {
        Combine(ref _renderControlMouseWheel, handler);
    }

    public void RemoveMouseWheelHandler(RenderControlMouseEventHandler handler)
    {
        Remove(ref _renderControlMouseWheel, handler);
    }

    public void AddRenderHandler(EventHandler<ChartRenderEventArgs> handler)
    {
        Combine(ref _render, handler);
    }

    public void RemoveRenderHandler(EventHandler<ChartRenderEventArgs> handler)
    {
        Remove(ref _render, handler);
    }

    public void AddLayoutChangedHandler(EventHandler handler)
    {
        Combine(ref _layoutChanged, handler);
    }

    public void RemoveLayoutChangedHandler(EventHandler handler)
    {
        Remove(ref _layoutChanged, handler);
    }

    /// <summary>
    /// Lock-free add: if another thread replaced the field between the read and CompareExchange,
    /// the exchange returns that newer delegate and the loop combines again on top of it. Example:
    /// field read as A, another thread stores A+B, CompareExchange returns A+B, which is not A, so
    /// the next pass builds A+B+handler. A null field just becomes the handler.
    /// </summary>
    private static void Combine<T>(ref T field, T handler) where T : Delegate
    {
        var current = field;
        T previous;
        do
        {
            previous = current;
            var combined = (T)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref field, combined, previous);
        } while ((object)current != previous);
    }

    /// <summary>
    /// Same compare-and-swap loop as Combine; removing a handler that is not present leaves the
    /// delegate as it was, and removing the last one leaves null.
    /// </summary>
    private static void Remove<T>(ref T field, T handler) where T : Delegate
    {
        var current = field;
        T previous;
        do
        {
            previous = current;
            var removed = (T)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref field, removed, previous);
        } while ((object)current != previous);
    }

    public int CanvasWidth => RenderSurface.CanvasWidth;

    public int CanvasHeight => RenderSurface.CanvasHeight;

    public double VerticalScrollMaximum
    {
        get => (double)GetValue(VerticalScrollMaximumProperty);
        set => SetValue(VerticalScrollMaximumProperty, value);
    }

    private static void VerticalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((TableControl)d).OnScrollOffsetChanged((double)e.NewValue);
    }

    public double VerticalScrollOffset
    {
        get => (double)GetValue(VerticalScrollOffsetProperty);
        set => SetValue(VerticalScrollOffsetProperty, value);
    }

    private static void RowsHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((TableControl)d).OnRowsHeightChanged((int)e.NewValue);
    }

    public int RowsHeight
    {
        get => (int)GetValue(RowsHeightProperty);
        set => SetValue(RowsHeightProperty, value);
    }

    /// <summary>
    /// Asks the surface for an asynchronous redraw, which later reaches OnRender.
    /// </summary>
    public void InvalidateRender()
    {
        RenderSurface.InvalidateAsync();
    }

    private void OnRowsHeightChanged(int height)
    {
        ((ScrollableTableView)View).RowsHeight = height;
    }

    private void OnScrollOffsetChanged(double offset)
    {
        _scrollOffset = offset;
        _layoutChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// _columns is rebuilt from the whole collection for every action; columns whose Tag is not a
    /// GridColumnBase are dropped. Only Add and Reset hook columns for width tracking.
    /// </summary>
    private void OnColumnsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var columns = (ICollection<GridColumn>)sender!;
        _columns = columns.Select(c => c.Tag).OfType<GridColumnBase>().ToArray();

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                OnAddColumnInternal(e.NewItems!.OfType<GridColumn>());
                break;
            case NotifyCollectionChangedAction.Reset:
                OnAddColumnInternal(columns);
                break;
        }
    }

    private void OnAddColumnInternal(IEnumerable<GridColumn> columns)
    {
        foreach (var c in columns)
        {
            UpdateColumnWidth(c, false);
            // Unhooking first keeps a column from getting a second handler when Reset passes
            // columns that were already hooked.
            c.ContentChanged -= OnColumnContentChanged; //for sure
            c.ContentChanged += OnColumnContentChanged;
        }

        _layoutChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// With notify true the width goes through the ActualWidth setter; with false it uses
    /// SetActualWidth, and the callers then raise layout changed once after their loop.
    /// </summary>
    private void UpdateColumnWidth(GridColumn column, bool notify)
    {
        if (column.Tag is not GridColumnBase config)
            return;

        // Returns without a width while the control has no presentation source. Example: at a 1.5
        // device scale, a header width of 100 becomes 150 device pixels.
        var presentationSource = PresentationSource.FromVisual(this);

        if (presentationSource?.CompositionTarget == null)
            return;

        // should get exact column size for render control
        // column.ActualHeaderWidth measures in GUI SIZE (with some scale factor) - not device
        var width = presentationSource.CompositionTarget
            .TransformToDevice
            .Transform(new Point(column.ActualHeaderWidth, 0)).X;

        if (notify)
            config.ActualWidth = width;
        else
            config.SetActualWidth(width);
    }

    private void OnColumnContentChanged(object? sender, ColumnContentChangedEventArgs e)
    {
        // Only header-width changes matter; all other column content changes are ignored.
        if (e.Property != BaseColumn.ActualHeaderWidthProperty)
            return;

        var column = (GridColumn)sender;
        UpdateColumnWidth(column, true);
    }

    private void OnGridLoaded(object? sender, RoutedEventArgs e)
    {
        foreach (GridColumn c in Columns)
        {
            UpdateColumnWidth(c, false);
        }

        _layoutChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnRenderControlMouseLeave(object sender, EventArgs e)
    {
        _renderControlMouseLeave?.Invoke(sender, e);
    }

    private void OnRenderControlMouseEnter(object sender, EventArgs e)
    {
        _renderControlMouseEnter?.Invoke(sender, e);
    }

    private void OnRenderControlMouseDown(object sender, RenderControlMouseEventArgs e)
    {
        // A right click that opens a menu here is not forwarded as a mouse-down.
        if (e.Button == MouseButtons.Right && ShowContextMenuHere())
            return;

        RenderMouseDown?.Invoke(sender, e);
    }

    private void OnRenderControlMouseClick(object sender, RenderControlMouseEventArgs e)
    {
        _renderControlMouseClick?.Invoke(sender, e);
    }

    private void OnRenderControlMouseDoubleClick(object sender, RenderControlMouseEventArgs e)
    {
        RenderMouseDoubleClick?.Invoke(sender, e);
    }

    private void OnRenderControlMouseWheel(object sender, RenderControlMouseEventArgs e)
    {
        // Each wheel event moves one RowsHeight, up for a positive Delta and down otherwise,
        // whatever the size of Delta.
        var delta = RowsHeight;
        var offset = VerticalScrollOffset + (e.Delta > 0 ? -delta : delta);

        // A step that would pass either bound is dropped, not clamped. Example: offset 10 with
        // RowsHeight 20 scrolling up gives -10, so nothing changes and the wheel handlers are not
        // called.
        if (offset < 0)
            return;

        if (offset > VerticalScrollMaximum)
            return;

        // Setting the property runs the change callback, so _scrollOffset and layout changed are
        // updated before the wheel handlers run.
        VerticalScrollOffset = offset;
        _renderControlMouseWheel?.Invoke(sender, e);
    }

    private void OnRender(RenderContext context)
    {
        var x = 0d;

        if (_render == null)
            return;

        // The Select assigns Left as it runs, and ToArray runs it before subscribers are invoked.
        // Visible columns get running offsets, while hidden ones keep their old Left and add no
        // width. Example: visible widths 100 and 80 at VisibleIndex 0 and 1 get Left 0 and 100.
        // The trailing arguments are the cached scroll offset, 0, and the canvas size.
        _render.Invoke(
            this,
            new ChartRenderEventArgs(context,
                _columns.OrderBy(c => c.VisibleIndex)
                    .Select(c =>
                    {
                        if (c.Visible)
                        {
                            c.Left = (int)x;
                            x += c.ActualWidth;
                        }

                        return c;
                    })
                    .ToArray(), _scrollOffset, 0, RenderSurface.CanvasWidth, RenderSurface.CanvasHeight));
    }

    private void OnRenderControlShowContextMenu(object sender, RenderControlMouseEventArgs e)
    {
        // When a menu on this control opens, context-menu subscribers are not notified.
        if (ShowContextMenuHere())
            return;

        _renderControlContextMenu?.Invoke(sender, e);
    }

    private bool ShowContextMenuHere()
    {
        // A WPF ContextMenu takes priority; the DevExpress popup menu attached through BarManager
        // is tried next.
        if (ContextMenu is { } contextMenu)
        {
            contextMenu.IsOpen = true;
            return true;
        }

        if (BarManager.GetDXContextMenu(this) is PopupMenu menu)
        {
            DialogExtensions2.OpenPopupFor(menu, this);
            return true;
        }

        return false;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // Keeps the offset within a shrinking maximum. Example: offset 300 with a new maximum of
        // 200 becomes 200, which runs the offset-changed path; a larger maximum leaves the offset
        // unchanged.
        if (Equals(e.Property, VerticalScrollMaximumProperty))
            VerticalScrollOffset = Math.Min(VerticalScrollOffset, (double)e.NewValue);
    }
}
