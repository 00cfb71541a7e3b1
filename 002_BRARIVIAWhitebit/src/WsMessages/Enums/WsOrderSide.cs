namespace BRARIVIA.Whitebit.WsMessages.Enums;

/// <summary>
/// Order side.
/// </summary>
public enum WsOrderSide
{
    /// <summary>
    /// Values are the numeric side codes read from websocket messages, so renumbering breaks
    /// parsing.
    /// </summary>
    Sell = 1,
    Buy = 2
}
