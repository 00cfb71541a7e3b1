/*
 * When a docking floating resize pointer raises Loaded, it walks up the visual tree to the
 * enclosing WPF Window and sets Topmost to true. The window then stays above non-topmost windows.
 * The Loaded handler is hooked on attach and unhooked on detach.
 */
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows;
using DevExpress.Xpf.Docking.Platform;
using Utils.Xaml;

namespace ChartPanels
{
    internal sealed class FloatingTopmostBehavior : Behavior<FloatingResizePointer>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var pointer = (FloatingResizePointer)sender;
            var window = pointer.FindVisualParent<Window>();

            window.Topmost = true;
        }
    }
}
