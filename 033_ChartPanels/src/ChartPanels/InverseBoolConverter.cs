/*
 * Negates booleans in both binding directions. Any non-boolean value, including null, passes
 * through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels;

public sealed class InverseBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Because ConvertBack also negates, a two-way binding round-trips: true displays as false,
        // and false writes back as true.
        if (value is bool)
        {
            var val = (bool)value;

            return !val;
        }
        else return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool)
        {
            var val = (bool)value;

            return !val;
        }
        else return value;
    }
}
