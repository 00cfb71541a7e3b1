using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The edit dialog of one own trade (PortfolioDialogViewModel): a settings grid over the trade.
    /// </summary>
    internal sealed partial class TradeEditView : UserControl
    {
        public TradeEditView()
        {
            InitializeComponent();
        }
    }
}
