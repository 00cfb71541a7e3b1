/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class StrategyPanelView : UserControl
    {
        public StrategyPanelView()
        {
            InitializeComponent();
        }
    }
}
