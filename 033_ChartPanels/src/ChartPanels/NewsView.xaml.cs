using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The news panel: the news received (NewsListViewModel); a double click opens the selected one.
    /// </summary>
    [Guid("6D509F05-961E-4100-AA82-E1589DC60B1D")]
    internal sealed partial class NewsView : UserControl
    {
        public NewsView()
        {
            InitializeComponent();
        }
    }
}
