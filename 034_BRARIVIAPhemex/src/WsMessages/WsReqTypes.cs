/*
 * Gives websocket request kinds explicit numeric codes, so reordering members keeps values
 * unchanged.
 */
namespace BRARIVIA.Phemex.WsMessages
{
    public enum WsReqTypes
    {
        Ping = 9999,
        Ticks = 10,
        Depth = 20,
        Login = 1000,
        SpotAOP = 2000,
        PerpAOP = 2200,
        Perp2AOP = 2300,
        Market24 = 3000,
        Market24Hedged = 3100
    }
}
