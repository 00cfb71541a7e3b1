/*
 * Multi-binding converter that compares bound values as decimals through AllEqual, returning null
 * when the value array itself is null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Mvvm.Native;
using BRARIVIA.Docking;

namespace ChartPanels
{
    internal sealed class DecimalsEqualConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Items are stringified and parsed with the current culture, not the culture argument;
            // null or unparseable ones become 0m, so "abc" and "0" both turn into 0m.
            return value == null
                ? (bool?) null
                : value.Select(item => decimal.TryParse(item?.ToString(), out var number) ? number : 0m)
                    .AllEqual<decimal>();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
