/*
 * Multi-binding converter that shows the target when any bound value is a true boolean and
 * collapses it otherwise; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ChartPanels;

internal sealed class AnyTrueToVisibilityConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		// Entries that are not booleans, such as null or unset values, are ignored, so an empty
		// array gives Collapsed.
		if (!values.OfType<bool>().Any((bool done) => done))
		{
			return Visibility.Collapsed;
		}
		return Visibility.Visible;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
