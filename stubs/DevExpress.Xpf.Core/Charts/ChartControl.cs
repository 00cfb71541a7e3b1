// Stand-in for DevExpress.Xpf.Charts (DevExpress WPF charts): the chart control, a content control.
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    public class ChartControl : ContentControl
    {
        /// <summary>Reads its data source again and redraws.</summary>
        public void UpdateData() => InvalidateVisual();
    }
}
