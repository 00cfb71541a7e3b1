/*
 * Turns a Font into a one-line text description for one-way binding; null gives an empty string.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels
{
	public sealed class FontDescriptionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The cast accepts null, so null reaches the check below, but any non-null value that
			// is not a Font throws.
			Font font = (Font)value;
			if (font == null)
			{
				return string.Empty;
			}
			// Name, size and style are joined in that order, with a looked-up separator between
			// each pair.
			return font.Name + EmbeddedStringLoader.Lookup(1805328938) + font.Size + EmbeddedStringLoader.Lookup(1805328947) + font.Style;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only the Font-to-text direction is supported.
			throw new NotSupportedException();
		}
	}
}
