/*
 * User control whose code-behind only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class PlaceholderView5 : UserControl
    {
        public PlaceholderView5()
        {
            InitializeComponent();
        }
    }
}
