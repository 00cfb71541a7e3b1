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
    /// Any side value other than Buy or Sell throws, including undefined enum numbers.
    /// </summary>
    public static OrderDirections ToOrderDirections(this BybitSide side) => side switch
    {
        BybitSide.Buy => OrderDirections.Buy,
        BybitSide.Sell => OrderDirections.Sell,
        _ => throw new ArgumentOutOfRangeException(nameof(side), side, null)
    };
}
