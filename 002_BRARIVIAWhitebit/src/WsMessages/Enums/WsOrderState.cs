namespace BRARIVIA.Whitebit.WsMessages.Enums;

/// <summary>
/// State of the order that triggered the notification.
/// </summary>
public enum WsOrderState
{
    /// <summary>
    /// Numeric codes from the notification; Finished means the order will get no further updates.
    /// </summary>
    New = 1,
    Update = 2,
    Finished = 3,

    /// <summary>A new order, working (as the order's mapping names it).</summary>
    Pending = New,
    /// <summary>An order partly executed.</summary>
    Executed = Update,
}
