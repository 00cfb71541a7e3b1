using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ChartPanels;

/// <summary>
///     Конвертер, сравнивающий значение с параметром
///     <paramref name="parameter" /> и возвращающий <see cref="T:System.Windows.Visibility" />
/// </summary>
internal sealed class EqualityVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Returned when the comparison fails; Collapsed by default, so the element takes no layout
    /// space.
    /// </summary>
    private Visibility fallbackVisibility = Visibility.Collapsed;

    /// <summary>
    /// When set, the element is visible on inequality instead of equality.
    /// </summary>
    private bool invert;

    public EqualityVisibilityConverter()
    {
    }

    public bool GetInvert()
    {
        return invert;
    }

    public void SetInvert(bool value)
    {
        invert = value;
    }

    public Visibility GetFallbackVisibility()
    {
        return fallbackVisibility;
    }

    public void SetFallbackVisibility(Visibility value)
    {
        fallbackVisibility = value;
    }

    /// <param name="value">Значение.</param>
    /// <param name="targetType">Тип источника.</param>
    /// <param name="parameter">Параметр.</param>
    /// <param name="culture">Культура.</param>
    /// <returns>
    ///     Значение <see cref="F:System.Windows.Visibility.Visible" />,
    ///     если объекты равны; иначе значение <see cref="GetFallbackVisibility" />.
    /// </returns>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Uses object.Equals, so the value and parameter must match in type too; a boxed int 1
        // does not equal a string "1" given from XAML.
        bool isMatch = object.Equals(value, parameter);
        if (GetInvert())
        {
            isMatch = !isMatch;
        }

        if (!isMatch)
        {
            return GetFallbackVisibility();
        }

        return Visibility.Visible;
    }

    /// <param name="value">Значение.</param>
    /// <param name="targetType">Тип получателя.</param>
    /// <param name="parameter">Параметр.</param>
    /// <param name="culture">Культура.</param>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
