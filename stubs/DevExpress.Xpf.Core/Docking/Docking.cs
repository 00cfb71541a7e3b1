// Stand-in for DevExpress.Xpf.Docking (DevExpress WPF docking): the layout manager, its layout items (panels, groups,
// float groups) and their events. Items derive from the nearest WPF classes and keep what is set on them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    public enum FloatState
    {
        Normal,
        Minimized,
        Maximized,
    }

    public enum DockOperation
    {
        Dock,
        Float,
        Close,
        Hide,
        Restore,
        Move,
        Reorder,
        Resize,
        DockAsTabbedDocument,
        DockAsTabbedGroup,
        FloatAsTabbedDocument,
    }

    public enum ClosingBehavior
    {
        Default,
        HideToClosedPanelsCollection,
        ImmediatelyRemove,
    }

    public class UIChildrenCollection : ObservableCollection<object>
    {
        public T GetElement<T>() where T : class => this.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// Nothing in this stub docks, floats, closes or auto-hides an item; properties such as
    /// AllowClose, FloatSize and ItemWidth are only stored, whereas DevExpress's layout manager
    /// acts on them.
    /// </summary>
    public abstract class BaseLayoutItem : ContentControl, ISerializableItem
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption), typeof(object), typeof(BaseLayoutItem), new PropertyMetadata(null, OnCaptionChanged));

        private static readonly DependencyPropertyKey ActualCaptionPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(ActualCaption), typeof(string), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty ActualCaptionProperty = ActualCaptionPropertyKey.DependencyProperty;

        public static readonly DependencyProperty CaptionTemplateProperty = DependencyProperty.Register(
            nameof(CaptionTemplate), typeof(DataTemplate), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty FloatSizeProperty = DependencyProperty.Register(
            nameof(FloatSize), typeof(Size), typeof(BaseLayoutItem), new PropertyMetadata(Size.Empty));

        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            nameof(ItemWidth), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
            nameof(ItemHeight), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public static readonly DependencyProperty ParentNameProperty = DependencyProperty.Register(
            nameof(ParentName), typeof(string), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(false, (d, e) => ((BaseLayoutItem)d).OnIsActiveChanged((bool)e.NewValue)));

        public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register(
            "IsCloseButtonVisible", typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        public static readonly DependencyProperty IsFloatingRootItemProperty = DependencyProperty.Register(
            nameof(IsFloatingRootItem), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(false));

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            nameof(Image), typeof(ImageSource), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowCloseProperty = DependencyProperty.Register(
            nameof(AllowClose), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        public static readonly DependencyProperty ClosingBehaviorProperty = DependencyProperty.Register(
            nameof(ClosingBehavior), typeof(ClosingBehavior), typeof(BaseLayoutItem), new PropertyMetadata(ClosingBehavior.Default));

        public object Caption
        {
            get => GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public string ActualCaption => (string)GetValue(ActualCaptionProperty);

        public DataTemplate CaptionTemplate
        {
            get => (DataTemplate)GetValue(CaptionTemplateProperty);
            set => SetValue(CaptionTemplateProperty, value);
        }

        public Size FloatSize
        {
            get => (Size)GetValue(FloatSizeProperty);
            set => SetValue(FloatSizeProperty, value);
        }

        public GridLength ItemWidth
        {
            get => (GridLength)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        public GridLength ItemHeight
        {
            get => (GridLength)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public string ParentName
        {
            get => (string)GetValue(ParentNameProperty);
            set => SetValue(ParentNameProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public bool IsFloatingRootItem => (bool)GetValue(IsFloatingRootItemProperty);

        public bool IsFloating => this is FloatGroup || Parent is FloatGroup;

        /// <summary>
        /// IsClosed changes only when Closed is set or OnClosed runs, and no panel is moved into
        /// ClosedPanels, whereas DevExpress closes a panel according to ClosingBehavior, keeping it
        /// in ClosedPanels or removing it.
        /// </summary>
        public bool IsClosed { get; internal set; }

        public bool Closed
        {
            get => IsClosed;
            set => IsClosed = value;
        }

        public bool IsAutoHidden { get; internal set; }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public bool AllowClose
        {
            get => (bool)GetValue(AllowCloseProperty);
            set => SetValue(AllowCloseProperty, value);
        }

        public ClosingBehavior ClosingBehavior
        {
            get => (ClosingBehavior)GetValue(ClosingBehaviorProperty);
            set => SetValue(ClosingBehaviorProperty, value);
        }

        private LayoutGroup parent;

        static BaseLayoutItem()
        {
            VisibilityProperty.OverrideMetadata(typeof(BaseLayoutItem), new FrameworkPropertyMetadata(Visibility.Visible,
                (d, e) => ((BaseLayoutItem)d).OnVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue)));
        }

        protected BaseLayoutItem()
        {
            Loaded += (s, e) => OnLoaded();
            IsVisibleChanged += (s, e) => OnIsVisibleChanged((bool)e.NewValue);
            OnCreate();
        }

        public new LayoutGroup Parent
        {
            get => parent;
            internal set
            {
                if (ReferenceEquals(parent, value))
                    return;
                if (parent != null)
                    parent.Loaded -= OnParentLoadedHandler;
                parent = value;
                if (parent != null)
                    parent.Loaded += OnParentLoadedHandler;
                OnParentChanged();
            }
        }

        public UIChildrenCollection UIElements { get; } = new UIChildrenCollection();

        private void OnParentLoadedHandler(object sender, RoutedEventArgs e) => OnParentLoaded();

        protected virtual void OnParentChanged()
        {
        }

        protected internal virtual void OnParentItemsChanged()
        {
        }

        protected virtual void OnParentLoaded()
        {
        }

        protected virtual void OnLoaded()
        {
        }

        protected virtual void OnVisibilityChanged(Visibility oldVisibility, Visibility newVisibility)
        {
        }

        protected virtual void OnIsVisibleChanged(bool isVisible)
        {
        }

        protected virtual void OnIsActiveChanged(bool value)
        {
        }

        private static void OnCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(ActualCaptionPropertyKey, e.NewValue?.ToString());
        }

        protected virtual void OnCreate()
        {
        }

        protected virtual void OnClosed()
        {
            IsClosed = true;
        }
    }

    public class ContentItem : BaseLayoutItem
    {
    }

    public class LayoutPanel : ContentItem
    {
    }

    public class DocumentPanel : LayoutPanel
    {
        public static readonly DependencyProperty RestoreBoundsProperty = DependencyProperty.RegisterAttached(
            "RestoreBounds", typeof(Rect), typeof(DocumentPanel), new PropertyMetadata(Rect.Empty));

        public static Rect GetRestoreBounds(DependencyObject d) => (Rect)d.GetValue(RestoreBoundsProperty);

        public static void SetRestoreBounds(DependencyObject d, Rect value) => d.SetValue(RestoreBoundsProperty, value);
    }

    public class BaseLayoutItemCollection : ObservableCollection<BaseLayoutItem>
    {
        private readonly LayoutGroup owner;

        public BaseLayoutItemCollection(LayoutGroup owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The child gets its Parent and an OnParentItemsChanged call, but it is not added to the
        /// group's logical or visual tree, so it is not rendered from here, unlike DevExpress,
        /// which displays a group's children.
        /// </summary>
        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
            NotifyItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            NotifyItemsChanged();
        }

        private void NotifyItemsChanged()
        {
            foreach (BaseLayoutItem child in this)
                child.OnParentItemsChanged();
        }
    }

    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(LayoutGroup), new PropertyMetadata(Orientation.Horizontal));

        public LayoutGroup()
        {
            Items = new BaseLayoutItemCollection(this);
        }

        public BaseLayoutItemCollection Items { get; }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public void Add(BaseLayoutItem item) => Items.Add(item);

        public BaseLayoutItem[] GetItems() => LayoutItemsHelper.GetItems(this);
    }

    public static class LayoutItemsHelper
    {
        public static BaseLayoutItem[] GetItems(LayoutGroup group)
        {
            var items = new List<BaseLayoutItem>();
            var stack = new Stack<BaseLayoutItem>(group.Items.Reverse());
            while (stack.Count > 0)
            {
                BaseLayoutItem item = stack.Pop();
                items.Add(item);
                if (item is LayoutGroup child)
                    foreach (BaseLayoutItem grandChild in child.Items.Reverse())
                        stack.Push(grandChild);
            }
            return items.ToArray();
        }
    }

    /// <summary>
    /// Switching tabs changes only SelectedTabIndex and raises SelectedItemChanged; nothing shows
    /// or hides the children, unlike DevExpress, which displays the selected tab's content.
    /// </summary>
    public class TabbedGroup : LayoutGroup
    {
        public static readonly DependencyProperty SelectedTabIndexProperty = DependencyProperty.Register(
            nameof(SelectedTabIndex), typeof(int), typeof(TabbedGroup), new PropertyMetadata(0, OnSelectedTabIndexChanged));

        public static readonly DependencyProperty DestroyOnClosingChildrenProperty = DependencyProperty.Register(
            nameof(DestroyOnClosingChildren), typeof(bool), typeof(TabbedGroup), new PropertyMetadata(true));

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        public BaseLayoutItem SelectedItem => SelectedTabIndex >= 0 && SelectedTabIndex < Items.Count ? Items[SelectedTabIndex] : null;

        public bool DestroyOnClosingChildren
        {
            get => (bool)GetValue(DestroyOnClosingChildrenProperty);
            set => SetValue(DestroyOnClosingChildrenProperty, value);
        }

        private static void OnSelectedTabIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var group = (TabbedGroup)d;
            int oldIndex = (int)e.OldValue;
            BaseLayoutItem old = oldIndex >= 0 && oldIndex < group.Items.Count ? group.Items[oldIndex] : null;
            group.SelectedItemChanged?.Invoke(group, new SelectedItemChangedEventArgs(group.SelectedItem, old));
        }
    }

    /// <summary>
    /// No floating window is created: FloatLocation, IsOpen and FloatState are only stored, whereas
    /// in DevExpress a float group is shown in its own window.
    /// </summary>
    public class FloatGroup : LayoutGroup
    {
        public static readonly DependencyProperty FloatLocationProperty = DependencyProperty.Register(
            nameof(FloatLocation), typeof(Point), typeof(FloatGroup), new PropertyMetadata(default(Point)));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(FloatGroup), new PropertyMetadata(true));

        public static readonly DependencyProperty FloatStateProperty = DependencyProperty.Register(
            nameof(FloatState), typeof(FloatState), typeof(FloatGroup), new PropertyMetadata(FloatState.Normal));

        public Point FloatLocation
        {
            get => (Point)GetValue(FloatLocationProperty);
            set => SetValue(FloatLocationProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public FloatState FloatState
        {
            get => (FloatState)GetValue(FloatStateProperty);
            set => SetValue(FloatStateProperty, value);
        }
    }

    public class FloatGroupCollection : ObservableCollection<FloatGroup>
    {
    }

    public class ClosedPanelCollection : ObservableCollection<LayoutPanel>
    {
    }

    public interface IMVVMDockingProperties
    {
        string TargetName { get; set; }
    }

    public interface ILayoutAdapter
    {
        string Resolve(DockLayoutManager owner, object item);
    }

    public interface ISerializableItem
    {
    }

    public interface ISerializationController
    {
        DockLayoutManager Container { get; }
    }

    /// <summary>
    /// ItemsSource is only stored and no panels are generated from it, unlike DevExpress, which
    /// creates a layout item for each object in the source.
    /// </summary>
    public class DockLayoutManager : Control
    {
        public static readonly DependencyProperty DockLayoutManagerProperty = DependencyProperty.RegisterAttached(
            "DockLayoutManager", typeof(DockLayoutManager), typeof(DockLayoutManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty LayoutItemProperty = DependencyProperty.RegisterAttached(
            "LayoutItem", typeof(BaseLayoutItem), typeof(DockLayoutManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(DockLayoutManager), new PropertyMetadata(null));

        public static readonly DependencyProperty LayoutRootProperty = DependencyProperty.Register(
            nameof(LayoutRoot), typeof(LayoutGroup), typeof(DockLayoutManager), new PropertyMetadata(null));

        public static readonly DependencyProperty ActiveDockItemProperty = DependencyProperty.Register(
            nameof(ActiveDockItem), typeof(BaseLayoutItem), typeof(DockLayoutManager), new PropertyMetadata(null, OnActiveDockItemChanged));

        private ISerializationController serializationController;
        private int updateCount;

        public DockLayoutManager()
        {
            LayoutRoot = new LayoutGroup();
        }

        /// <summary>
        /// Of these events only DockItemActivated is raised here, from ActiveDockItem changes; the
        /// others are never raised, since this stub performs no activation, docking, dragging or
        /// closing of its own.
        /// </summary>
        public event DockItemActivatedEventHandler DockItemActivated;
        public event DockItemCancelEventHandler DockItemActivating;
        public event DockItemCancelEventHandler DockItemStartDocking;
        public event DockItemClosedEventHandler DockItemClosed;
        public event DockOperationStartingEventHandler DockOperationStarting;
        public event DockOperationCompletedEventHandler DockOperationCompleted;
        public event DockItemDraggingEventHandler DockItemDragging;

        public static DockLayoutManager GetDockLayoutManager(DependencyObject d) => (DockLayoutManager)d.GetValue(DockLayoutManagerProperty);

        public static void SetDockLayoutManager(DependencyObject d, DockLayoutManager value) => d.SetValue(DockLayoutManagerProperty, value);

        public static BaseLayoutItem GetLayoutItem(DependencyObject d) => (BaseLayoutItem)d.GetValue(LayoutItemProperty);

        public static void SetLayoutItem(DependencyObject d, BaseLayoutItem value) => d.SetValue(LayoutItemProperty, value);

        public System.Collections.IEnumerable ItemsSource
        {
            get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public LayoutGroup LayoutRoot
        {
            get => (LayoutGroup)GetValue(LayoutRootProperty);
            set => SetValue(LayoutRootProperty, value);
        }

        public BaseLayoutItem ActiveDockItem
        {
            get => (BaseLayoutItem)GetValue(ActiveDockItemProperty);
            set => SetValue(ActiveDockItemProperty, value);
        }

        public FloatGroupCollection FloatGroups { get; } = new FloatGroupCollection();

        public ClosedPanelCollection ClosedPanels { get; } = new ClosedPanelCollection();

        public ObservableCollection<BaseLayoutItem> AutoHideGroups { get; } = new ObservableCollection<BaseLayoutItem>();

        public ObservableCollection<BaseLayoutItem> DecomposedItems { get; } = new ObservableCollection<BaseLayoutItem>();

        protected ISerializationController SerializationController => serializationController ??= CreateSerializationController();

        protected virtual ISerializationController CreateSerializationController() => new SerializationController(this);

        protected virtual FloatGroup CreateFloatGroup() => new FloatGroup();

        internal BaseLayoutItem CreateItem(string typeStr) => (SerializationController as SerializationController)?.CreateItem(typeStr);

        internal void CheckRestoredItems(List<ISerializableItem> restored) => (SerializationController as SerializationController)?.CheckRestored(restored);

        private IEnumerable<BaseLayoutItem> AllItems()
        {
            var stack = new Stack<BaseLayoutItem>(FloatGroups.Cast<BaseLayoutItem>().Concat(ClosedPanels).Append(LayoutRoot).Where(i => i != null));
            while (stack.Count > 0)
            {
                BaseLayoutItem item = stack.Pop();
                yield return item;
                if (item is LayoutGroup group)
                    foreach (BaseLayoutItem child in group.Items)
                        stack.Push(child);
            }
        }

        public BaseLayoutItem GetItem(string name) => AllItems().FirstOrDefault(i => i.Name == name);

        public BaseLayoutItem[] GetItems() => AllItems().ToArray();

        /// <summary>
        /// Only stored; no float windows exist in this stub for it to affect.
        /// </summary>
        public bool OwnsFloatWindows { get; set; } = true;

        public bool IsUpdateLocked => updateCount > 0;

        /// <summary>
        /// Only counts nesting; EndUpdate triggers no layout update, unlike DevExpress, where
        /// pending layout changes are applied once the last EndUpdate unlocks the manager.
        /// </summary>
        public void BeginUpdate() => updateCount++;

        public void EndUpdate()
        {
            if (updateCount > 0)
                updateCount--;
        }

        public void HideView(BaseLayoutItem item)
        {
            if (item != null)
                item.Visibility = Visibility.Collapsed;
        }

        public void SaveLayoutToStream(Stream stream) => DevExpress.Xpf.Core.Serialization.DXSerializer.Serialize(this, stream, GetType().Name, null);

        public void RestoreLayoutFromStream(Stream stream) => DevExpress.Xpf.Core.Serialization.DXSerializer.Deserialize(this, stream, GetType().Name, null);

        /// <summary>
        /// Setting the property activates the item directly, with no cancellable DockItemActivating
        /// step as in DevExpress; only the IsActive flags of the old and new item change.
        /// </summary>
        private static void OnActiveDockItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockLayoutManager)d;
            if (e.OldValue is BaseLayoutItem old)
                old.IsActive = false;
            if (e.NewValue is BaseLayoutItem item)
            {
                item.IsActive = true;
                manager.DockItemActivated?.Invoke(manager, new DockItemActivatedEventArgs(item, e.OldValue as BaseLayoutItem));
            }
        }
    }

    public class SerializationController : ISerializationController
    {
        public SerializationController(DockLayoutManager container)
        {
            Container = container;
        }

        public DockLayoutManager Container { get; }

        internal BaseLayoutItem CreateItem(string typeStr) => CreateItemByType(null, typeStr);

        internal void CheckRestored(List<ISerializableItem> restored) => CheckRestoredItems(restored);

        protected virtual void CheckRestoredItems(List<ISerializableItem> restored)
        {
        }

        /// <summary>
        /// Only these five type names are recognised and any other gives null, whereas DevExpress's
        /// controller also creates other item kinds, such as document and auto-hide groups; the
        /// info argument is ignored.
        /// </summary>
        protected virtual BaseLayoutItem CreateItemByType(DevExpress.Utils.Serializing.Helpers.XtraPropertyInfo info, string typeStr)
        {
            return typeStr switch
            {
                "layoutpanel" => new LayoutPanel(),
                "floatGroup" => new FloatGroup(),
                "tabbedGroup" => new TabbedGroup(),
                "layoutGroup" => new LayoutGroup(),
                "documentPanel" => new DocumentPanel(),
                _ => null,
            };
        }
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class DockItemEventArgs : RoutedEventArgs
    {
        public DockItemEventArgs(BaseLayoutItem item)
        {
            Item = item;
        }

        public BaseLayoutItem Item { get; }
    }

    public class DockItemActivatedEventArgs : DockItemEventArgs
    {
        public DockItemActivatedEventArgs(BaseLayoutItem item, BaseLayoutItem oldItem)
            : base(item)
        {
            OldItem = oldItem;
        }

        public BaseLayoutItem OldItem { get; }
    }

    public delegate void DockItemActivatedEventHandler(object sender, DockItemActivatedEventArgs e);

    public class ItemCancelEventArgs : DockItemEventArgs
    {
        public ItemCancelEventArgs(BaseLayoutItem item)
            : base(item)
        {
        }

        public bool Cancel { get; set; }
    }

    public delegate void DockItemCancelEventHandler(object sender, ItemCancelEventArgs e);

    public class DockItemClosedEventArgs : DockItemEventArgs
    {
        public DockItemClosedEventArgs(BaseLayoutItem item)
            : base(item)
        {
        }
    }

    public delegate void DockItemClosedEventHandler(object sender, DockItemClosedEventArgs e);

    public class DockOperationStartingEventArgs : ItemCancelEventArgs
    {
        public DockOperationStartingEventArgs(BaseLayoutItem item, DockOperation dockOperation)
            : base(item)
        {
            DockOperation = dockOperation;
        }

        public DockOperation DockOperation { get; }
    }

    public delegate void DockOperationStartingEventHandler(object sender, DockOperationStartingEventArgs e);

    public class DockOperationCompletedEventArgs : DockItemEventArgs
    {
        public DockOperationCompletedEventArgs(BaseLayoutItem item, DockOperation dockOperation)
            : base(item)
        {
            DockOperation = dockOperation;
        }

        public DockOperation DockOperation { get; }
    }

    public delegate void DockOperationCompletedEventHandler(object sender, DockOperationCompletedEventArgs e);

    public class DockItemDraggingEventArgs : ItemCancelEventArgs
    {
        public DockItemDraggingEventArgs(BaseLayoutItem item, Point screenPoint)
            : base(item)
        {
            ScreenPoint = screenPoint;
        }

        public Point ScreenPoint { get; }
    }

    public delegate void DockItemDraggingEventHandler(object sender, DockItemDraggingEventArgs e);

    public class SelectedItemChangedEventArgs : DockItemEventArgs
    {
        public SelectedItemChangedEventArgs(BaseLayoutItem item, BaseLayoutItem oldItem)
            : base(item)
        {
            OldItem = oldItem;
        }

        public BaseLayoutItem OldItem { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
}
