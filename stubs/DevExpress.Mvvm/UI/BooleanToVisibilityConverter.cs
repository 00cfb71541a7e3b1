// Stand-in for DevExpress.Mvvm.UI.BooleanToVisibilityConverter (DevExpress MVVM framework): true is Visible and false
// Collapsed, or the other way round with Inverse.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DevExpress.Mvvm.UI
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public bool Inverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value is true) != Inverse ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => (value is Visibility.Visible) != Inverse;
    }
}
