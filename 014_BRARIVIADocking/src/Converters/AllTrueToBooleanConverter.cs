/*
 * Returns true only when every value is a bool true. Null, UnsetValue and non-bool values count as
 * false, and an empty array gives true.
 */
using System.Globalization;
using System.Windows.Data;

namespace BRARIVIA.Docking.Converters;

public class AllTrueToBooleanConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        return values.All(c => c is bool && (bool)c);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
