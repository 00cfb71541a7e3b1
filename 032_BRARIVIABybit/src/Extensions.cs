using OBVENO.DataFeedsCore;
using BRARIVIA.Bybit.Enums;

namespace BRARIVIA.Bybit;

public static class Extensions
{
    /// <summary>
    /// Only Stop and StopLimit count as stop orders, so every other type returns false.
    /// </summary>
    public static bool IsStopOrder(this Order order) => 
        order.Type == OrderTypes.Stop || order.Type == OrderTypes.StopLimit ? true : false;

    /// <summary>
    /// The conditional form of an order type: a market order becomes a stop, a limit order a
    /// stop-limit; other types stay.
    /// </summary>
    public static OrderTypes GetConditionalOrderType(OrderTypes type) => type switch
    {
        OrderTypes.Market => OrderTypes.Stop,
        OrderTypes.Limit => OrderTypes.StopLimit,
        _ => type
    };

    /// <summary>
    /// Any side value other than Buy or Sell throws, including undefined enum numbers.
    /// </summary>
    public static OrderDirections ToOrderDirections(this BybitSide side) => side switch
    {
        BybitSide.Buy => OrderDirections.Buy,
        BybitSide.Sell => OrderDirections.Sell,
        _ => throw new ArgumentOutOfRangeException(nameof(side), side, null)
    };
}
