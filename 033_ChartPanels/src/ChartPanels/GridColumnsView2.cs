/*
 * User control whose constructor only loads its XAML-defined layout.
 */
namespace ChartPanels
{
    internal sealed partial class GridColumnsView2 : System.Windows.Controls.UserControl
    {
        public GridColumnsView2()
        {
            this.InitializeComponent();
        }
    }
}
