using System;
using System.Windows.Markup;

namespace ChartPanels;

/// <summary>
/// Supplies the system time-zone list directly from XAML.
/// </summary>
internal sealed class TimeZoneListExtension : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return TimeZoneInfo.GetSystemTimeZones();
    }
}
