/*
 * Code-behind for a public placeholder user control; it only loads XAML.
 */
using System.Windows.Controls;

namespace ChartPanels;

public sealed partial class ContentPlaceholderView : UserControl
{
	public ContentPlaceholderView()
	{
		InitializeComponent();
	}
}
