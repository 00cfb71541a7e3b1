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

        public Platform.FloatingPaneWindow Window => window ??= CreateWindow();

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

        public BaseFloatingContainer Container { get; }

        public FloatGroup FloatGroup => DockLayoutManager.GetLayoutItem(Container) as FloatGroup;
    }
}
