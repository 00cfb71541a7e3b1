/*
 * Code-behind for an information user control that loads its XAML and has a fixed GUID.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    [Guid("78C3237A-0615-4AD9-96B4-FA253FE26B22")]
    internal sealed partial class InfoView : UserControl
    {
        public InfoView()
        {
            InitializeComponent();
        }
    }
}
