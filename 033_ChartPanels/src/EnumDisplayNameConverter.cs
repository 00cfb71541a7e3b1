/*
 * One-way binding converter that turns an enum value into its display name through the
 * GetDisplayName extension; converting back always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Utils.Common;

/// <summary>
/// Enum to display name converter.
/// </summary>
public sealed class EnumDisplayNameConverter : IValueConverter
{
    /// <inheritdoc/>
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value also fails this check, so it yields an empty string instead of throwing.
        if (value is not Enum)
        {
            return string.Empty;
        }

        return ((Enum)value).GetDisplayName();
    }

    /// <inheritdoc/>
    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
