using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The chart panel's content (ChartPanelViewModel2): the place of its chart view.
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
