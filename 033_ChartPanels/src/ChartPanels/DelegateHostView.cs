/*
 * User control code-behind that only loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class DelegateHostView : UserControl
    {
        public DelegateHostView()
        {
            InitializeComponent();
        }
    }
}
