/*
 * One-way converter that turns a numeric value into its sign, -1, 0 or 1.
 */
using System;
using System.Globalization;
using System.Windows.Data;

internal sealed class SignConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Math.Sign(System.Convert.ToDecimal(value));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
