/*
 * One-way converter that places an int between two embedded strings; any other value, null
 * included, is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels;

public sealed class IntToStringConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is int)
		{
			int number = (int)value;
			// ToString here uses the current thread culture, not the culture argument.
			return EmbeddedStringLoader.Lookup(1805328958) + number.ToString() + EmbeddedStringLoader.Lookup(1805330435);
		}
		return value;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
