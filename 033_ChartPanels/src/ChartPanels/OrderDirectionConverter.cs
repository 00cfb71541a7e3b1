/*
 * Turns an OrderDirections value into the localized Buy or Sell text for display. Converting back
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

namespace ChartPanels;

public sealed class OrderDirectionConverter : IValueConverter
{
    #region IValueConverter Members

    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is OrderDirections)
        {
            var orderDirection = (OrderDirections)value;

            switch (orderDirection)
            {
                case OrderDirections.Buy:
                    return Strings.Buy;

                case OrderDirections.Sell:
                    return Strings.Sell;

                default:
                    // Any other enum value, such as an undefined cast integer, throws instead of
                    // showing blank text.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Null or non-OrderDirections input displays as an empty string.
        return string.Empty;
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    #endregion
}
