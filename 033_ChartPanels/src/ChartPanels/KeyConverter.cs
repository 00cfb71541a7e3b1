/*
 * Converts keyboard Key values to their text form and back. Convert and ConvertBack share one
 * routine, which picks the direction from the runtime type of the input.
 */
namespace ChartPanels
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Input;
    using BRARIVIA.Docking.Helpers;
    using Utils.Common;

    internal sealed class KeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StringToKey(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StringToKey(value);
        }

        private object StringToKey(object value)
        {
            string str;
            switch (value)
            {
                case Key key:
                    // Key.None maps to null, so an unassigned key shows as empty text.
                    return key != Key.None ? KeyboardHelper.KeyToString(key) : null;
                case string _str:
                    str = _str;
                    break;
                default:
                    // Any other type, including null, yields null.
                    return null;
            }
            // Blank or whitespace-only text yields null instead of being parsed.
            return !str.IsNullOrWhiteSpace() ? KeyboardHelper.StringToKey(str) : null;
        }
    }
}
