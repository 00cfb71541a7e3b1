/*
 * Shows a connection status view and pulses an element's opacity while it is enabled. The behavior
 * subscribes to Loaded and IsEnabledChanged when attached and unsubscribes when detached. Both
 * handlers pass the element's current IsEnabled value to Animate, which either starts an endless
 * fade or clears it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;

namespace ChartPanels;

internal sealed partial class ConnectionStatusView : UserControl
{
    public ConnectionStatusView()
    {
        this.InitializeComponent();
    }
}

internal sealed class ConnectionAnimationBehavior : Behavior<FrameworkElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        // Loaded is needed because IsEnabledChanged does not fire for an element that is enabled
        // from the start.
        AssociatedObject.Loaded += OnLoaded;
        AssociatedObject.IsEnabledChanged += OnIsEnabledChanged;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.Loaded -= OnLoaded;
        AssociatedObject.IsEnabledChanged -= OnIsEnabledChanged;
    }

    private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var element = (FrameworkElement)sender;
        Animate(element, element.IsEnabled);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var element = (FrameworkElement)sender;
        Animate(element, element.IsEnabled);
    }

    private void Animate(UIElement element, bool animate)
    {
        // When animate is false the animation is null. BeginAnimation with null removes the
        // running opacity animation, so the element returns to its non-animated opacity.
        var animation = animate
            ? new System.Windows.Media.Animation.DoubleAnimation
                {
                    From = 0, To = 1, RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever,
                    AutoReverse = true, Duration = System.TimeSpan.FromSeconds(1),
                    EasingFunction = new System.Windows.Media.Animation.SineEase()
                }
            : null;

        element.BeginAnimation(UIElement.OpacityProperty, animation);
    }
}
