/*
 * Code-behind that only loads the docked host's XAML markup; GuidAttribute gives the class a fixed
 * GUID.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    [Guid("18A75DB2-EB67-4791-BAA4-2EF83B1E8015")]
    internal sealed partial class DockedViewHost : UserControl
    {
        public DockedViewHost()
        {
            InitializeComponent();
        }
    }
}
