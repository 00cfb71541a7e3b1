using System.Windows.Controls;

namespace ChartPanels;

/// <summary>
/// Interaction logic for LayoutGridView.xaml
/// </summary>
internal sealed partial class LayoutGridView : UserControl
{
	/// <summary>
	/// Content comes only from the XAML; it holds an empty grid named LayoutGrid.
	/// </summary>
	public LayoutGridView()
	{
		InitializeComponent();
	}
}
