using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

/// <summary>
/// Interaction logic for ItemsPanelView.xaml
/// </summary>
internal sealed partial class ItemsPanelView : ItemsControl
{
	/// <summary>
	/// Content comes only from the XAML.
	/// </summary>
	public ItemsPanelView()
	{
		InitializeComponent();
	}
}
