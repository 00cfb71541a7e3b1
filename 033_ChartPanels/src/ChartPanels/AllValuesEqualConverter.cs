/*
 * Multi-binding converter reporting whether every bound value equals the first; fewer than two
 * values go to ArrayValidator.HasItems instead.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ChartPanels
{
    public sealed class AllValuesEqualConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Length < 2)
                return ArrayValidator.HasItems<object>(value);

            var firstValue = value.First();
            // Uses static object.Equals on the boxed values, so int 1 and double 1.0 count as
            // unequal.
            return value.Skip(1).All(item => Equals(item, firstValue));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
