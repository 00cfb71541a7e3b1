using OBVENO.DataFeedsCore;

/// <summary>
/// Where an order stands for the trading core's sounds and lists: placed and working, filled, or
/// cancelled with volume left; None while it is not yet accepted or has failed.
/// </summary>
internal enum OrderStatus
{
    None,
    Placed,
    Filled,
    Canceled
}

internal static class OrderStatusExtensions
{
    public static OrderStatus Status(this Order order) => order.State switch
    {
        OrderStates.Active => OrderStatus.Placed,
        OrderStates.Done => order.Unfilled == 0 ? OrderStatus.Filled : OrderStatus.Canceled,
        _ => OrderStatus.None
    };
}
