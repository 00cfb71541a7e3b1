using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The statistics' equity tab: the equity values of the statistics source, one row each.
    /// </summary>
    internal sealed partial class EquityStatisticsView : UserControl
    {
        public EquityStatisticsView()
        {
            InitializeComponent();
        }
    }
}
