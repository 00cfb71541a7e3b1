/*
 * Sets a CheckEdit's caption from the display attribute of a property on some object, and
 * refreshes that caption when the culture changes. Two attached properties name the object and the
 * property. Changing either of them, attaching the behavior, or a CultureChanged event all lead
 * into SetContent. SetContent reads the property through TypeDescriptor, so custom type
 * descriptors are honored.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using Utils.Xaml.Localization;

namespace ChartPanels;

internal sealed class LocalizedCheckEditBehavior : Behavior<CheckEdit>
{
	private readonly LocalizationProvider _localizationManager;
	/// <summary>
	/// Counts attachments so that the CultureChanged handler is added on the first one and removed
	/// when the count drops back to zero.
	/// </summary>
	private ulong _entryCounter;

	public LocalizedCheckEditBehavior()
	{
		// Resolved from the global service locator, so one must be configured before this behavior
		// is constructed.
		_localizationManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<LocalizationProvider>();
	}

	public static readonly DependencyProperty PropertyPathProperty = DependencyProperty.RegisterAttached("PropertyPath", typeof(string), typeof(LocalizedCheckEditBehavior), new PropertyMetadata(null, OnPropertyPathChanged));

	public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.RegisterAttached("TargetObject", typeof(object), typeof(LocalizedCheckEditBehavior), new PropertyMetadata(null, OnTargetObjectChanged));

	private static void OnPropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs _)
	{
		SetContent((CheckEdit)d);
	}

	public static void SetPropertyPath(DependencyObject d, string value)
	{
		d.SetValue(PropertyPathProperty, value);
	}


	public static string GetPropertyPath(DependencyObject d)
	{
		return (string)d.GetValue(PropertyPathProperty);
	}

	private static void OnTargetObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs _)
	{
		SetContent((CheckEdit)d);
	}

	public static void SetTargetObject(DependencyObject d, object value)
	{
		d.SetValue(TargetObjectProperty, value);
	}


	public static object GetTargetObject(DependencyObject d)
	{
		return d.GetValue(TargetObjectProperty);
	}

	protected override void OnAttached()
	{
		base.OnAttached();

		if (_entryCounter == 0)
			_localizationManager.CultureChanged += OnLocalizationChanged;

		_entryCounter++;

		SetContent(AssociatedObject);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		_entryCounter--;

		if (_entryCounter == 0)
			_localizationManager.CultureChanged -= OnLocalizationChanged;
	}

	private void OnLocalizationChanged()
	{
		SetContent(AssociatedObject);
	}

	private static void SetContent(CheckEdit d)
	{
		// Both attached values must be set; until then the caption is left as it is.
		if (GetTargetObject(d) is not { } binding)
			return;

		if (GetPropertyPath(d) is not { } path)
			return;

		// Find is called with ignoreCase true, so a path that differs only in letter case still
		// matches.
		if (TypeDescriptor.GetProperties(binding).Find(path, true) is not { } properyDescriptor)
			return;

		foreach (var attribute in properyDescriptor.Attributes)
		{
			if (attribute is DisplayAttribute displayAttribute)
			{
				// A DisplayAttribute wins and ends the search. A DisplayNameAttribute sets the
				// caption, but a later DisplayAttribute can still replace it.
				d.Content = displayAttribute.GetName();
				break;
			}

			if (attribute is DisplayNameAttribute displayNameAttribute)
			{
				d.Content = displayNameAttribute.DisplayName;
			}
		}
	}
}
