/*
 * Maps a Money value to the sign of its Value, so -12.5 gives -1, 0 gives 0 and 3 gives 1.
 * Non-Money input gives null, and converting back is refused.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels
{
    internal sealed class MoneySignConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is Money v)
            {
                return Math.Sign(v.Value);
            }
            
            return null;
        }
    }
}
