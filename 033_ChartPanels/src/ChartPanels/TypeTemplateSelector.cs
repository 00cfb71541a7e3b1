/*
 * Template selector that returns GroupTemplate for EducationViewModel items and DefaultTemplate
 * for anything else, null included.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed class TypeTemplateSelector : DataTemplateSelector
{
	private DataTemplate _defaultTemplate;

	private DataTemplate _groupTemplate;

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

	public DataTemplate GroupTemplate
	{
		get
		{
			return _groupTemplate;
		}
		set
		{
			_groupTemplate = value;
		}
	}

	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		// There is no fallback to the base selector, so an unset property makes this return null.
		if (item is EducationViewModel)
		{
			return GroupTemplate;
		}
		return DefaultTemplate;
	}
}
