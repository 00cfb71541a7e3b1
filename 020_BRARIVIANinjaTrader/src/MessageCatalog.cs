namespace BRARIVIA.NinjaTrader
{
    /// <summary>
    /// The part's hidden-string table, which the first commit does not hold: each text is given as its number.
    /// </summary>
    internal static class MessageCatalog
    {
        public static string bn(int id) => id.ToString();
    }
}
