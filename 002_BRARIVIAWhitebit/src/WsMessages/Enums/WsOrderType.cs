namespace BRARIVIA.Whitebit.WsMessages.Enums;

/// <summary>
/// Order type.
/// </summary>
public enum WsOrderType
{
    /// <summary>
    /// Limit order.
    /// </summary>
    Limit = 1,

    /// <summary>
    /// market
    /// </summary>
    Market = 2,

    /// <summary>
    /// buy_market
    /// </summary>
    BuyMarket = 202,

    /// <summary>
    /// stop_limit
    /// </summary>
    StopLimit = 3,

    /// <summary>
    /// stop_market
    /// </summary>
    StopMarket = 4,

    /// <summary>
    /// conditional_limit
    /// </summary>
    ConditionalLimit = 5,

    /// <summary>
    /// conditional_market
    /// </summary>
    ConditionalMarket = 6,

    /// <summary>
    /// margin_market
    /// </summary>
    MarginMarket = 7,

    /// <summary>
    /// margin_trigger_stop_market
    /// </summary>
    MarginTriggerStopMarket = 8,

    /// <summary>
    /// stop_margin_limit
    /// </summary>
    MarginStopLimit = 9,
    /// <summary>
    /// Has no wire name comment like the others; its value 10 still has to match the code the
    /// exchange sends.
    /// </summary>
    MarginStop = 10
}
