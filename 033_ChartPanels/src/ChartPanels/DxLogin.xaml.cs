/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class DxLoginView : UserControl
{
    public DxLoginView()
    {
        InitializeComponent();
    }
}
