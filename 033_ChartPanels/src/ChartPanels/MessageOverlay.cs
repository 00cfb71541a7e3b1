/*
 * Shows or hides a message layer over other content, driven by the IsMessageVisible dependency
 * property. A change to that property calls the instance handler, which pairs each value with one
 * of two visual states. Showing makes the control visible at once and then animates in. Hiding
 * animates out first, waits 750 ms, and only then sets Visibility to Hidden, so the exit
 * transition can play. The Visual, Icon and MessageMargin properties have no change callback here,
 * so they only hold values.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChartPanels
{
    internal sealed class MessageOverlay : ContentControl
    {
        public static readonly DependencyProperty VisualProperty = DependencyProperty.Register(
            EmbeddedStringLoader.Lookup(1805330924), typeof(Visual), typeof(MessageOverlay),
            new PropertyMetadata(null));

        /// <summary>
        /// Only this property has a change callback, so it alone drives the state transitions and
        /// the Visibility changes.
        /// </summary>
        public static readonly DependencyProperty IsMessageVisibleProperty = DependencyProperty.Register(
            EmbeddedStringLoader.Lookup(1805330937), typeof(bool), typeof(MessageOverlay),
            new PropertyMetadata(false, OnIsMessageVisibleChanged));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            EmbeddedStringLoader.Lookup(1805330896), typeof(MessageBoxImage), typeof(MessageOverlay),
            new PropertyMetadata(MessageBoxImage.None));

        public static readonly DependencyProperty MessageMarginProperty = DependencyProperty.Register(
            EmbeddedStringLoader.Lookup(1805330911), typeof(Thickness), typeof(MessageOverlay),
            new PropertyMetadata(default(Thickness)));

        public MessageOverlay()
        {
            // Starts in the same state that the hide path uses, with no transition, so the first
            // show animates from a known state.
            VisualStateManager.GoToState(this, EmbeddedStringLoader.Lookup(1805330716), false);
            Visibility = Visibility.Hidden;
        }

        public Visual Visual
        {
            get => (Visual)GetValue(VisualProperty);
            set => SetValue(VisualProperty, value);
        }

        public bool IsMessageVisible
        {
            get => (bool)GetValue(IsMessageVisibleProperty);
            set => SetValue(IsMessageVisibleProperty, value);
        }

        public MessageBoxImage Icon
        {
            get => (MessageBoxImage)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public Thickness MessageMargin
        {
            get => (Thickness)GetValue(MessageMarginProperty);
            set => SetValue(MessageMarginProperty, value);
        }

        private static void OnIsMessageVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MessageOverlay)d).OnIsMessageVisibleChanged(e.NewValue as bool?);
        }

        /// <summary>
        /// This is async void, so it returns at the await and the caller never sees the delayed
        /// hide. A null value, meaning the value is not a bool, is ignored.
        /// </summary>
        private async void OnIsMessageVisibleChanged(bool? isVisible)
        {
            if (!isVisible.HasValue)
                return;

            if (isVisible.Value)
            {
                // Visibility is set before the state change so the entry animation can be seen.
                Visibility = Visibility.Visible;
                VisualStateManager.GoToState(this, EmbeddedStringLoader.Lookup(1805330706), true);
                return;
            }

            VisualStateManager.GoToState(this, EmbeddedStringLoader.Lookup(1805330716), true);
            await Task.Delay(750);

            // The value is checked again after the delay. If the message was shown during those
            // 750 ms, the pending hide is dropped and the overlay stays visible.
            if (!IsMessageVisible)
                Visibility = Visibility.Hidden;
        }
    }
}
