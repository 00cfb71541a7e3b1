using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The SmartDOM panel's content (SmartDomViewModel): the current market depth.
    /// </summary>
    [Guid("D71AE538-D6C7-468F-9959-7F38CBE70B39")]
    internal sealed partial class TimeAndSalesView : UserControl
    {
        public TimeAndSalesView()
        {
            InitializeComponent();
        }
    }
}
