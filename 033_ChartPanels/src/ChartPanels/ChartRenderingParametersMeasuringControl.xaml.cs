/*
 * ItemsControl code-behind; InitializeComponent loads its XAML, and it has no other logic.
 */
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class ChartRenderingParametersMeasuringControl : ItemsControl
{
	public ChartRenderingParametersMeasuringControl()
	{
		InitializeComponent();
	}
}
