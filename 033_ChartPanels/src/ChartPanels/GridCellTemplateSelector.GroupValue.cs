/*
 * Grid cell template selector that picks a template from the runtime type of the cell's value.
 * Values of type dje_zWZ3XUT6SVZSER2BKEFV39GMRUAXF34CRHY24T5W2ECPNWD67N8EVQ_ejd get ItemTemplate,
 * IVisibilityToggle values get GroupValueTemplate, and anything else, including non-cell items,
 * gets DefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace ChartPanels;

internal sealed class GridCellTemplateSelector : DataTemplateSelector
{
	private DataTemplate _itemTemplate;

	private DataTemplate _groupValueTemplate;

	private DataTemplate _defaultTemplate;

	public DataTemplate ItemTemplate
	{
		get
		{
			return _itemTemplate;
		}
		set
		{
			_itemTemplate = value;
		}
	}

	public DataTemplate GroupValueTemplate
	{
		get
		{
			return _groupValueTemplate;
		}
		set
		{
			_groupValueTemplate = value;
		}
	}

	public DataTemplate DefaultTemplate
	{
		get
		{
			return _defaultTemplate;
		}
		set
		{
			_defaultTemplate = value;
		}
	}

	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		DataTemplate template = DefaultTemplate;
		GridCellData gridCellData = item as GridCellData;
		if (gridCellData != null)
		{
			object value = gridCellData.Value;
			// The type checks run in order, so a value matching both types gets ItemTemplate.
			if (value is dje_zWZ3XUT6SVZSER2BKEFV39GMRUAXF34CRHY24T5W2ECPNWD67N8EVQ_ejd)
			{
				template = ItemTemplate;
			}
			else if (value is IVisibilityToggle)
			{
				template = GroupValueTemplate;
			}
		}
		// If the chosen template property was never set, the base selector decides.
		return template ?? base.SelectTemplate(item, container);
	}
}
