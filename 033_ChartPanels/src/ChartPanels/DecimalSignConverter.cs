using System;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels;

/// <summary>
///     Конвертер, преобразующий число <see cref="T:System.Decimal" />
///     в строку с учетом знака числа
/// </summary>
public sealed class DecimalSignConverter : IValueConverter
{
    public DecimalSignConverter()
    {
    }

    /// <param name="value">Значение.</param>
    /// <param name="targetType">Тип источника.</param>
    /// <param name="parameter">Параметр.</param>
    /// <param name="culture">Культура.</param>
    /// <returns>Строка.</returns>
    public object? Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Throws for values that cannot be converted to decimal, and null converts to 0.
        decimal decimalValue = System.Convert.ToDecimal(value);
        // Positive values get an explicit plus, for example 12.5 becomes "+12.5".
        if (decimalValue > 0m)
        {
            return $"+{decimalValue}";
        }

        if (decimalValue < 0m)
        {
            // The sign is written by hand in front of the absolute value, for example -3.2 becomes
            // "-3.2".
            return $"-{-decimalValue}";
        }

        // Zero has no sign and ignores trailing scale, so 0.00 shows as "0".
        return "0";
    }

    /// <param name="value">Значение.</param>
    /// <param name="targetType">Тип получателя.</param>
    /// <param name="parameter">Параметр.</param>
    /// <param name="culture">Культура.</param>
    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // One-way converter; binding back is unsupported.
        throw new NotSupportedException();
    }
}
