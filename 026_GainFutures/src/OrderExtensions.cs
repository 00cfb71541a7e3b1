#nullable enable
using OBVENO.DataFeedsCore;

using GF.Api.Orders;
using GF.Api.Orders.Drafts;
using GF.Api.Values.Orders;

internal static class OrderExtensions
{
    /// <summary>
    /// Converts an order side to an order direction.
    /// </summary>
    /// <param name="side">The order side to convert.</param>
    /// <returns><see cref="OrderDirections.Buy"/> if <paramref name="side"/> is <see cref="OrderSide.Buy"/> or <see cref="OrderSide.Long"/>, otherwise <see cref="OrderDirections.Sell"/></returns>
    public static OrderDirections ToDirection(this OrderSide side) => side switch
    {
        OrderSide.Buy or OrderSide.Long => OrderDirections.Buy,
        OrderSide.Sell or OrderSide.Short => OrderDirections.Sell,
        var other => throw new ArgumentOutOfRangeException(nameof(side), other, null),
    };

    /// <summary>
    /// Performs conversion from <see cref="IOrder"/> type object to <see cref="Order"/> one.
    /// </summary>
    /// <param name="order">The <see cref="Order"/> object to hold converted data.</param>
    /// <param name="iorder">The <see cref="IOrder"/> one that represents data GainFutures server has provided.</param>
    /// <exception cref="ArgumentOutOfRangeException">Unrecognized order type encountered.</exception>
    public static void ApplyOrderDetails(this Order order, IOrder iorder)
    {
        switch (iorder.Type)
        {
            case OrderType.Market:
                order.Type = OrderTypes.Market;
                // A missing price becomes zero through GetValueOrDefault, which is the expected
                // value for a market order.
                order.Price = (decimal)iorder.Price!.GetValueOrDefault();
                break;

            case OrderType.Limit:
                order.Type = OrderTypes.Limit;
                order.Price = (decimal)iorder.Price!.GetValueOrDefault();
                break;

            case OrderType.Stop:
                order.Type = OrderTypes.Stop;
                order.TriggerPrice = (decimal)iorder.Price!.GetValueOrDefault();
                break;

            case OrderType.StopLimit:
                order.Type = OrderTypes.StopLimit;
                // For a stop-limit order, Price2 holds the limit price and Price holds the
                // trigger, the same mapping ApplyOrderType uses when building a draft.
                order.Price = (decimal)iorder.Price2!.GetValueOrDefault();
                order.TriggerPrice = (decimal)iorder.Price!.GetValueOrDefault();
                break;

            case OrderType.Bid:
            case OrderType.StopData:
            case OrderType.DiscoveryIP:
            case OrderType.OffBalance:
            case OrderType.OffExchange:
            case OrderType.OffExchangeStop:
            case OrderType.OffExchangeGuarantee:
            case OrderType.OffExchangeCdBMarketable:
            case OrderType.LimitFromOffExchangeShort:
                // These broker types have no platform counterpart, so they map to Unknown instead
                // of throwing, and no price is copied.
                order.Type = OrderTypes.Unknown;
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(iorder.Type), iorder.Type, null);
        }
    }

    /// <summary>
    /// Updates state of an <paramref name="order"/> object based on an <paramref name="iorder"/> object.
    /// </summary>
    /// <param name="order"><see cref="Order"/> object to be updated.</param>
    /// <param name="iorder"><see cref="IOrder"/> object based on which the update is performed.</param>
    /// <returns>
    /// <c>true</c> if the order is partly or fully filled and its unfilled quantity was updated, or <c>false</c> otherwise.
    /// </returns>
    public static bool ApplyOrderState(this Order order, IOrder iorder)
    {
        switch (iorder.CurrentState)
        {
            case OrderState.None:
            case OrderState.Placing:
            case OrderState.Placed:
            case OrderState.Modifying:
            case OrderState.Cancelling:
            // These are reported as None rather than as a final state, and Unfilled is left as it was.
                order.State = OrderStates.None;
                return false;

            case OrderState.Rejected:
                order.State = OrderStates.Failed;
                return false;

            case OrderState.PartlyFilled:
                order.State = OrderStates.Active;
                // Unfilled is the ordered quantity minus the filled quantity; for example, 10
                // ordered with fills of 3 gives 7.
                order.Unfilled = (decimal)(iorder.Quantity - iorder.Fills.TotalQuantity);
                return true;

            case OrderState.Filled:
            // A replaced order is reported as Done with its unfilled quantity, the same as a fully
            // filled one.
            case OrderState.Replaced:
                order.State = OrderStates.Done;
                order.Unfilled = (decimal)(iorder.Quantity - iorder.Fills.TotalQuantity);
                return true;

            default:
                throw new ArgumentOutOfRangeException(nameof(iorder.CurrentState), iorder.CurrentState, null);
        }
    }

    /// <summary>
    /// Performs a best-effort conversion of a double value to decimal.
    /// </summary>
    /// <param name="double">The double value to convert.</param>
    /// <returns>A value of type decimal corresponding to the input value, or zero for NaN and infinities.</returns>
    public static decimal ToDecimal(this double @double) => @double switch
    {
       not (double.NaN or double.PositiveInfinity or double.NegativeInfinity) => (decimal)@double,
       _ => decimal.Zero,
    };

    /// <summary>
    /// Applies the type and the prices of an order to an order draft builder.
    /// </summary>
    /// <param name="builder">The order draft builder.</param>
    /// <param name="order">The order.</param>
    /// <exception cref="ArgumentOutOfRangeException">Unsupported order type encountered.</exception>
    public static OrderDraftBuilder ApplyOrderType(this OrderDraftBuilder builder, Order order)
    {
        switch (order.Type)
        {
            case OrderTypes.Limit:
                builder.WithOrderType(OrderType.Limit).WithPrice((double)order.Price);
                break;

            case OrderTypes.Market:
                // A market draft carries no price, so any price on the order is dropped.
                builder.WithOrderType(OrderType.Market);
                break;

            case OrderTypes.Stop:
                builder.WithOrderType(OrderType.Stop).WithPrice((double)order.TriggerPrice);
                break;

            case OrderTypes.StopLimit:
                builder.WithOrderType(OrderType.StopLimit).WithPrice((double)order.TriggerPrice).WithPrice2((double)order.Price);
                break;

            default:
                // Unknown and every other unlisted type throw, so orders read in with an
                // unsupported broker type cannot be sent back.
                throw new ArgumentOutOfRangeException();
        }

        return builder;
    }

    /// <summary>
    /// Applies the expiration of an order to an order draft builder.
    /// </summary>
    /// <param name="builder">The order draft builder.</param>
    /// <param name="order">The order.</param>
    public static OrderDraftBuilder ApplyExpiry(this OrderDraftBuilder builder, Order order)
    {
        // A null expiry means good-till-canceled, and DateTime.MinValue is used to mean
        // fill-or-kill.
        if (!order.ExpiryDate.HasValue)
            builder.WithFlags(OrderFlags.GoodTillCanceled);
        else if (order.ExpiryDate == DateTime.MinValue)
            builder.WithFlags(OrderFlags.FillOrKill);
        else if (order.ExpiryDate == DateTime.Today)
            builder.WithFlags(OrderFlags.None).WithEnd(DateTime.UtcNow.Date.AddDays(1d));
        else
            builder.WithFlags(OrderFlags.None).WithEnd(order.ExpiryDate.Value);

        return builder;
    }
}
