/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class PropertyGridView2 : UserControl
    {
        public PropertyGridView2()
        {
            InitializeComponent();
        }
    }
}
