/*
 * Turns enum values into text through GetDisplayName. Any other value, including null, is returned
 * as it is. Converting back throws.
 */
using System.Globalization;
using System.Windows.Data;
using Utils.Common;

namespace BRARIVIA.Docking.Converters;

public class EnumDisplayNameConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is Enum enumeration)
            return enumeration.GetDisplayName();
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
