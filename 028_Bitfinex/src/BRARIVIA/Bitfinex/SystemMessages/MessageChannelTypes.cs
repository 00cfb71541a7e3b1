/*
 * Names every kind of message the Bitfinex client can route, each stored as one byte. Members get
 * implicit values counted up from 0, so the order of the list fixes each value.
 */
namespace BRARIVIA.Bitfinex.SystemMessages;

public enum MessageChannelTypes : byte
{
    /// <summary>
    /// Rest is 0. Each later member is one above the one before, up to FundingTradesUpdate at 43.
    /// Adding or moving a member shifts every value after it.
    /// </summary>
    Rest,
    AuthOk,
    AuthFail,
    ChannelDisconnected,
    ChannelError,
    ChannelException,
    Pong,
    Info,
    NotParsedResponse,
    ChannelMessage,
    SymbolNames,
    SymbolDetails,

    TickersData,

    SecurityFilter,

    BookResponse,
    BookSnapshot,
    BookUpdate,
    TradeResponse,
    TradeSnapshot,
    TradeUpdate,
    TickerResponse,
    TickerSnapshot,
    TickerUpdate,

    PositionSnapshot,
    PositionUpdate,

    WalletsSnapshot,
    WalletsUpdate,

    MyTradeTe,
    MyTradeTu,

    OrderNewRest,
    OrderReplaceRest,
    OrderCancelRest,
    OrdersSnapshot,
    OrdersSnapshotSingle,
    OrderUpdate,
    OrderNotification,

    FundingOffersSnapshot,
    FundingOffersUpdate,

    FundingCreditsSnapshot,
    FundingCreditsUpdate,

    FundingLoansSnapshot,
    FundingLoansUpdate,

    FundingTradesSnapshot,
    FundingTradesUpdate,
}
