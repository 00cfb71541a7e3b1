/*
 * Returns whether any value is a bool true, flipped when Invert is set. OfType skips null,
 * UnsetValue and non-bool entries, so an empty array gives false, or true when inverted.
 */
using System.Windows.Data;

namespace BRARIVIA.Docking.Converters;

public class AnyTrueMultiConverter : IMultiValueConverter
{
    public bool Invert { get; set; }

    object IMultiValueConverter.Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var result = value.OfType<bool>().Any(e => e);
        return Invert ? !result : result;
    }

    object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
