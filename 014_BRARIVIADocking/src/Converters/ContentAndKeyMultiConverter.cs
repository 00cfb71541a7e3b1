/*
 * Joins the non-blank string values for display. Entries that are null, UnsetValue, not strings or
 * blank per IsNullOrWhiteSpace are dropped. No remaining entries gives an empty string, and one
 * gives that string. Two or more, such as "Save" and "Ctrl+S", are passed in order as {0}, {1} to
 * the format string that K.GetString returns for the key "ContentAndKeyMultiConverter". Converting
 * back throws.
 */
using BRARIVIA.Localization;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using Utils.Common;

namespace BRARIVIA.Docking.Converters;

public class ContentAndKeyMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var items = values
            .Where(GetCondition)
            .ToArray();

        if (items.Length <= 1)
            return string.Join(string.Empty, items);
        else
            return string.Format(K.GetString(nameof(ContentAndKeyMultiConverter)), items);

        [ExcludeFromCodeCoverage]
        static bool GetCondition(object? c)
        {
            string? value;
            return c is not null && !Equals(DependencyProperty.UnsetValue, c)
                && (value = c as string) is not null
                && !value.IsNullOrWhiteSpace();
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
