using System;
using BRARIVIA.Localization;

/// <summary>
/// The kinds of server that the connector selection lists first, in this order.
/// </summary>
internal enum ViewServerTypes
{
    Demo,
    Cqg,
    AmpFutures
}

internal static class EnumExtensions
{
    /// <summary>
    /// The value's text in the current language, or its name where none is given.
    /// </summary>
    public static string ConvertToString(Enum value) =>
        Strings.ResourceManager.GetString(value.ToString()) ?? value.ToString();
}
