/*
 * Attached-property behavior that mirrors an element's keyboard focus into IsFocused. When
 * FocusOnMouseDown is set on the element, it also gives the element focus on any mouse button
 * press. The handlers wired in OnAttached write to the sender, so the attached values live on the
 * element itself, not on the behavior.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;

namespace ChartPanels
{
    internal sealed class FocusBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Set by the behavior from GotFocus and LostFocus. Setting it from outside does not move
        /// focus, because no change callback is registered.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusBehavior),
                new PropertyMetadata(false));

        public static readonly DependencyProperty FocusOnMouseDownProperty =
            DependencyProperty.RegisterAttached("FocusOnMouseDown", typeof(bool), typeof(FocusBehavior),
                new PropertyMetadata(false));

        public static void SetIsFocused(DependencyObject element, bool value)
        {
            element.SetValue(IsFocusedProperty, value);
        }

        public static bool GetIsFocused(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusedProperty);
        }

        public static void SetFocusOnMouseDown(DependencyObject element, bool value)
        {
            element.SetValue(FocusOnMouseDownProperty, value);
        }

        public static bool GetFocusOnMouseDown(DependencyObject element)
        {
            return (bool)element.GetValue(FocusOnMouseDownProperty);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // GotFocus and LostFocus bubble, so focus entering or leaving a child element also
            // raises them here and flips IsFocused.
            AssociatedObject.GotFocus += OnGotFocus;
            AssociatedObject.LostFocus += OnLostFocus;
            AssociatedObject.MouseDown += OnMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.GotFocus -= OnGotFocus;
            AssociatedObject.LostFocus -= OnLostFocus;
            AssociatedObject.MouseDown -= OnMouseDown;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)sender;

            // The flag is read from the element at each press, so toggling FocusOnMouseDown later
            // takes effect without reattaching the behavior.
            if (GetFocusOnMouseDown(element))
                element.Focus();
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            SetIsFocused((FrameworkElement)sender, false);
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            SetIsFocused((FrameworkElement)sender, true);
        }
    }
}
