/// <summary>
/// Text helpers for addresses.
/// </summary>
internal static class UrlStringExtensions
{
    /// <summary>
    /// The part after the last separator ("gif" for "a/b.gif" and "."); the whole text when
    /// the separator is absent.
    /// </summary>
    public static string GetLastStringAfter(this string value, string separator)
    {
        int index = value.LastIndexOf(separator, System.StringComparison.Ordinal);
        return index < 0 ? value : value.Substring(index + separator.Length);
    }
}
