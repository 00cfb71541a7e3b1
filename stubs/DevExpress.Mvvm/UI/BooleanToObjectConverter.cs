// Stand-in for DevExpress.Mvvm.UI.BooleanToObjectConverter (DevExpress MVVM framework): a bool is converted to
// TrueValue or FalseValue.
using System;
using System.Globalization;
using System.Windows.Data;

namespace DevExpress.Mvvm.UI
{
    public class BooleanToObjectConverter : IValueConverter
    {
        public object TrueValue { get; set; }
        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? TrueValue : FalseValue;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
