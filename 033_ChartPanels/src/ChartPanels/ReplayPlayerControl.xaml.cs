/*
 * Loads the control's XAML content, then calls SetupPanel on badgeViewModel.
 */
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class ReplayPlayerControl : UserControl
{
    public ReplayPlayerControl()
    {
        InitializeComponent();
        badgeViewModel.SetupPanel();
    }
}
