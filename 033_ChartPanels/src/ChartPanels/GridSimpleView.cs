/*
 * User control whose constructor only loads its XAML-defined layout.
 */
namespace ChartPanels
{
    internal sealed partial class GridSimpleView : System.Windows.Controls.UserControl
    {
        public GridSimpleView()
        {
            this.InitializeComponent();
        }
    }
}
