/*
 * Two UI helpers. FocusBehavior turns a boolean attached property into keyboard focus. Setting the
 * property to true focuses a visible element, and while the behavior is attached, LostFocus sets
 * it back to false, so a later true counts as a change again. CloseOnClickBackstageButton is a
 * backstage button whose CloseOnClick flag, true by default, chooses between the base click
 * handling and its own path, which raises Click and runs the command.
 */
namespace ChartPanels
{
    using System.Windows;
    using DevExpress.Mvvm.UI.Interactivity;
    using DevExpress.Xpf.Ribbon;

    internal sealed class FocusBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// The change callback runs wherever the property is set, even without the behavior
        /// attached; d must be a UIElement or the cast throws.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805331976), typeof(bool), typeof(FocusBehavior), new PropertyMetadata(false, OnIsFocusedChanged));

        private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            // Setting true on a hidden element does nothing and the value stays true, so setting
            // true again later raises no change.
            if (element.IsVisible && e.NewValue is bool isFocused && isFocused)
                element.Focus();
        }

        public static void SetIsFocused(DependencyObject element, bool value)
        {
            element.SetValue(IsFocusedProperty, value);
        }

        public static bool GetIsFocused(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusedProperty);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.LostFocus += OnLostFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.LostFocus -= OnLostFocus;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var element = (UIElement)sender;
            if (element.IsVisible)
                SetIsFocused(element, false);
        }
    }

    internal sealed class CloseOnClickBackstageButton : BackstageButtonItem
    {
        public static readonly DependencyProperty CloseOnClickProperty =
            DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805330751), typeof(bool), typeof(CloseOnClickBackstageButton), new PropertyMetadata(true));

        public bool CloseOnClick
        {
            get => (bool)GetValue(CloseOnClickProperty);
            set => SetValue(CloseOnClickProperty, value);
        }

        protected override void OnClick()
        {
            if (CloseOnClick)
            {
                base.OnClick();
                return;
            }

            // Click is raised even when the button is disabled; only the command depends on
            // ActualIsEnabled.
            this.RaiseClick();

            if (!ActualIsEnabled)
                return;

            ExecuteCommand();
        }
    }
}
