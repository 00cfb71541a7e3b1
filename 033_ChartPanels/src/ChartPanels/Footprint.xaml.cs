/*
 * Code-behind for a panel that routes mouse-wheel movement to its data context's subscriptions and
 * stops the space key from reaching the panel's controls.
 */
namespace ChartPanels
{
    using DevExpress.Xpf.Editors;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal sealed partial class WheelScrollView :
            UserControl
    {
        public WheelScrollView()
        {
            this.InitializeComponent();
        }

        private void ThrottleComboMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Spin, combo and text editors keep the wheel for their own value changes.
            if (sender is SpinEdit || sender is ComboBoxEdit || sender is TextEdit)
                return;

            if (this.DataContext is VolumeValidationRule context)
                context.Parent.Core.subscriptions.ProcessMouseWheel(e.Delta);

            // The event is marked handled even when the data context is not the expected type.
            e.Handled = true;
        }

        private void SuppressSpaceKey(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }
    }
}
