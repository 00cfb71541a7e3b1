using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The bid/ask tape (BidAskTapeViewModel): one row per trade.
    /// </summary>
    [Guid("8D0E8FF0-0E51-4E20-9CB0-1D3FB878BA06")]
    internal sealed partial class BidAskTapeView : UserControl
    {
        public BidAskTapeView()
        {
            InitializeComponent();
        }
    }
}
