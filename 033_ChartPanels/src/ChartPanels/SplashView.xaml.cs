/*
 * User control that only loads its XAML layout; the class carries a fixed GUID attribute.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    [Guid("E5F1BAAA-ABCE-462A-BDC1-E6E53441D7BD")]
    public sealed partial class SplashView : UserControl
    {
        public SplashView()
        {
            InitializeComponent();
        }
    }
}
