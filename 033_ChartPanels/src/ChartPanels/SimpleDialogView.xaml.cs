/*
 * Code-behind for a plain user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class SimpleDialogView : UserControl
    {
        public SimpleDialogView()
        {
            InitializeComponent();
        }
    }
}
