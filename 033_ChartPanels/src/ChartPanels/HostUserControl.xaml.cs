/*
 * Code-behind that only loads the control's content from its XAML markup.
 */
namespace ChartPanels;

using System.Windows.Controls;

internal sealed partial class HostUserControl : UserControl
{
	public HostUserControl()
	{
		this.InitializeComponent();
	}
}
