/*
 * Two-way converter between a sequence of Key values and display text that hands both directions
 * to KeyboardHelper. Input of any other type, including null, yields null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using BRARIVIA.Docking.Helpers;

namespace ChartPanels
{
    internal sealed class KeysToTextConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IEnumerable<Key> keys)
                return KeyboardHelper.ToDisplayText(keys);
            
            return null;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string edit value, such as null, converts back to null rather than to an empty
            // key list.
            if (value is string text)
                return KeyboardHelper.DisplayTextToKeys(text);
            
            return null;
        }
    }
}
