// Stand-in for DevExpress.Xpf.Docking.VisualElements and Docking.Platform (DevExpress WPF docking): the floating windows
// and their presenters, the caption control-box buttons and the dock pane's hit-test marks.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking.VisualElements
{
    public enum HitTestType
    {
        Default,
        Header,
        Content,
    }

    public class DockPane : ContentControl
    {
        public static readonly DependencyProperty HitTestTypeProperty = DependencyProperty.RegisterAttached(
            "HitTestType", typeof(HitTestType), typeof(DockPane), new PropertyMetadata(HitTestType.Default));

        public static HitTestType GetHitTestType(DependencyObject d) => (HitTestType)d.GetValue(HitTestTypeProperty);

        public static void SetHitTestType(DependencyObject d, HitTestType value) => d.SetValue(HitTestTypeProperty, value);
    }

    public class BaseControlBoxControl : Control
    {
        public static readonly DependencyProperty LayoutItemProperty = DependencyProperty.Register(
            nameof(LayoutItem), typeof(BaseLayoutItem), typeof(BaseControlBoxControl), new PropertyMetadata(null));

        public BaseLayoutItem LayoutItem
        {
            get => (BaseLayoutItem)GetValue(LayoutItemProperty);
            set => SetValue(LayoutItemProperty, value);
        }

        protected ContentPresenter PartCustomContent { get; private set; }

        protected ControlBoxButton PartCloseButton { get; private set; }

        protected virtual bool AllowCustomContent => false;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PartCustomContent = GetTemplateChild("PART_CustomContent") as ContentPresenter;
            PartCloseButton = GetTemplateChild("PART_CloseButton") as ControlBoxButton;
            SetControlBoxBindings();
        }

        protected virtual void SetControlBoxBindings()
        {
        }
    }

    public static class BindingHelper
    {
        public static void SetBinding(DependencyObject target, DependencyProperty targetProperty, object source, DependencyProperty sourceProperty, System.Windows.Data.IValueConverter converter = null)
        {
            System.Windows.Data.BindingOperations.SetBinding(target, targetProperty,
                new System.Windows.Data.Binding { Source = source, Path = new PropertyPath(sourceProperty), Converter = converter });
        }
    }

    public class ControlBoxButton : Button, IWeakEventListener
    {
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
            nameof(Item), typeof(BaseLayoutItem), typeof(ControlBoxButton), new PropertyMetadata(null));

        public BaseLayoutItem Item
        {
            get => (BaseLayoutItem)GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return false;
        }
    }

    public class DockPaneControlBoxButton : ControlBoxButton
    {
    }

    public abstract class BaseFloatingContainer : ContentControl
    {
    }

    public class FloatingWindowPresenter : BaseFloatingContainer
    {
        private Platform.FloatingPaneWindow window;

        // Internal: a public member named Window would hide the Window type inside derived presenters.
        internal Platform.FloatingPaneWindow Window => window ??= CreateWindow();

        protected virtual Platform.FloatingPaneWindow CreateWindow()
        {
            return new Platform.FloatingPaneWindow(this);
        }
    }
}

namespace DevExpress.Xpf.Docking.Platform
{
    using DevExpress.Xpf.Docking.VisualElements;

    public class FloatingPaneWindow : Window
    {
        public FloatingPaneWindow(BaseFloatingContainer container)
        {
            Container = container;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            interopHelperCore = new System.Windows.Interop.WindowInteropHelper(this);
            if (PresentationSource.FromVisual(this) is System.Windows.Interop.HwndSource source)
                source.AddHook(HwndSourceHookHandler);
        }

        /// <summary>
        /// In this stub the hook handles no native window message: it returns zero and leaves
        /// handled false, so every message goes on to WPF's default processing, unlike the
        /// DevExpress floating window, which handles some of these messages itself.
        /// </summary>
        protected virtual IntPtr HwndSourceHookHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        protected virtual void OnFloatStateChanged(FloatState oldState, FloatState newState)
        {
        }

        public BaseFloatingContainer Container { get; }

        protected System.Windows.Interop.WindowInteropHelper interopHelperCore;

        public FloatGroup FloatGroup => DockLayoutManager.GetLayoutItem(Container) as FloatGroup;
    }

    /// <summary>The resize grip shown inside a floating window.</summary>
    public class FloatingResizePointer : Control
    {
    }
}
