// Stand-in for DevExpress.Xpf.Bars (DevExpress WPF menus and toolbars): bar items are content elements held by
// toolbars, menus and sub-items; each keeps what is set on it and raises ItemClick when clicked.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item, object link)
            : base(BarItem.ItemClickEvent, item)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }

        public object Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public abstract class BarItem : FrameworkContentElement, ICommandSource, IBarItem
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(ItemClickEventHandler), typeof(BarItem));

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            nameof(Glyph), typeof(System.Windows.Media.ImageSource), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(BarItem), new PropertyMetadata(true));

        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register(
            nameof(CommandTarget), typeof(IInputElement), typeof(BarItem), new PropertyMetadata(null));

        protected BarItem()
        {
            DataContextChanged += OnDataContextChanged;
        }

        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public IInputElement CommandTarget
        {
            get => (IInputElement)GetValue(CommandTargetProperty);
            set => SetValue(CommandTargetProperty, value);
        }

        public static readonly DependencyProperty SuperTipProperty = DependencyProperty.Register(
            nameof(SuperTip), typeof(DevExpress.Xpf.Core.SuperTip), typeof(BarItem), new PropertyMetadata(null));

        public event ItemClickEventHandler ItemClick
        {
            add => AddHandler(ItemClickEvent, value);
            remove => RemoveHandler(ItemClickEvent, value);
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public System.Windows.Media.ImageSource Glyph
        {
            get => (System.Windows.Media.ImageSource)GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        IInputElement ICommandSource.CommandTarget => null;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public DevExpress.Xpf.Core.SuperTip SuperTip
        {
            get => (DevExpress.Xpf.Core.SuperTip)GetValue(SuperTipProperty);
            set => SetValue(SuperTipProperty, value);
        }

        public System.Collections.Generic.List<BarItemLinkBase> Links { get; } = new System.Collections.Generic.List<BarItemLinkBase>();

        public BarItemLink CreateLink()
        {
            var link = new BarItemLink { Item = this };
            Links.Add(link);
            return link;
        }

        public void PerformClick()
        {
            RaiseEvent(new ItemClickEventArgs(this, null));
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarCheckItem : BarButtonItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            nameof(IsChecked), typeof(bool?), typeof(BarCheckItem), new PropertyMetadata(false));

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }

    public class BarStaticItem : BarItem
    {
    }

    public class BarEditItem : BarItem
    {
    }

    public class BarItemSeparator : BarItem
    {
    }

    [ContentProperty(nameof(Items))]
    public class BarSubItem : BarItem
    {
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        /// <summary>
        /// Raised when the sub-menu opens and when it closes; the stand-in draws no menu, so it opens none.
        /// </summary>
        public event EventHandler Popup;

        public event EventHandler CloseUp;
    }

    public class BarSplitButtonItem : BarButtonItem
    {
        public static readonly DependencyProperty PopupControlProperty = DependencyProperty.Register(
            nameof(PopupControl), typeof(IPopupControl), typeof(BarSplitButtonItem), new PropertyMetadata(null));

        public IPopupControl PopupControl
        {
            get => (IPopupControl)GetValue(PopupControlProperty);
            set => SetValue(PopupControlProperty, value);
        }

    }

    public interface IPopupControl
    {
        event EventHandler Opened;
        event EventHandler Closed;
        UIElement PlacementTarget { get; set; }
        bool IsPopupOpen { get; }
        void ShowPopup(UIElement control);
        void ClosePopup();
    }

    public interface IBarItem
    {
    }

    public interface IBarItemLinkControl
    {
        BarItemLinkBase Link { get; }
    }

    public class BarItemLinkControl : Control, IBarItemLinkControl
    {
        public BarItemLinkBase Link { get; internal set; }
    }

    public abstract class BarItemLinkBase : FrameworkContentElement, IBarItem
    {
        public IBarItemLinkControl LinkControl { get; internal set; }

        public BarItem Item { get; set; }
    }

    public class BarItemLink : BarItemLinkBase
    {
    }

    public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
    {
        private int updateCount;

        public bool IsUpdating => updateCount > 0;

        public void BeginUpdate() => updateCount++;

        public void EndUpdate()
        {
            if (updateCount > 0)
                updateCount--;
        }

        public void AddRange(System.Collections.Generic.IEnumerable<BarItemLinkBase> links)
        {
            foreach (BarItemLinkBase link in links)
                Add(link);
        }
    }

    [ContentProperty(nameof(ItemLinks))]
    public class Bar : FrameworkContentElement
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class LinkListItem : BarItem
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public static class NavigationTree
    {
        public static IDisposable DisableMouseEventsProcessing()
        {
            return null;
        }
    }

    public class PopupContainer : ContentControl
    {
    }

    public class PopupControlContainer : ContentControl, IPopupControl
    {
        private PopupContainer container;

        protected PopupContainer Container
        {
            get => container;
            set => container = value;
        }

        protected virtual object CreatePopupContent()
        {
            Container ??= new PopupContainer { Content = Content };
            return Container;
        }

        public event CancelEventHandler Opening;
        public event EventHandler Opened;
        public event EventHandler Closed;

        public bool IsPopupOpen { get; private set; }

        /// <summary>
        /// Opening shows the popup at its placement target, closing closes it.
        /// </summary>
        public bool IsOpen
        {
            get => IsPopupOpen;
            set
            {
                if (value == IsPopupOpen)
                    return;
                if (value)
                    ShowPopup(PlacementTarget);
                else
                    ClosePopup();
            }
        }

        public UIElement PlacementTarget { get; set; }

        /// <summary>
        /// This stub only raises Opening and Opened and sets IsPopupOpen; it shows nothing on
        /// screen, whereas the DevExpress PopupControlContainer shows its content in a popup at the
        /// placement target.
        /// </summary>
        public void ShowPopup(UIElement control)
        {
            PlacementTarget = control;
            var args = new CancelEventArgs();
            Opening?.Invoke(this, args);
            if (args.Cancel)
                return;
            CreatePopupContent();
            IsPopupOpen = true;
            Opened?.Invoke(this, EventArgs.Empty);
        }

        public void ClosePopup()
        {
            if (!IsPopupOpen)
                return;
            IsPopupOpen = false;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    [ContentProperty(nameof(Items))]
    public class PopupMenu : ContextMenu, IPopupControl
    {
        private EventHandler closed;

        private EventHandler opened;

        public PopupMenu()
        {
            base.Closed += (s, e) => closed?.Invoke(this, EventArgs.Empty);
            base.Opened += (s, e) => opened?.Invoke(this, EventArgs.Empty);
        }

        event EventHandler IPopupControl.Opened
        {
            add => opened += value;
            remove => opened -= value;
        }

        event EventHandler IPopupControl.Closed
        {
            add => closed += value;
            remove => closed -= value;
        }

        public bool IsPopupOpen => IsOpen;

        public void ShowPopup(UIElement control)
        {
            PlacementTarget = control;
            IsOpen = true;
        }

        public void ClosePopup()
        {
            IsOpen = false;
        }
    }

    public class BarItemCollection : ObservableCollection<IBarItem>
    {
    }

    [ContentProperty(nameof(Items))]
    public class ToolBarControl : ItemsControl
    {
        public ToolBarControl()
        {
            ItemsSource = Items;
        }

        public new BarItemCollection Items { get; } = new BarItemCollection();

        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption), typeof(string), typeof(ToolBarControl), new PropertyMetadata(null));

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }
    }

    public class MainMenuControl : ToolBarControl
    {
    }

    public class StatusBarControl : ToolBarControl
    {
    }

    public enum SplitTextMode
    {
        Default,
    }

    public static class TextSplitterHelper
    {
        public static void SplitText(string text, out string firstLine, out string secondLine, SplitTextMode mode)
        {
            text ??= string.Empty;
            int middle = text.Length / 2;
            int before = text.LastIndexOf(' ', middle);
            int after = text.IndexOf(' ', middle);
            int split = before < 0 ? after : after < 0 ? before : (middle - before <= after - middle ? before : after);
            if (split < 0)
            {
                firstLine = text;
                secondLine = string.Empty;
                return;
            }
            firstLine = text.Substring(0, split);
            secondLine = text.Substring(split + 1);
        }
    }

    /// <summary>
    /// The element that holds a view's bars; views name it and save or restore its layout.
    /// </summary>
    public class BarManager : ContentControl
    {
        /// <summary>
        /// In this stub the attached menu is only stored, whereas DevExpress shows it when the
        /// element it is attached to is right-clicked.
        /// </summary>
        public static readonly DependencyProperty DXContextMenuProperty = DependencyProperty.RegisterAttached(
            "DXContextMenu", typeof(IPopupControl), typeof(BarManager), new PropertyMetadata(null));

        public static IPopupControl GetDXContextMenu(DependencyObject d) => (IPopupControl)d.GetValue(DXContextMenuProperty);

        public static void SetDXContextMenu(DependencyObject d, IPopupControl value) => d.SetValue(DXContextMenuProperty, value);
    }
}
