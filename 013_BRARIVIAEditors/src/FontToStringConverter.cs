/*
 * Formats a System.Drawing.Font as its name, size and style joined by commas, for example
 * "Arial,12,Bold", for one-way display bindings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

internal sealed class FontToStringConverter : IValueConverter
{
    [return: MaybeNull]
    public object Convert(
        [DisallowNull] object value,
        [DisallowNull] Type targetType,
        [DisallowNull] object target,
        [DisallowNull] CultureInfo culture)
    {
        var font = (System.Drawing.Font)value;
        if (font is null)
        {
            // Null gives an empty string rather than null, so a text target shows nothing.
            return string.Empty;
        }
        // The size is formatted with the current thread culture, not the culture argument. In a
        // comma-decimal culture, a size of 10.5 appears as "10,5" inside the comma-separated text.
        return $"{font?.Name},{font?.Size},{font?.Style}";
    }

    public object ConvertBack(object value, Type targetType, object target, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
