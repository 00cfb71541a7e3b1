using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The dialog that sets a position's new average price (PositionViewModel2).
    /// </summary>
    [Guid("5B0D8E3A-2C4F-4E71-9A86-3D1F0C7B6E52")]
    internal sealed partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
