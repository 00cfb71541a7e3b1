using System;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Mvvm.UI.Interactivity;

namespace ChartPanels {
    internal sealed class SplitButtonPopupBehavior : Behavior<BarSplitButtonItem> {
        public static readonly DependencyProperty IsOpenedProperty =
            DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805332232), typeof(bool),
                typeof(SplitButtonPopupBehavior), new PropertyMetadata(false));

        public static void SetIsOpened(DependencyObject d, bool s) {
            d.SetValue(IsOpenedProperty, s);
        }

        public static bool GetIsOpened(DependencyObject d) {
            return (bool)d.GetValue(IsOpenedProperty);
        }

        protected override void OnAttached() {
            base.OnAttached();
            if (AssociatedObject.PopupControl is { } popupControl) {
                popupControl.Opened += Popup_OnOpened;
                popupControl.Closed += Popup_OnClosed;
            } else {
                AssociatedObject.Loaded += Elem_OnLoaded;
            }
        }

        protected override void OnDetaching() {
            base.OnDetaching();

            if (AssociatedObject.PopupControl is { } popupControl) {
                popupControl.Opened -= Popup_OnOpened;
                popupControl.Closed -= Popup_OnClosed;
            } else {
                AssociatedObject.Loaded -= Elem_OnLoaded;
            }
        }

        private void Elem_OnLoaded(object sender, RoutedEventArgs e) {
            var elem = (BarSplitButtonItem)sender;
            elem.Loaded -= Elem_OnLoaded;

            var popupControl = elem.PopupControl;
            if (popupControl == null) return;
            popupControl.Opened += Popup_OnOpened;
            popupControl.Closed += Popup_OnClosed;
        }

        private void Popup_OnOpened(object? sender, EventArgs e) {
            if (sender is not DevExpress.Xpf.Core.PopupBase popup) return;
            SetIsOpened(popup.Parent, true);
        }

        private void Popup_OnClosed(object? sender, EventArgs e) {
            if (sender is not DevExpress.Xpf.Core.PopupBase popup) return;
            SetIsOpened(popup.Parent, false);
        }
    }
}
