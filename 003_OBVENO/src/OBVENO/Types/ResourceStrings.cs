namespace OBVENO.Types
{
    /// <summary>
    /// Stand-in for the string table the part's code reads its hidden texts from: gives the
    /// number as text.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string GetString(int id) => id.ToString();
    }
}
