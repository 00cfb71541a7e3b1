using System.Globalization;

/// <summary>
/// The string hider the part's files call; no file holds it. Only its called form is built: it gives the number
/// back as text and decodes nothing.
/// </summary>
internal static class EmbeddedTextResolver
{
    public static string GetString(int number) => number.ToString(CultureInfo.InvariantCulture);
}
