/*
 * Returns true for UnsetValue, null, or a value whose ToString is empty or whitespace, and Invert
 * flips the result. For example, 0 becomes "0", which is not blank, so it gives false.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace BRARIVIA.Docking.Converters;

public class EmptyStringToBooleanConverter : IValueConverter
{
    public bool Invert { get; set; }

    object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var result = Equals(DependencyProperty.UnsetValue, value) || string.IsNullOrWhiteSpace(value?.ToString());
        return Invert ? !result : result;
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
