/*
 * Two minimal IEntity implementations: a placeholder class whose entity type is Account, and a
 * readonly struct that carries two orders as a Pair entity.
 */
using System;

using BRARIVIA.Core.Models;

internal sealed class UnknownEntity : IEntity
{
    public EntityTypes EntityType => EntityTypes.Account;
}

internal readonly struct OrderPairEntity : IEntity
{
    private readonly OBVENO.DataFeedsCore.Order _source;
    private readonly OBVENO.DataFeedsCore.Order _target;

    /// <summary>
    /// The null checks cover only this constructor; default(OrderPairEntity) skips it and holds two
    /// null orders.
    /// </summary>
    public OrderPairEntity(OBVENO.DataFeedsCore.Order source, OBVENO.DataFeedsCore.Order target)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        if (target == null)
            throw new ArgumentNullException(nameof(target));

        _source = source;
        _target = target;
    }

    public EntityTypes EntityType => EntityTypes.Pair;

    public OBVENO.DataFeedsCore.Order GetFirstOrder() => _source;

    public OBVENO.DataFeedsCore.Order GetSecondOrder() => _target;
}
