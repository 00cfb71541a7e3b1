/*
 * Lists every kind an IEntity reports: market data, trading, account, user and server records,
 * along with connection, order, replay and simulator messages. Values are implicit, so inserting a
 * member shifts every number after it.
 */
namespace BRARIVIA.Core.Models;

public enum EntityTypes
{
    MarketDepth,
    Trade,
    WorkingTime,
    Exchange,
    Candle,
    VolumeCandle,
    BigTrade,
    User,
    UserGroup,
    UserRole,
    NodeServer,
    Order,
    Account,
    Pair,
    MarketDepthSnapshot,
    Reset,
    SecurityFilter,
    ConnectMessage,
    DisconnectMessage,
    SubscribeMarketDataMessage,
    RegisterOrderMessage,
    ModifyOrderMessage,
    CancelOrderMessage,
    OrderErrorMessage,
    PortfolioMessage,
    FillContractsMessage,
    FillHistoryMessage,
    ReplayLog,
    ReplayProgress,
    ReplayStateMessage,
    SimulatorInitialTradeMessage,
    SimulatorProgressMessage
}
