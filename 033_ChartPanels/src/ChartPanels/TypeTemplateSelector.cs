using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

/// <summary>
/// Chooses the group template for EducationViewModel items and the default template for everything
/// else, including null items.
/// </summary>
internal sealed class TypeTemplateSelector : DataTemplateSelector
{
	private DataTemplate wmx;

	private DataTemplate wmy;

	public DataTemplate DefaultTemplate
	{
		get
		{
			return wmx;
		}
		set
		{
			wmx = value;
		}
	}

	public DataTemplate GroupTemplate
	{
		get
		{
			return wmy;
		}
		set
		{
			wmy = value;
		}
	}

	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		if (item is EducationViewModel)
		{
			return GroupTemplate;
		}
		return DefaultTemplate;
	}
}
