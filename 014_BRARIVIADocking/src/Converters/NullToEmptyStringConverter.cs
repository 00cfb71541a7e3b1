/*
 * Replaces only null with an empty string. UnsetValue and every other value, including
 * non-strings, pass through unchanged.
 */
using System.Windows.Data;

namespace BRARIVIA.Docking.Converters;

public class NullToEmptyStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            value = string.Empty;
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
