/*
 * Uses the value as a resource key in the application's resources, with null mapped to an
 * empty-string key. TryFindResource gives null when nothing matches.
 */
using System.Windows.Data;

namespace BRARIVIA.Docking.Converters;

public class StringToResourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return System.Windows.Application.Current.TryFindResource(value ?? string.Empty);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
