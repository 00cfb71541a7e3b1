/*
 * Attached to a DXWindow, this behavior disables the template's maximize button once the window
 * has loaded, and it collapses the icon panel, caption and button group template parts. The
 * collapse is repeated on every size change. Both handlers look the parts up by name through
 * LayoutHelper, so a part that the template does not have is skipped. The handlers are hooked in
 * OnAttached and unhooked in OnDetaching.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using System.Windows;

namespace BRARIVIA.Docking.Behaviors {
    public class HideWindowControlBoxBehavior : Behavior<DXWindow> {
        void AssociatedObject_Loaded(object sender, RoutedEventArgs e) {
            var mBtn = LayoutHelper.FindElementByName(sender as FrameworkElement, "PART_MaxButton");
            if ((mBtn) is not null) mBtn.IsEnabled = false;
            DisableIndicators(sender, "PART_ButtonIconPanel");
            DisableIndicators(sender, "PART_WindowCaption");
            DisableIndicators(sender, "PART_ButtonGroup");
        }

        /// <summary>
        /// The sender is cast with "as", so a sender that is not a FrameworkElement passes null to
        /// the search.
        /// </summary>
        private void DisableIndicators(object sender, string controlName) {
            var element = LayoutHelper.FindElementByName(sender as FrameworkElement, controlName);
            if (element is not null) 
                element.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only the collapsing is repeated here, so the three parts are collapsed again after every
        /// resize. The maximize button is handled only on load.
        /// </summary>
        private void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e) {
            DisableIndicators(sender, "PART_ButtonIconPanel");
            DisableIndicators(sender, "PART_WindowCaption");
            DisableIndicators(sender, "PART_ButtonGroup");  
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
        }
    }
}
