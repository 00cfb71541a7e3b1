using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The statistics' executions tab: the executed trades of the statistics source, one row each.
    /// </summary>
    internal sealed partial class ChartContentView : UserControl
    {
        public ChartContentView()
        {
            InitializeComponent();
        }
    }
}
