/*
 * User control code-behind for an info panel that only loads its XAML; the class carries a fixed
 * Guid attribute.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    [Guid("27F8B784-D442-423A-B7C5-B19EDB146DBC")]
    internal sealed partial class InfoPanelView : UserControl
    {
        public InfoPanelView()
        {
            InitializeComponent();
        }
    }
}
