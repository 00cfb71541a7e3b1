/*
 * Flips ButtonExtension's IsChecked attached value each time the associated header item is
 * clicked. The associated object is cast to ButtonBase to reach Click, so that cast throws if the
 * control is not a ButtonBase.
 */
using DevExpress.Mvvm.UI.Interactivity;
using BRARIVIA.Docking.Extensions;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ChartPanels
{
    internal sealed class ToggleCheckedBehavior : Behavior<DevExpress.Xpf.Core.HeaderItemControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            ((ButtonBase)base.AssociatedObject).Click += OnClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            ((ButtonBase)base.AssociatedObject).Click -= OnClick;
        }

        /// <summary>
        /// Reads and writes the flag on the sender, not on AssociatedObject, so each click inverts
        /// that element's current value.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            DependencyObject dependencyObject = sender as DependencyObject;
            if (dependencyObject == null)
            {
                return;
            }
            bool isChecked = ButtonExtension.GetIsChecked(dependencyObject);
            ButtonExtension.SetIsChecked(dependencyObject, !isChecked);
        }
    }
}
