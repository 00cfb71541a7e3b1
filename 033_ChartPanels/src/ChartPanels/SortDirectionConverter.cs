/*
 * Converts between DevExpress ColumnSortOrder and ListSortDirection for WPF bindings. Convert and
 * ConvertBack both call the same helper, so the target type and parameter are ignored. The
 * direction of the mapping is chosen from the runtime type of the incoming value.
 */
namespace ChartPanels {
    using System;
    using System.Windows.Data;
    using System.Globalization;
    using DevExpress.Data;
    using System.ComponentModel;

    internal sealed class SortDirectionConverter : IValueConverter {
        object ConvertSortOrder(object value) {
            if (value is ColumnSortOrder) {
                var sortOrder = (ColumnSortOrder)value;
                switch (sortOrder) {
                    case ColumnSortOrder.Ascending:
                        return ListSortDirection.Ascending;
                    case ColumnSortOrder.Descending:
                        return ListSortDirection.Descending;
                    // ColumnSortOrder.None, or any other value, has no ListSortDirection
                    // counterpart, so the binding receives null.
                    default:
                        return null;
                }
            }

            if (value is ListSortDirection) {
                var direction = (ListSortDirection)value;
                switch (direction) {
                    case ListSortDirection.Ascending:
                        return ColumnSortOrder.Ascending;
                    case ListSortDirection.Descending:
                        return ColumnSortOrder.Descending;
                    // Only a ListSortDirection value outside the two named members reaches this
                    // branch, and it maps to None.
                    default:
                        return ColumnSortOrder.None;
                }
            }

            // Null or a value of any other type yields null.
            return null;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ConvertSortOrder(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => ConvertSortOrder(value);
    }
}
