/*
 * Exposes an exchange catalog both as a repository keyed by string path and as an exchange lookup.
 * Reads go through the catalog's TryGetValue. Add and Update both call AddItem, and Delete calls
 * RemoveItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.DataFeedsCore;

using Utils.Common;

internal sealed class ExchangeRepository : IExchangeLookup, IRepository<Exchange, string>
{
    private readonly IExchangeCatalog _exchanges;

    public ExchangeRepository(IExchangeCatalog exchanges)
    {
        if (exchanges == null)
            throw new ArgumentNullException(nameof(exchanges));

        _exchanges = exchanges;
    }

    /// <summary>
    /// Returns null when the path is not in the catalog, rather than throwing.
    /// </summary>
    public Exchange Get(string path)
    {
        var exchange = _exchanges.TryGetValue(path, out var value);

        return exchange ? value : null;
    }

    public IEnumerable<Exchange> GetAll() => _exchanges.Items;

    public void Add(Exchange obj) => _exchanges.AddItem(obj);

    public void Update(Exchange obj) => _exchanges.AddItem(obj);

    public void Delete(Exchange obj) => _exchanges.RemoveItem(obj);

    /// <summary>
    /// Does not consult the catalog: it returns a clone of the argument whose WorkingTimes is a new
    /// list built by cloning each element of the original list.
    /// </summary>
    public Exchange FindExchange(Exchange t)
    {
        var result = t.Clone();

        result.WorkingTimes = t.WorkingTimes.Select(wt => wt.Clone()).ToList();

        return result;
    }

    public bool HasExchange(string path) => _exchanges.TryGetValue(path, out _);
}
