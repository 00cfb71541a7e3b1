/*
 * Tags each message on the connector's queue so that OnProcess can dispatch it. The members fall
 * into groups: channel state and errors, setup answers (server time, exchange information, listen
 * keys), market data, account and position updates, order answers and changes, and referral
 * checks.
 */
namespace BRARIVIA.Binance.SystemMessages
{
    /// <summary>
    /// What a message on the connector's queue is; OnProcess dispatches on it.
    /// </summary>
    public enum MessageChannelTypes
    {
        ChannelConnected,
        ChannelDisconnected,
        Error,
        WebSocket,

        ServerTime,
        ExchangeInfo,
        SecurityFilter,
        UserDataStream,
        /// <summary>
        /// UserDataStreamEmpty and Ping carry the empty-object answers to closing a listen key and
        /// to keeping it alive.
        /// </summary>
        UserDataStreamEmpty,
        Ping,

        DepthSnapshot,
        Depth,
        BookTicker,
        Trade,
        MarkPrice,
        OpenInterest,
        FuturesLiquidations,

        SpotAccount,
        SpotAccountUpdate,
        SpotPositionUpdate,
        SpotOrder,
        MarginAccount,
        FuturesAccount,
        FuturesPosition,
        FuturesAccountUpdate,
        FuturesMarginCall,
        FuturesAccountConfigurationUpdate,
        FuturesLeverageBrackets,
        FuturesOrder,

        OrderSnapshot,
        OrderRestResponse,
        OrderCancelRestResponse,
        ChangeInitialLeverage,
        ChangeMarginTypeResponse,
        ChangeIsolatedMargin,

        FuturesIfNewUser,
        SpotIfNewUser,
        GetRebateRecentResponse,
        GetRebateOverviewResponse
    }
}
