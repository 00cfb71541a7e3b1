using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

/// <summary>
/// Converts a collection to its string representation.
/// </summary>
internal sealed class CollectionToStringConverter : System.ComponentModel.TypeConverter
{
    /// <summary>
    /// Converts the given value to the destination type.
    /// </summary>
    /// <param name="context">The format context.</param>
    /// <param name="culture">The culture to use.</param>
    /// <param name="value">The object to convert.</param>
    /// <param name="destinationType">The type to convert the value to.</param>
    /// <returns>The converted value.</returns>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        IEnumerable enumerable = value as IEnumerable;
        // Only enumerable values going to string are joined; a string is itself enumerable and
        // comes out as its characters joined.
        if (enumerable is not null && destinationType == typeof(string))
        {
            // Items are joined with a comma and a space; a null item becomes an empty entry, and
            // an empty collection becomes an empty string.
            return String.Join(", ", enumerable.Cast<object>());
        }

        // Every other value and target type goes to the base converter.
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
