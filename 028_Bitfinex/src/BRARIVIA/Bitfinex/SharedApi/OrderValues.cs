namespace BRARIVIA.Bitfinex.SharedApi
{
    /// <summary>
    /// Order states as the exchange writes them (upper case).
    /// </summary>
    internal static class OrderStateValues
    {
        public const string Active = "ACTIVE";
        public const string PartiallyFilled = "PARTIALLY FILLED";
        public const string Canceled = "CANCELED";
    }

    /// <summary>
    /// Order sides as the exchange's REST requests write them.
    /// </summary>
    internal static class OrderDirectionValues
    {
        public const string Buy = "buy";
        public const string Sell = "sell";
    }
}
