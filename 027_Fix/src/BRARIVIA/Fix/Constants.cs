namespace BRARIVIA.Fix
{
    /// <summary>The exchange names QUIK reports, upper-cased as the connector compares them.</summary>
    internal static class Constants
    {
        public const string ExchangeMoex = "MOEX";
        public const string ExchangeSpbex = "SPBEX";
        public const string ExchangeExbt = "EXBT";
    }
}
