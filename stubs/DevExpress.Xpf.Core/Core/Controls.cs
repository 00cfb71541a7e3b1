// Stand-in for DevExpress.Xpf.Core controls (DevExpress WPF): each derives from the nearest WPF class and keeps what is set on it.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.Core
{
    public class BackgroundPanel : ContentControl
    {
    }

    public enum HeaderLocation
    {
        None,
        Top,
    }

    public enum SplashScreenLock
    {
        None,
        InputOnly,
        Full,
        LoadingContent,
    }

    /// <summary>
    /// This stub shows no splash screen or loading indicator and only holds LoadingChild as its
    /// child, whereas the DevExpress LoadingDecorator shows a loading indicator while that content
    /// loads.
    /// </summary>
    public class LoadingDecorator : Decorator
    {
        public static readonly DependencyProperty IsSplashScreenShownProperty = DependencyProperty.Register(
            nameof(IsSplashScreenShown), typeof(bool?), typeof(LoadingDecorator), new PropertyMetadata(null));

        public static readonly DependencyProperty OwnerLockProperty = DependencyProperty.Register(
            nameof(OwnerLock), typeof(SplashScreenLock), typeof(LoadingDecorator), new PropertyMetadata(SplashScreenLock.Full));

        public static readonly DependencyProperty UseFadeEffectProperty = DependencyProperty.Register(
            nameof(UseFadeEffect), typeof(bool), typeof(LoadingDecorator), new PropertyMetadata(true));

        public static readonly DependencyProperty UseSplashScreenProperty = DependencyProperty.Register(
            nameof(UseSplashScreen), typeof(bool), typeof(LoadingDecorator), new PropertyMetadata(true));

        public bool? IsSplashScreenShown
        {
            get => (bool?)GetValue(IsSplashScreenShownProperty);
            set => SetValue(IsSplashScreenShownProperty, value);
        }

        public SplashScreenLock OwnerLock
        {
            get => (SplashScreenLock)GetValue(OwnerLockProperty);
            set => SetValue(OwnerLockProperty, value);
        }

        public bool UseFadeEffect
        {
            get => (bool)GetValue(UseFadeEffectProperty);
            set => SetValue(UseFadeEffectProperty, value);
        }

        public bool UseSplashScreen
        {
            get => (bool)GetValue(UseSplashScreenProperty);
            set => SetValue(UseSplashScreenProperty, value);
        }

        public UIElement LoadingChild
        {
            get => Child;
            set => Child = value;
        }
    }

    public class SplitButton : Button
    {
    }

    public class HeaderItemControl : Button
    {
    }

    /// <summary>
    /// This stub only stores PopupContent and opens no drop-down on click, whereas the DevExpress
    /// DropDownButton shows that content in a popup.
    /// </summary>
    public class DropDownButton : Button
    {
        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(
            nameof(PopupContent), typeof(object), typeof(DropDownButton), new PropertyMetadata(null));

        public object PopupContent
        {
            get => GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }
    }

    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(RoutedEvent routedEvent, int oldSelectedIndex, int newSelectedIndex, object oldSelectedItem, object newSelectedItem)
            : base(routedEvent)
        {
            OldSelectedIndex = oldSelectedIndex;
            NewSelectedIndex = newSelectedIndex;
            OldSelectedItem = oldSelectedItem;
            NewSelectedItem = newSelectedItem;
        }

        public int OldSelectedIndex { get; }

        public int NewSelectedIndex { get; }

        public object OldSelectedItem { get; }

        public object NewSelectedItem { get; }
    }

    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    public class DXTabItem : TabItem
    {
    }

    public class DXTabControl : TabControl
    {
        public static readonly DependencyProperty ItemHeaderTemplateProperty = DependencyProperty.Register(
            nameof(ItemHeaderTemplate), typeof(DataTemplate), typeof(DXTabControl), new PropertyMetadata(null));

        public static readonly RoutedEvent TabSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Direct, typeof(TabControlSelectionChangedEventHandler), typeof(DXTabControl));

        public DataTemplate ItemHeaderTemplate
        {
            get => (DataTemplate)GetValue(ItemHeaderTemplateProperty);
            set => SetValue(ItemHeaderTemplateProperty, value);
        }

        public new event TabControlSelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(TabSelectionChangedEvent, value);
            remove => RemoveHandler(TabSelectionChangedEvent, value);
        }

        public object SelectedItemContent => SelectedContent;

        public DXTabItem GetTabItem(object item) => item as DXTabItem ?? ItemContainerGenerator.ContainerFromItem(item) as DXTabItem;

        protected override DependencyObject GetContainerForItemOverride() => new DXTabItem();

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            object newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
            RaiseEvent(new TabControlSelectionChangedEventArgs(TabSelectionChangedEvent, Items.IndexOf(oldItem), SelectedIndex, oldItem, newItem));
        }
    }

    [ContentProperty(nameof(Items))]
    public class SuperTip : ItemsControl
    {
    }

    public class SuperTipItem : ContentControl
    {
    }

    public class SuperTipHeaderItem : SuperTipItem
    {
    }

    public class ThemedWindow : Window
    {
    }

    public class DXWindow : Window
    {
    }

}
