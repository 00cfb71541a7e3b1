using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

public sealed class SubtractValuesConverter : IMultiValueConverter
{
    /// <summary>
    /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
    /// </summary>
    /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>A converted value. If the method returns <see langword="null" />, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value, and that the binding will use the <see cref="T:System.Windows.Data.BindingBase" />.<see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfers the value or uses the <see cref="T:System.Windows.Data.BindingBase" />.<see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.</returns>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Only boxed doubles count; ints, strings, nulls and UnsetValue are dropped silently, so
        // the remaining doubles shift position.
        var numbers = values
            .OfType<double>()
            .ToArray();
        // With no doubles at all, the result is the boxed int 0, not 0.0.
        if (numbers.Length < 1)
        {
	        return 0;
        }
        // A single double is returned as is, even if it is negative; the zero floor applies only
        // when something is subtracted.
        if (numbers.Length == 1)
        {
	        return numbers[0];
        }
        // The first double is the minuend and every later one is subtracted in order, so 10, 3, 4
        // gives 3.
        var result = numbers[0];
        for (var i = 1; i < numbers.Length; i++)
        {
	        result -= numbers[i];
        }
        // Any difference that is not positive shows as 0.0, so 5, 8 gives 0.0. A NaN result also
        // fails the comparison and becomes 0.0.
        return result > 0 ? result : 0.0;
    }

    /// <summary>
    /// Converts a binding target value to the source binding values.
    /// </summary>
    /// <param name="value">The value that the binding target produces.</param>
    /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // One-way only; no path back to the source values.
        throw new NotSupportedException();
    }
}
