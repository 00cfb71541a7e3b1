/*
 * Code-behind for an internal placeholder user control with a fixed Guid attribute; only loads
 * XAML.
 */
using System.Windows.Controls;

namespace ChartPanels;

[System.Runtime.InteropServices.Guid("190F75D5-4B7D-4265-9053-9EF9D184566A")]
internal sealed partial class LayoutPlaceholderView : UserControl
{
	public LayoutPlaceholderView()
	{
		InitializeComponent();
	}
}
