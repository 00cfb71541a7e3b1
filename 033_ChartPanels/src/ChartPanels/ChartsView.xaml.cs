using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The chart panel's content (ChartPanelViewModel2), in its plainest form: the first commit's chart view
    /// (the partial class Chart, split over AdvSale.xaml.cs, ChartPanelView.cs, BaseChart.xaml.cs, ChartControl.xaml.cs
    /// and the other Chart pieces) stays out of the build until the built-in indicators it names are written.
    /// </summary>
    [Guid("2CDA7E9C-3C2C-474C-8BAA-5F1F168ACC90")]
    internal sealed partial class ChartsView : UserControl
    {
        public ChartsView()
        {
            InitializeComponent();
        }
    }
}
