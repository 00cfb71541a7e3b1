/*
 * Code-behind for an empty view whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ChartPanels;

public sealed partial class BlankView2 : UserControl
{
    public BlankView2()
    {
        this.InitializeComponent();
    }
}
