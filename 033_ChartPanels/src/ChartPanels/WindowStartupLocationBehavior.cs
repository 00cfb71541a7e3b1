/*
 * A behavior that lets XAML set a window's startup location through a bindable property,
 * defaulting to Manual.
 */
namespace ChartPanels
{
    using DevExpress.Mvvm.UI.Interactivity;
    using System.Windows;

    public sealed class WindowStartupLocationBehavior : Behavior<Window>
    {
        public static readonly DependencyProperty WindowStartupLocationProperty = DependencyProperty.Register(nameof(WindowStartupLocation), typeof(WindowStartupLocation), typeof(WindowStartupLocationBehavior), new PropertyMetadata(WindowStartupLocation.Manual));

        public WindowStartupLocation WindowStartupLocation { get { return (WindowStartupLocation)GetValue(WindowStartupLocationProperty); } set { SetValue(WindowStartupLocationProperty, value); } }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The value is copied once on attach, so later changes to the property never reach the
            // window.
            AssociatedObject.WindowStartupLocation = WindowStartupLocation;
        }
    }
}
