/*
 * Turns an enum value into an array of its type's declared members that are set in it, minus any
 * in the exclusion collection; non-enum input yields an empty array.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

#pragma warning disable 1591

internal sealed class EnumValuesConverter : IValueConverter
{
    private readonly Collection<object> parameters = new Collection<object>();

    public Collection<object> GetExcludedValues()
    {
        return parameters;
    }

    #region Implementation of IValueConverter

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (!(value is Enum vEnums))
            return Array.Empty<object>();

        // A zero member always passes HasFlag: Read|Write, with None=0, Read=1, Write=2, yields
        // None, Read, Write.
        return Enum.GetValues(value.GetType()).OfType<Enum>().Where(e => !GetExcludedValues().Contains(e) && vEnums.HasFlag(e)).ToArray();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    #endregion Implementation of IValueConverter
}
