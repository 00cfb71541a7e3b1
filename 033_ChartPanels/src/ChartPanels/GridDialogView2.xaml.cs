/*
 * Code-behind for a user control that only loads its XAML and carries a fixed GUID attribute.
 */
namespace ChartPanels
{
    using System.Runtime.InteropServices;
    using System.Windows.Controls;

    [Guid("CD230B60-01BE-4511-B5F8-1637C5C478E0")]
    internal sealed partial class GridDialogView2 : UserControl
    {
        public GridDialogView2()
        {
            InitializeComponent();
        }
    }
}
