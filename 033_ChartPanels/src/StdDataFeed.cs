/// <summary>
/// Constants of the platform's standard data feed.
/// </summary>
internal static class StdDataFeed
{
    /// <summary>
    /// MD5 of the indicators archive that marks an installed archive as due for update. This build
    /// ships no indicators archive, so the value is empty and no file's hash matches it.
    /// </summary>
    public const string INDICATORS_ARCHIVE_MD5_HASH = "";
}
