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
    Order
}
