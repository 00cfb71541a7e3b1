/*
 * Turns a DayOfWeek into its localized name by looking up a resource string keyed by the enum
 * name. It converts one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using BRARIVIA.Localization;

namespace ChartPanels;

internal sealed class DayOfWeekToStringConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is DayOfWeek dayOfWeek)
			return Strings.ResourceManager.GetString(dayOfWeek.ToString());

		// Anything that is not a DayOfWeek, null included, shows as empty text.
		return string.Empty;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
