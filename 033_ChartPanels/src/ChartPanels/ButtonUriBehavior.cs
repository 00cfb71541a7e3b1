/*
 * Behavior that turns a Button into a link. An attached string Uri property holds the target, and
 * while the behavior is attached each Click passes that Uri to NetworkHelper.OpenLink.
 */
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed class ButtonUriBehavior : Behavior<Button>
{
	public static readonly DependencyProperty UriProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805332163), typeof(string), typeof(ButtonUriBehavior), new PropertyMetadata(null));

	public static void SetUri(DependencyObject element, string value)
	{
		element.SetValue(UriProperty, value);
	}

	public static string GetUri(DependencyObject element)
	{
		return (string)element.GetValue(UriProperty);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		base.AssociatedObject.Click += OnButtonClick;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		// Unsubscribing here keeps a detached behavior from still opening links when the button is
		// clicked.
		base.AssociatedObject.Click -= OnButtonClick;
	}

	private void OnButtonClick(object sender, RoutedEventArgs e)
	{
		// The sender is the associated button, so the Uri must be set on that button.
		NetworkHelper.OpenLink(GetUri((DependencyObject)sender), true);
	}
}
