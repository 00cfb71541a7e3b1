using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The positions panel: one row per position (PositionsListViewModel).
    /// </summary>
    [Guid("91A915DD-C247-49F4-A747-F948C077CC73")]
    internal sealed partial class PositionsGridView : UserControl
    {
        public PositionsGridView()
        {
            InitializeComponent();
        }
    }
}
