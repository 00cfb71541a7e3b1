/*
 * Code-behind for a XAML user control; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class ColumnsGridView : UserControl
{
    public ColumnsGridView()
    {
        InitializeComponent();
    }
}
