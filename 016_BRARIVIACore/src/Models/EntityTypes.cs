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
