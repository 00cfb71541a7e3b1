namespace BRARIVIA.Phemex.Common
{
    /// <summary>
    /// The names the connector gives the exchange's markets and the exchange's request names.
    /// </summary>
    public static class PhemexEnums
    {
        public const string ApiKey = "x-phemex-access-token";
        public const string Expiry = "x-phemex-request-expiry";
        public const string Signature = "x-phemex-request-signature";
        public const string AccessHeader = "x-phemex-access";
        public const string ReadWrite = "read-write";

        /// <summary>
        /// The security's Exchange: the market its product is traded in (ProcessProducts names them).
        /// </summary>
        public static class Exchanges
        {
            public const string USDS = "PhemexSpot";
            public const string USD = "PhemexInverse";
            public const string Phemex = "PhemexPerpetual";
            public const string USDT = "USDT";
        }

        public static class Methods
        {
            public static class Server
            {
                public const string Ping = "server.ping";
            }
        }
    }

    /// <summary>Texts of the exceptions the connector raises.</summary>
    public static class ExceptionMessages
    {
        public const string AccessDenied = "Access denied";
        public const string NullTickOrStepSizeInSecurity = "Zero tick or step size in security ";
        public const string SendMessageFailed = "Request failed: ";
        public const string UnknownSymbolType = "Unknown symbol type ";
    }

    /// <summary>Templates of the connector's log lines.</summary>
    public static class MessageTemplates
    {
        public const string AccessDenied = "Access denied";
        public const string DeserializeObject = "Deserialized {0}";
        public const string MethodWithUrlFailedWithError = "{0} {1} failed: {2}";
        public const string ReceiveRequest = "{0} {1} answered {2} in {3} ms";
        public const string SendRequest = "{0} {1}";
        public const string USDContractActiveOrdersFrom = "Contract order {0} {1}: price {2}, action by {3}, side {4}";
    }
}
