/*
 * Wraps an Order as an IEntity of type Order; the constructor rejects a null order with
 * ArgumentNullException.
 */
using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Models;

internal readonly struct OrderEntity : IEntity
{
    private readonly Order _order;

    public OrderEntity(Order order)
    {
        if (order is null)
            throw new ArgumentNullException(nameof(order));
        
        _order = order;
    }

    public EntityTypes EntityType => EntityTypes.Order;

    public Order Order => _order;
}
