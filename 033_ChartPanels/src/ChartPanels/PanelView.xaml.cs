using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

/// <summary>
/// Interaction logic for PanelView.xaml
/// </summary>
internal sealed partial class PanelView : UserControl
{
	/// <summary>
	/// Content comes only from the XAML.
	/// </summary>
	public PanelView()
	{
		InitializeComponent();
	}
}
