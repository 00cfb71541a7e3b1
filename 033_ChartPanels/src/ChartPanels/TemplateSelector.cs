/*
 * Picks a data template by view model type: chart templates get Templates, snapshot templates get
 * DefaultTemplate, and other items defer to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed class TemplateSelector : DataTemplateSelector
{
	private DataTemplate _defaultTemplate;
	private DataTemplate _templates;

	public DataTemplate DefaultTemplate
	{
		get => _defaultTemplate;
		set => _defaultTemplate = value;
	}

	public DataTemplate Templates
	{
		get => _templates;
		set => _templates = value;
	}

	public override DataTemplate SelectTemplate(object item, DependencyObject dependencyObject)
	{
		// The base selector returns null here.
		return item switch
		{
			ChartTemplatesViewModel => Templates,
			SnapshotTemplateViewModel => DefaultTemplate,
			_ => base.SelectTemplate(item, dependencyObject)
		};
	}
}
