/*
 * Immutable pair of a required order and a numeric external id, always reported as an Order
 * entity; passing a null order throws ArgumentNullException.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Models;
using System;

readonly struct OrderEntity2 : IEntity
{
    readonly Order _order;
    readonly long _extId;

    public OrderEntity2(Order order, long extId)
    {
        _order = order ?? throw new ArgumentNullException(nameof(order));
        _extId = extId;
    }

    /// <summary>
    /// Тип объекта
    /// </summary>
    public EntityTypes EntityType => EntityTypes.Order;

    public Order Order => _order;
    public long ExtId => _extId;
}
