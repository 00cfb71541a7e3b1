/*
 * Maps a price interval to a visibility. Only PriceIntervalWithIndicatorData is shown and any
 * other interval is collapsed, while a value that is not an interval at all, null included, stays
 * visible.
 */
namespace ChartPanels {

public sealed partial class IntervalVisibilityConverter : global::System.Windows.Data.IValueConverter {
    
    public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture) {
        if (value is global::BRARIVIA.Core.Candles.AllPriceIntervals) {
            global::BRARIVIA.Core.Candles.AllPriceIntervals interval = (global::BRARIVIA.Core.Candles.AllPriceIntervals)value;
            return interval == global::BRARIVIA.Core.Candles.AllPriceIntervals.PriceIntervalWithIndicatorData ? global::System.Windows.Visibility.Visible : global::System.Windows.Visibility.Collapsed;
        }
        return global::System.Windows.Visibility.Visible;
    }

    public object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture) {
        // Converting back is not supported, so bindings that use this converter must be one-way.
        throw new global::System.NotSupportedException();
    }
}
}
