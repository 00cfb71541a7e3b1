/*
 * Formats one working time, or a list of them joined by commas, as readable text. It serves both
 * WPF bindings and TypeDescriptor string conversion, and ConvertTo delegates to the binding
 * Convert method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using Utils.Common;

namespace ChartPanels;

internal sealed class WorkingTimeListConverter : TypeConverter, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var s = value is IEnumerable<WorkingTime> items
            ? string.Join(", ", items.Select(ToString))
            : value is WorkingTime item
            ? ToString(item)
            : string.Empty;

        // An empty list, null, or any other type yields blank text, which is shown as the
        // localized Empty string instead.
        return s.IsNullOrWhiteSpace() ? Strings.Empty : s;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string))
            return Convert(value, destinationType, null, culture);

        return base.ConvertTo(context, culture, value, destinationType);
    }

    private string ToString(WorkingTime workingTime)
    {
        // Each entry reads start day, start time, a dash, end day and end time, for example
        // "Monday 08:00-Friday 11:30" when the resources hold English day names.
        return $"{ToString(workingTime.StartDay)} {workingTime.StartTime:hh\\:mm}-" +
               $"{ToString(workingTime.EndDay)} {workingTime.EndTime:hh\\:mm}";
    }

    private string ToString(DayOfWeek dayOfWeek)
    {
        // Day names are looked up in the localized resources by the enum member name. A missing
        // key returns null, which interpolates as nothing.
        return Strings.ResourceManager.GetString(dayOfWeek.ToString());
    }
}
