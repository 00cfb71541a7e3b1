namespace BRARIVIA.Bittrex
{
    /// <summary>
    /// The connector's fixed names and default addresses.
    /// </summary>
    internal static class Constants
    {
        /// <summary>The REST API's address (the version, section and command follow it).</summary>
        public const string ApiUrl = "https://bittrex.com/api";

        /// <summary>The SignalR hub's address (the hub connection adds its "/signalr").</summary>
        public const string FeedUrl = "https://socket.bittrex.com";

        public const string ConnectorName = "BITTREX";

        /// <summary>The one portfolio all balances, positions and orders belong to.</summary>
        public const string DefaultPortfolioName = "BITTREX";

        /// <summary>Prefix of the positions' ids (one position per currency).</summary>
        public const string PortfolioName = "BITTREX";

        /// <summary>The REST API's answer to a request naming an order it does not know.</summary>
        public const string UnknownUuid = "UUID_INVALID";
    }
}
