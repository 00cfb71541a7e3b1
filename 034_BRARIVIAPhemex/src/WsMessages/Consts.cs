namespace BRARIVIA.Phemex.WsMessages
{
    /// <summary>Method names of the stream's requests.</summary>
    public static class Consts
    {
        public const string MethodUserAuth = "user.auth";
        public const string MethodServerPing = "server.ping";
        public const string MethodServerPingSpot = "server.ping";
        public const string MethodBalanceQuery = "aop_p.subscribe";
        public const string MethodQueryOrder = "aop.subscribe";
        public const string MethodQuerySpotOrder = "wo.subscribe";
    }

    /// <summary>Values the stream's pushes carry.</summary>
    public static class WS_CONST
    {
        public const string PUSH_ACTION_SNAPSHOT = "snapshot";
        /// <summary>The side a sell order entry carries.</summary>
        public const string RPL_SIDE_SELL = "Sell";
    }

    /// <summary>
    /// What a public socket keeps of a subscription (its method), to make it again after a reconnect.
    /// </summary>
    public static class OperationType
    {
        public const string PublicSubscribe = "trade.subscribe";
        public const string PublicUnsubscribe = "trade.unsubscribe";
        public const string DepthSubscribe = "orderbook.subscribe";
        public const string DepthUnSubscribe = "orderbook.unsubscribe";
    }
}

namespace BRARIVIA.Phemex.WsMessages.Requests
{
    /// <summary>Channels of the public stream; a tail from PublicMethodsTails completes the method.</summary>
    public static class PublicMethods
    {
        public const string TickSub = "trade";
        public const string TickPerpSub = "trade_p";
        public const string OrderbookSub = "orderbook";
        public const string OrderbookPerpSub = "orderbook_p";
    }
}

namespace BRARIVIA.Phemex.WsMessages.Requests.Enums
{
    public static class PublicMethodsTails
    {
        public const string Sub = ".subscribe";
        public const string Unsub = ".unsubscribe";
    }
}
