/*
 * User control code-behind for a search view that only loads its XAML; the class carries a fixed
 * Guid attribute.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    [Guid("E2E16C2B-C321-4EE5-A569-B64FC282671E")]
    public sealed partial class SearchView : UserControl
    {
        public SearchView()
        {
            InitializeComponent();
        }
    }
}
