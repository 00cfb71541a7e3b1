namespace BRARIVIA.Binance
{
    /// <summary>
    /// Exchange names of the connector's securities; an instrument id is the code, the separator
    /// and one of these.
    /// </summary>
    internal static class BinanceExchange
    {
        public const string Spot = "BINANCE";
        public const string Futures = "BINANCEFUTURES";

        /// <summary>
        /// What follows a futures symbol in its instrument id (liquidations come from futures only).
        /// </summary>
        public const string SymbolPostfix = BinanceTextConstants.BinaryCodeSeparator + Futures;
    }

    internal static class BinanceTextConstants
    {
        public const string BinaryCodeSeparator = "@";

        /// <summary>
        /// The currency of the portfolios' cash; other assets are positions against it.
        /// </summary>
        public const string QuoteCurrency = "USDT";
    }

    /// <summary>
    /// Name under which the REST client logs.
    /// </summary>
    internal static class ExchangeNames
    {
        public const string BinanceFuturesUsdM = "BinanceFuturesUsdM";
    }

    /// <summary>
    /// Broker ids of the platform's referral accounts, as the exchange reports them.
    /// </summary>
    internal static class OBVENOBinanceBrokerId
    {
        public const string Spot = "IUiGZark";
        public const string Futures = "hAJA7Gid";
    }

    /// <summary>
    /// Symbol status names of the exchange information.
    /// </summary>
    internal static class StatusTypes
    {
        public const string Trading = "TRADING";
    }

    /// <summary>
    /// Filter names of the exchange information.
    /// </summary>
    internal static class FilterTypes
    {
        public const string LotSize = "LOT_SIZE";
        public const string PriceFilter = "PRICE_FILTER";
    }

    /// <summary>
    /// Kind of a trade print ("X"): prints of another kind than a market trade are left out; prints
    /// that name no kind (the aggregate trade stream's) pass.
    /// </summary>
    internal static class SubType
    {
        public const string Trade = "MARKET";
    }
}
