using System;
using System.Windows.Data;
using System.Linq;
using System.Windows.Media;

namespace ChartPanels {
    internal sealed class DoubleCollectionConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (!(value is System.Collections.IEnumerable enumerable)) return new DoubleCollection();

            return new DoubleCollection(enumerable.OfType<object>().Select(item => {
                return item switch {
                    double d => d,
                    decimal dec => (double)dec,
                    float f => f,
                    int i => i,
                    long l => l,
                    _ => 0,
                };
            }));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
