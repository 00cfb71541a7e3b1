/*
 * Hides chosen properties of one object from the DevExpress DXSerializer. The property names are
 * listed as the behavior's content in XAML. While attached, the behavior answers each
 * allow-property query for its object and allows a property only when its name is absent from that
 * list.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Serialization;

namespace ChartPanels;

[DefaultProperty("IgnoreProperties")]
[ContentProperty("IgnoreProperties")]
public sealed class SerializerIgnoreBehavior : Behavior<DependencyObject>
{
	/// <summary>
	/// The default StringCollection in the metadata is one shared instance, so each behavior sets
	/// its own in its constructor.
	/// </summary>
	public static readonly DependencyProperty IgnorePropertiesProperty = DependencyProperty.Register("IgnoreProperties", typeof(StringCollection), typeof(SerializerIgnoreBehavior), new PropertyMetadata(new StringCollection()));

	public SerializerIgnoreBehavior()
	{
		// Gives this instance its own collection, so names added in one behavior's XAML don't
		// appear in every other behavior.
		SetValue(IgnorePropertiesProperty, new StringCollection());
	}

	public StringCollection IgnoreProperties
	{
		get
		{
			return (StringCollection)GetValue(IgnorePropertiesProperty);
		}
		set
		{
			SetValue(IgnorePropertiesProperty, value);
		}
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		DXSerializer.AddAllowPropertyHandler(base.AssociatedObject, OnAllowProperty);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		DXSerializer.RemoveAllowPropertyHandler(base.AssociatedObject, OnAllowProperty);
	}

	private void OnAllowProperty(object sender, AllowPropertyEventArgs e)
	{
		// Matching is by exact property name, and an empty list allows every property.
		e.Allow = !IgnoreProperties.Contains(e.Property.Name);
	}
}
