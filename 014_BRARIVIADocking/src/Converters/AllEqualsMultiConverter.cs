/*
 * Drops DependencyProperty.UnsetValue entries, which are bindings that have produced no value yet,
 * and returns the AllEqual result over the remaining values. Converting back throws.
 */
using DevExpress.Mvvm.Native;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;

namespace BRARIVIA.Docking.Converters;

public class AllEqualsMultiConverter : IMultiValueConverter
{
    object IMultiValueConverter.Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return value.Where(c => !Equals(DependencyProperty.UnsetValue, c)).AllEqual();
    }

    object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
