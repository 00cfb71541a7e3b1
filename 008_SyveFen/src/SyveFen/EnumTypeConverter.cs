/*
 * Converts enum values to and from the text GetDisplayName gives for each value, instead of the
 * raw identifier. The constructor pairs every value of the enum with that text. ConvertFrom
 * searches those pairs, while ConvertTo and GetStandardValues produce the same text, so a string
 * picked in a list maps back to its value. Input that is not handled here falls through to
 * EnumConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace SyveFen
{
    public partial class EnumTypeConverter : EnumConverter
    {
        private IEnumerable<EnumMapper> values;

        public EnumTypeConverter(Type enumType) : base(enumType)
        {
            // Select is deferred, so this sequence is rebuilt and GetDisplayName runs again for
            // every value each time ConvertFrom enumerates it.
            values = Enum.GetValues(enumType).Cast<object>()
                .Select(i => new EnumMapper(i, GetDisplayName(i)));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
            {
                return GetDisplayName(value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Case-insensitive compare under the given culture; if two values share a
                // description, the first in GetValues order always wins. With no match, the base
                // converter gets the string.
                var found = values.FirstOrDefault(e => string.Compare(e.Description, (string)value, true, culture) == 0);
                if (found != null)
                    return found.Enum;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var values = new List<string>();
            // The local list shadows the field; it returns display strings in the base order
            // rather than enum values.
            var compare = base.GetStandardValues(context);
            foreach (var val in compare)
            {
                values.Add(GetDisplayName(val));
            }

            return new StandardValuesCollection(values);
        }
    }
}
