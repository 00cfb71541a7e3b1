namespace BRARIVIA.Bitget;

/// <summary>
/// The websocket channels the connector reads, by the names the exchange's stream gives them in "arg.channel".
/// </summary>
public static class BitgetWsSocketClient
{
    public const string WsTrades = "trade";

    public const string WsTickers = "ticker";

    public const string WsDepth = "books";

    public const string WsAccount = "account";

    public const string WsOrders = "orders";

    public const string WsPositions = "positions";

    public const string WsStopOrders = "ordersAlgo";
}
