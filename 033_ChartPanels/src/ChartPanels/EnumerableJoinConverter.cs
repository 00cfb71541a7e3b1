/*
 * Joins a sequence into one string using the binding parameter as separator; any other value
 * passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels
{
	internal sealed class EnumerableJoinConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null parameter falls back to comma and space, so "a" and "b" become "a, b".
			string separator = parameter?.ToString() ?? ", ";

			// A List<int> is not an IEnumerable<object>, so value-type sequences pass through
			// unjoined.
			return value is IEnumerable<object> items
				? string.Join(separator, items)
				: value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
	}
}
