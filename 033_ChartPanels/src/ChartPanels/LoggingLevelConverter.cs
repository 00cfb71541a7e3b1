/*
 * Turns a LoggingLevel into its localized label for display; for example, Error becomes the Error
 * resource string. Any input that is not a LoggingLevel yields an empty string, and the culture
 * argument is not used.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Utils.Common.Logging;

namespace ChartPanels;

internal sealed class LoggingLevelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is LoggingLevel level)
        {
            switch (level)
            {
                case LoggingLevel.Inherit:
                    return BRARIVIA.Localization.Strings.Inherit;
                case LoggingLevel.Debug:
                    return BRARIVIA.Localization.Strings.Debug;
                case LoggingLevel.Info:
                    return BRARIVIA.Localization.Strings.Info;
                case LoggingLevel.Warning:
                    return BRARIVIA.Localization.Strings.Warrning;
                case LoggingLevel.Error:
                    return BRARIVIA.Localization.Strings.Error;
                case LoggingLevel.Fatal:
                    return BRARIVIA.Localization.Strings.Fatal;
                // A value outside the named levels, such as one cast from an integer, throws
                // instead of returning text.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        return string.Empty;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
