/*
 * Code-behind with a fixed Guid attribute whose constructor only loads the view's XAML.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels;

[Guid("B6732103-C9D9-4DE6-A60E-8EB6E35F9007")]
internal sealed partial class GridControlView : UserControl
{
    public GridControlView()
    {
        this.InitializeComponent();
    }
}
