/*
 * Lets a Window carry a DataTemplate for its title through the attached TitleTemplate property and
 * applies that template to the ContentPresenter the behavior is attached to. On attach, the
 * behavior finds the enclosing Window and records the presenter in the private
 * TitleContentPresenter attached property of that window. It then applies any template already
 * set. Later changes to TitleTemplate reach the recorded presenter through OnTitleTemplateChanged.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;

namespace ChartPanels;

internal sealed class TitleTemplateBehavior : Behavior<ContentPresenter>
{
	public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805331861), typeof(DataTemplate), typeof(TitleTemplateBehavior), new PropertyMetadata(null, OnTitleTemplateChanged));

	public static readonly DependencyProperty TitleContentPresenterProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805330799), typeof(ContentPresenter), typeof(TitleTemplateBehavior), new PropertyMetadata(null));

	private static void OnTitleTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// The cast throws if TitleTemplate is set on anything other than a Window.
		ContentPresenter titleContentPresenter = GetTitleContentPresenter((Window)d);
		// If the template is set before the presenter registers, nothing is applied here; OnAttached
		// applies it when the presenter registers.
		if (titleContentPresenter != null)
		{
			titleContentPresenter.ContentTemplate = (DataTemplate)e.NewValue;
		}
	}

	public static void SetTitleTemplate(Window window, DataTemplate value)
	{
		window.SetValue(TitleTemplateProperty, value);
	}

	public static DataTemplate GetTitleTemplate(Window window)
	{
		return (DataTemplate)window.GetValue(TitleTemplateProperty);
	}

	/// <summary>
	/// This setter is private, so OnAttached is the only place that records a presenter.
	/// </summary>
	private static void SetTitleContentPresenter(DependencyObject element, ContentPresenter value)
	{
		element.SetValue(TitleContentPresenterProperty, value);
	}

	private static ContentPresenter GetTitleContentPresenter(DependencyObject element)
	{
		return (ContentPresenter)element.GetValue(TitleContentPresenterProperty);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		// With no Window ancestor, nothing is recorded, and later template changes do not reach
		// this presenter.
		Window window = LayoutHelper.FindParentObject<Window>(base.AssociatedObject);
		if (window != null)
		{
			SetTitleContentPresenter(window, base.AssociatedObject);
			DataTemplate titleTemplate = GetTitleTemplate(window);
			// A null template leaves the presenter's own ContentTemplate unchanged.
			if (titleTemplate != null)
			{
				base.AssociatedObject.ContentTemplate = titleTemplate;
			}
		}
	}
}
