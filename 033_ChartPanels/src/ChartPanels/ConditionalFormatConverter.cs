/*
 * Turns a ConditionalFormatRule into a DevExpress Format whose background and foreground brushes
 * come from the rule's optional colours. Any other value passes through unchanged, and converting
 * back is refused.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Core.ConditionalFormatting;

namespace ChartPanels
{
    internal sealed class ConditionalFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ConditionalFormatRule rule))
                return value;

            var format = new Format();

            // A colour left unset on the rule leaves the matching Format property at its default.
            if (rule.Background.HasValue)
                format.Background = new SolidColorBrush(rule.Background.Value);

            if (rule.Foreground.HasValue)
                format.Foreground = new SolidColorBrush(rule.Foreground.Value);

            return format;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
