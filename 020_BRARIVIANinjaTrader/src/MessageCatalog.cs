namespace BRARIVIA.NinjaTrader
{
    /// <summary>
    /// A stand-in for the part's hidden-string table: each text is given as its number, none is decoded.
    /// </summary>
    internal static class MessageCatalog
    {
        public static string bn(int id) => id.ToString();
    }
}
