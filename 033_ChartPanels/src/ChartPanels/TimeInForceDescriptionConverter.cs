/*
 * One-way converter that swaps a TimeInForce value for its localized description from Strings.
 * Converting back is refused.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

namespace ChartPanels
{
    internal sealed class TimeInForceDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeInForce timeInForce)
            {
                // GTC, FOK, IOC and Day map to their descriptions. Any other TimeInForce member
                // falls out of the switch and is returned as the enum value itself, and so is
                // input that is not a TimeInForce.
                switch (timeInForce)
                {
                    case TimeInForce.GTC:
                        return Strings.GTCDescription;
                    case TimeInForce.FOK:
                        return Strings.FOKDescription;
                    case TimeInForce.IOC:
                        return Strings.IOCDescription;
                    case TimeInForce.Day:
                        return Strings.DayDescription;
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
