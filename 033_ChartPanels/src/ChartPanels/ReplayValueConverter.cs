/*
 * One-way converter that maps an integer-valued binding through ReplayExtensions.LookupValue;
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels
{
    internal sealed class ReplayValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            // Null or non-integer text, such as "2.5", returns boxed int 0 without calling the
            // lookup.
            if (!int.TryParse(text, out var number))
                return 0;

            return ReplayExtensions.LookupValue(number);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
