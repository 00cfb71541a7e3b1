/*
 * Converts release channels to their names and back, for the four known channels.
 */
using System;
using ChartPanels;

static class ReleaseChannelExtensions
{
    public static string ToChannelName(this ReleaseChannel value)
    {
        return value switch
        {
            ReleaseChannel.Stable => @"Stable",
            ReleaseChannel.Latest => @"Latest",
            ReleaseChannel.Beta => @"Beta",
            ReleaseChannel.Alpha => @"Alpha",
            _ => throw new ArgumentOutOfRangeException(nameof(value))
        };
    }

    /// <summary>
    /// Matching is exact and case-sensitive. Any other string, null included, yields defaultValue
    /// rather than an exception, whereas ToChannelName throws for an enum value outside the four.
    /// </summary>
    public static ReleaseChannel ParseReleaseChannel(this string value, ReleaseChannel defaultValue)
    {
        return value switch
        {
            @"Stable" => ReleaseChannel.Stable,
            @"Latest" => ReleaseChannel.Latest,
            @"Beta" => ReleaseChannel.Beta,
            @"Alpha" => ReleaseChannel.Alpha,
            _ => defaultValue
        };
    }
}
