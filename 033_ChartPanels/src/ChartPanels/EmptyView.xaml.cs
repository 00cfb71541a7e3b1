/*
 * Code-behind for an internal empty user control; only loads XAML.
 */
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class EmptyView : UserControl
{
	public EmptyView()
	{
		InitializeComponent();
	}
}
