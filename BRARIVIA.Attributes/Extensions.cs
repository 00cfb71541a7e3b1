namespace BRARIVIA.Attributes;

using System;
using System.IO;
using System.Reflection;

/// <summary>
/// Reads the help link and logo that a type's attributes give.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// The URL of the type's <see cref="HelpLinkAttribute"/>, or null.
    /// </summary>
    public static string GetHelpLink(this Type type) => type.GetCustomAttribute<HelpLinkAttribute>(true)?.Url;

    /// <summary>
    /// The text of the type's <see cref="HelpLinkAttribute"/>, or null.
    /// </summary>
    public static string GetHelpLinkText(Type type) => type.GetCustomAttribute<HelpLinkAttribute>(true)?.Text;

    /// <summary>
    /// The logo file of the type's <see cref="LogoAttribute"/>, beside the assembly that declares
    /// the type; null when the type has none.
    /// </summary>
    public static Uri GetLogoUri(Type type)
    {
        var logo = type.GetCustomAttribute<LogoAttribute>(true);
        if (logo is null)
            return null;

        return new Uri(Path.Combine(Path.GetDirectoryName(type.Assembly.Location) ?? string.Empty, logo.FileName), UriKind.RelativeOrAbsolute);
    }
}
