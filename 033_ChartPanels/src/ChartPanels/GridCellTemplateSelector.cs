/*
 * Picks a grid cell's template by the type of the cell's value, falling back to FallbackTemplate
 * for other values.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace ChartPanels
{
	internal sealed class GridCellTemplateSelector : DataTemplateSelector
	{
		public DataTemplate FirstTemplate { get; set; }
		public DataTemplate SecondTemplate { get; set; }
		public DataTemplate ThirdTemplate { get; set; }
		public DataTemplate FourthTemplate { get; set; }
		public DataTemplate FallbackTemplate { get; set; }

		public override DataTemplate SelectTemplate(object d, DependencyObject s)
		{
			var gridCellData = d as GridCellData;

			// A non-GridCellData item yields a null value, which matches no type pattern and so
			// takes FallbackTemplate; single-panel and layout-panel items share FourthTemplate.
			DataTemplate template = gridCellData?.Value switch
				{
					TimeFramePanelViewModel => FirstTemplate,
					SinglePanelItemViewModel => FourthTemplate,
					LayoutPanelViewModel => FourthTemplate,
					WorkspaceLayoutViewModel2 => SecondTemplate,
					DrawingObjectsViewModel2 => ThirdTemplate,
					_ => FallbackTemplate
				};

			// An unset template property defers to the base selector.
			return template ?? base.SelectTemplate(d, s);
		}
	}
}
