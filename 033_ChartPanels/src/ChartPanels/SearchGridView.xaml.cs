/*
 * Code-behind for a user control that does nothing beyond loading its XAML.
 */
namespace ChartPanels
{
    using System.Windows.Controls;

    internal sealed partial class SearchGridView : UserControl
    {
        public SearchGridView()
        {
            InitializeComponent();
        }
    }
}
