/*
 * Code-behind for a grid user control that loads its XAML and has a fixed GUID.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    [Guid("307C2081-0EF7-4E03-AFF3-D23C2D7D7755")]
    public sealed partial class GridView : UserControl
    {
        public GridView()
        {
            InitializeComponent();
        }
    }
}
