/*
 * Multi-value converter that turns a width and a height into a rectangle at the origin; it
 * supports one-way conversion only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BRARIVIA.Editors
{
    public sealed class RectangleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be boxed doubles or the casts throw. For example, 50 and 20 give
            // Rect(0,0,48,20), while a width of 2 gives 0 and is clamped to 1.
            var width = (double)values[0] - 2;
            var height = (double)values[1];
            return new Rect(0, 0, Math.Max(width, 1), Math.Max(height, 1));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
