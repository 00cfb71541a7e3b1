/*
 * Code-behind for a user control whose constructor loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class FixItemView : System.Windows.Controls.UserControl {
    public FixItemView() {
        InitializeComponent();
    }
}
