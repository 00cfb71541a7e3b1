/*
 * Code-behind for a user control that only loads its XAML markup.
 */
namespace ChartPanels
{
    using System.Windows.Controls;

    internal sealed partial class PlaceholderView3 : UserControl
    {
        public PlaceholderView3()
        {
            InitializeComponent();
        }
    }
}
