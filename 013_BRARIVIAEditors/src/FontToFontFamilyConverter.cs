/*
 * Converts a System.Drawing.Font into a WPF FontFamily with the same family name, for one-way
 * bindings. A null font gives null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

internal sealed class FontToFontFamilyConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object target, CultureInfo culture)
    {
        // A value that is not a Font throws InvalidCastException on this cast.
        var font = (System.Drawing.Font)value;
        if (font is null)
        {
            return null;
        }
        return new FontFamily(font?.FontFamily.Name);
    }
    public object ConvertBack(object value, Type targetType, object target, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
