/*
 * Font size picker that keeps SelectedFontSize and the FontSizeList editor in step. The list holds
 * twice the size as an integer, so half-point sizes are kept. A change to the property goes
 * through ApplyFontSize into the list, and a change in the list is halved back into the property.
 */
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using System.Windows.Controls;
using System;

namespace ChartPanels;

public sealed partial class FontSizePicker : UserControl
{
	public static readonly DependencyProperty SelectedFontSizeProperty = DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805280678), typeof(double), typeof(FontSizePicker), new PropertyMetadata(0.0, OnSelectedFontSizeChanged));

	public double SelectedFontSize
	{
		get
		{
			return (double)GetValue(SelectedFontSizeProperty);
		}
		set
		{
			SetValue(SelectedFontSizeProperty, value);
		}
	}

	public FontSizePicker()
	{
		InitializeComponent();
		// The binding has no explicit source, so it resolves against the DataContext. With TwoWay
		// and the PropertyChanged trigger, every change is pushed back at once.
		SetBinding(SelectedFontSizeProperty, new Binding(EmbeddedStringLoader.Lookup(1805383164))
		{
			Mode = BindingMode.TwoWay,
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
		});
	}

	private static void OnSelectedFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((FontSizePicker)d).ApplyFontSize(e.NewValue as double?);
	}

	private void OnFontSizeListValueChanged(object sender, EventArgs e)
	{
		// A list value of 21 becomes 10.5.
		SelectedFontSize = FontSizeList.Value / 2.0;
	}

	/// <summary>
	/// The size is doubled before rounding to an integer, so 10.5 goes to the list as 21 and the
	/// half step is kept.
	/// </summary>
	private void ApplyFontSize(double? size)
	{
		// Math.Round rounds to even on ties, so 10.25 becomes 20.5 and then 20, which reads back
		// as 10. A null size falls back to 8, giving 16.
		FontSizeList.Value = (int)Math.Round((size ?? 8.0) * 2);
	}
}
