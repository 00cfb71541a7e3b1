/*
 * Converts colors between System.Drawing and WPF media types in both directions and passes any
 * other value through unchanged. ProvideValue returns the instance itself, so it can be used
 * inline in XAML as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BRARIVIA.Editors.Converters;

public class DrawingColorToMediaColorConverter : MarkupExtension, IValueConverter
{
	private object Convert(object value)
		=> value switch
		{
			System.Windows.Media.Color mediaColor => mediaColor.To(),
			System.Drawing.Color color => color.To(),
			_ => value,
		};

	public override object ProvideValue(IServiceProvider serviceProvider) => this;

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Convert(value);
	}
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Convert(value);
	}
}
