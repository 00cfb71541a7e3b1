/*
 * Backstage view for the ribbon. At construction it builds a template selector from resources, and
 * it copies the ribbon's selection into the main view model's application menu. The selector maps
 * item types to three resource templates.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Ribbon;

namespace ChartPanels;


/// <summary>
/// Interaction logic for RibbonContainer.xaml
/// </summary>
public sealed partial class RibbonContainer : BackstageViewControl
{
	public RibbonContainer()
	{
		InitializeComponent();

		// TryFindResource returns null when a key is absent, and the as cast yields null for
		// anything that is not a DataTemplate, so any slot may end up null.
		var selector = new BackstageTemplateSelector();
		selector.SetModelATemplate(TryFindResource("BackstageGroupContainer") as DataTemplate);
		selector.SetModelBTemplate(TryFindResource("BackstageContent") as DataTemplate);
		selector.SetFallbackTemplate(TryFindResource("AutomaticDataTemplateSelector") as DataTemplate);
		ItemTemplateSelector = selector;
	}

	private void RibbonPropertyChangedEventHandler(object sender, RibbonPropertyChangedEventArgs e)
	{
		// Each guard simply returns, so a selection whose element lacks a TitledViewModel data
		// context leaves the menu selection unchanged.
		if (DataContext is not MainViewModel mainViewModel)
			return;

		if (e.NewValue is not FrameworkElement element)
			return;

		if (element.DataContext is not TitledViewModel item)
			return;

		mainViewModel.ApplicationMenu.SelectedItem = item;
	}

	private sealed class BackstageTemplateSelector : DataTemplateSelector
	{
		private DataTemplate _fallbackTemplate;
		private DataTemplate _modelATemplate;
		private DataTemplate _modelBTemplate;

		public DataTemplate GetFallbackTemplate()
		{
			return _fallbackTemplate;
		}

		public void SetFallbackTemplate(DataTemplate template)
		{
			_fallbackTemplate = template;
		}

		public DataTemplate GetModelATemplate()
		{
			return _modelATemplate;
		}

		public void SetModelATemplate(DataTemplate template)
		{
			_modelATemplate = template;
		}

		public DataTemplate GetModelBTemplate()
		{
			return _modelBTemplate;
		}

		public void SetModelBTemplate(DataTemplate template)
		{
			_modelBTemplate = template;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Type tests run in order; anything else, null included, gets the fallback template.
			return item switch
			{
				EmptyStringSource => GetModelATemplate(),
				TemplateModelB => GetModelBTemplate(),
				_ => GetFallbackTemplate()
			};
		}
	}
}
