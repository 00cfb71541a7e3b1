/*
 * Gathers order-book level updates for one security into a price-keyed book. Update records each
 * changed level, including zero-volume entries for levels that were removed or switched side.
 * Flush drains those changes and passes them to subscribed handlers. Calls to Update must come
 * before Flush. Reset only unlocks the security; books in _books are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class MarketDepthCollector
{
    private Security _security;
    private Action<IEnumerable<MarketDepth>> _depthChanged;

    private readonly Dictionary<Security, DepthBook> _books = new Dictionary<Security, DepthBook>();

    /// <summary>
    /// Lock-free subscribe: the loop retries if another thread swapped the delegate between the
    /// read and the CompareExchange.
    /// </summary>
    public void AddDepthHandler(Action<IEnumerable<MarketDepth>> handler)
    {
        var current = _depthChanged;
        Action<IEnumerable<MarketDepth>> previous;
        do
        {
            previous = current;
            var combined = (Action<IEnumerable<MarketDepth>>)Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref _depthChanged, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    public void RemoveDepthHandler(Action<IEnumerable<MarketDepth>> handler)
    {
        var current = _depthChanged;
        Action<IEnumerable<MarketDepth>> previous;
        do
        {
            previous = current;
            var reduced = (Action<IEnumerable<MarketDepth>>)Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref _depthChanged, reduced, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Pending changes and levels for the previous security stay in _books after this.
    /// </summary>
    public void Reset() => _security = null;

    public ICollection<MarketDepth> Flush()
    {
        // Flush returns null, not an empty list, when no Update has happened since construction or
        // Reset.
        if (_security is null)
            return null;

        var changes = _books[_security].TakeChanges();
        // Handlers are skipped for an empty batch, but that empty list is still returned.
        if (changes.Count != 0)
            _depthChanged?.Invoke(changes);

        return changes;
    }

    public void Update(Security security, DateTime time, MarketDataType type, decimal price, decimal volume)
    {
        // Only one security is allowed until Reset. A different instance throws, even if it would
        // compare equal.
        if (_security is not null && !ReferenceEquals(_security, security))
            throw new Exception("Prohibited use more than 1 instrument.");

        _security = security;

        var book = _books.GetOrAdd(security, static _ => new DepthBook());

        if (volume != 0)
        {
            // Check update existing side
            var existing = book.Get(price);
            // A level at the same price on the other side is queued with zero volume first, so
            // consumers see the old side removed before the new one.
            if (existing is not null && existing.Type != type)
            {
                // Remove old side
                existing.Volume = decimal.Zero;
                book.AddChange(existing);
            }

            var depth = new MarketDepth
            {
                Security = security,
                Time = time,
                Price = price == 0 && existing is not null ? existing.Price : price,
                Volume = volume,
                Type = type
            };
            book.AddChange(depth);
            book.Set(price, depth);
        }
        else
        {
            var removed = book.Get(price);
            if (removed is not null)
            {
                removed.Volume = decimal.Zero;
                book.AddChange(removed);
            }

            // Zero volume deletes the level. The zeroed entry, if any, is queued so consumers see
            // the removal.
            book.Remove(price);
        }
    }

    private sealed class DepthBook
    {
        private readonly SortedDictionary<decimal, MarketDepth> _levels = new SortedDictionary<decimal, MarketDepth>();
        private readonly List<MarketDepth> _changes = new List<MarketDepth>();

        /// <summary>
        /// Callers treat a null result as no level at that price.
        /// </summary>
        public MarketDepth Get(decimal price) => _levels.TryGetValue(price);

        public void Set(decimal price, MarketDepth depth) => _levels[price] = depth;

        public void Remove(decimal price) => _levels.Remove(price);

        public void AddChange(MarketDepth depth) => _changes.Add(depth);

        public IList<MarketDepth> TakeChanges()
        {
            // The list is copied before Clear, so the returned list stays intact.
            var changes = _changes.ToList();
            _changes.Clear();

            return changes;
        }
    }
}
