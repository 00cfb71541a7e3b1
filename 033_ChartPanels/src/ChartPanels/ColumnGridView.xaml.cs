/*
 * Turns CultureInfo values into language display names for bindings, and holds the code-behind of
 * a XAML view whose constructor only loads its markup.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Data;

namespace ChartPanels
{
    internal sealed partial class CultureInfoConverter : IValueConverter
    {
        /// <summary>
        /// Values that are not CultureInfo, null included, pass through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) 
            => value is CultureInfo info ? ResourceHelpers.GetLanguageDisplayName(info) : value;

        /// <summary>
        /// One-way only: converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    [Guid("46F96CFE-0F29-4146-B2F0-3835F4A02EAD")]
    internal sealed partial class ColumnGridView
    {
        #region Constructors

        public ColumnGridView() => InitializeComponent();

        #endregion
    }
}
