    /*
     * WPF multi-binding converter that joins all bound values into one string separated by comma
     * and space; ConvertBack returns null.
     */
    using System;
    using System.Globalization;
    using System.Windows.Data;

    namespace SyveFen.Converters
    {
        internal sealed class JoinValuesConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Each value is turned into text and joined, so the values 1 and "A" give "1, A".
                return string.Join(", ", values);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                return null;
            }
        }
    }
