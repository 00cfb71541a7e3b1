/*
 * Code-behind for a button bar user control that stops the Space key from pressing its buttons.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ChartPanels
{
    public sealed partial class ButtonBarView : UserControl
    {
        public ButtonBarView()
        {
            InitializeComponent();
        }

        private void OnButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Space handled at the preview stage keeps the key from reaching the button's
            // own key handling.
            if (e.Key == Key.Space)
                e.Handled = true;
        }
    }
}
