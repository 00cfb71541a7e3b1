/*
 * Pairs an order with an optional error message in an immutable value that reports itself as an
 * entity; a null order is rejected, while a null message is allowed.
 */
#nullable enable
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Models;
using System;

internal readonly struct OrderError : IEntity
{
    private readonly Order order;
    private readonly string? error;

    public OrderError(Order order, string? error)
    {
        // Casting to object makes this a plain reference check, so no overloaded equality on Order
        // is involved.
        if ((object)order == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805327401));
        }
        this.order = order;
        this.error = error;
    }

    public EntityTypes EntityType => unchecked((EntityTypes)(-8));

    public Order Order => order;

    public string? Error => error;
}
