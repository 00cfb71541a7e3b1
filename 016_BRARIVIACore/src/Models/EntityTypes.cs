namespace BRARIVIA.Core.Models;

/// <summary>
/// Values are implicit, so adding members anywhere but the end renumbers the rest.
/// </summary>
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

    // The platform's own entities: orders, accounts and the messages of its replay and simulator.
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
    // the platform's own entities (033)
    Account,
    CancelOrderMessage,
    ConnectMessage,
    DisconnectMessage,
    FillContractsMessage,
    FillHistoryMessage,
    MarketDepthSnapshot,
    ModifyOrderMessage,
    Order,
    OrderErrorMessage,
    Pair,
    PortfolioMessage,
    RegisterOrderMessage,
    ReplayLog,
    ReplayProgress,
    ReplayStateMessage,
    Reset,
    SecurityFilter,
    SimulatorInitialTradeMessage,
    SimulatorProgressMessage,
    SubscribeMarketDataMessage
}
