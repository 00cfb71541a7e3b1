/*
 * Maps a value to Visibility by comparing its exact runtime type with the Type passed as the
 * converter parameter. A match shows the element and a mismatch collapses it, and SetInverted
 * swaps both outcomes.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using OBVENO.DataFeedsCore;
using BRARIVIA.Attributes;

namespace ChartPanels
{
    internal sealed class BoolToVisibilityConverter : IValueConverter
    {
        private bool _isNegativeMode;

        public bool GetInverted()
        {
            return _isNegativeMode;
        }

        public void SetInverted(bool value)
        {
            _isNegativeMode = value;
        }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var customValueType = parameter as Type;

            // A null value, or a parameter that is not a Type, yields Visible whether or not
            // inversion is on.
            if (value == null || customValueType == null)
                return Visibility.Visible;

            if (value.GetType() == customValueType) return GetInverted() ? Visibility.Collapsed : Visibility.Visible;

            return GetInverted() ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
