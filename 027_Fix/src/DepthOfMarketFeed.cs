/*
 * Maintains per-security bid and ask ladders from positional market data updates and publishes the
 * levels that changed. RaiseMarketDataUpdate routes each update to a DepthBook: an update with an
 * insert flag upserts a level, and one without removes it. A non-empty level at position 1 is also
 * raised as a level-one change. DepthBook keeps position-ordered bid and ask lists, a price index
 * and a pending list of changed levels, and Disconnect drains that pending list for the last seen
 * security as one market depth event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.DataFeedsCore;

using Utils.Common.Collections;

internal sealed class DepthOfMarketFeed : IMarketDataFeed
{
    private readonly Dictionary<Security, DepthBook> _books = new Dictionary<Security, DepthBook>();
    /// <summary>
    /// The security seen since Connect cleared this field; updates for any other instance are
    /// rejected until Connect resets it.
    /// </summary>
    private Security _security;

    private event Action<Security, ICollection<MarketDepth>> MarketDepthChanged;
    private event Action<Security, MarketDataType, DateTime, decimal, decimal> LevelOneChanged;

    public void SubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler)
    {
        MarketDepthChanged += handler;
    }

    public void UnsubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler)
    {
        MarketDepthChanged -= handler;
    }

    public void SubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler)
    {
        LevelOneChanged += handler;
    }

    public void UnsubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler)
    {
        LevelOneChanged -= handler;
    }

    public void Connect()
    {
        _security = null;
    }

    public void Disconnect()
    {
        if (_security == null)
            return;

        // The book is always present here, because RaiseMarketDataUpdate adds it in the same call
        // that sets _security.
        var depths = _books[_security].TakeSnapshot();

        if (depths.Count != 0)
        {
            MarketDepthChanged?.Invoke(_security, depths);
        }
    }

    public void RaiseMarketDataUpdate(Security security, DateTime time, int position, decimal price, decimal volume, MarketDataType type, bool? insert, string source)
    {
        // Compared by reference, so an equal but distinct Security object also throws.
        if (_security != null && !ReferenceEquals(_security, security))
            throw new Exception(EmbeddedStrings.GetString(-690190454));

        _security = security;

        var book = _books.GetOrAdd(security, _ => new DepthBook());

        // A null flag means removal; true inserts at the position, while false replaces the level
        // already there.
        if (insert.HasValue)
        {
            var depth = book.UpsertLevel(security, time, position, price, volume, type, insert.Value);

            // Only a top level with both a nonzero price and a nonzero volume is reported, and its
            // price may come from the previous level when the update carried price 0.
            if (position == 1 && depth.Price != 0 && depth.Volume != 0)
            {
                LevelOneChanged?.Invoke(security, type, time, depth.Price, depth.Volume);
            }

            return;
        }

        book.RemoveLevel(type, position, price);
    }

    /// <summary>
    /// Holds one security's ladders; queued levels accumulate until TakeSnapshot drains them.
    /// </summary>
    private sealed class DepthBook
    {
        private readonly SortedDictionary<decimal, MarketDepth> _snapshotDepths;
        private readonly List<MarketDepth> _bids;
        private readonly List<MarketDepth> _asks;
        private readonly List<MarketDepth> _updatedDepths;

        public DepthBook()
        {
            _snapshotDepths = new SortedDictionary<decimal, MarketDepth>();

            _bids = new List<MarketDepth>();
            _asks = new List<MarketDepth>();
            _updatedDepths = new List<MarketDepth>();
        }

        /// <summary>
        /// Positions are 1-based; the price index is consulted only when the position is 0 or
        /// below, or lies past the end of the list, and the price is nonzero, otherwise null is
        /// returned.
        /// </summary>
        private MarketDepth GetDepth(MarketDataType depthType, int position, decimal price)
        {
            MarketDepth depth = null;

            if (position > 0)
            {
                var depths = depthType == MarketDataType.Bid ? _bids : _asks;

                if (position <= depths.Count)
                {
                    depth = depths[position - 1];
                }
            }

            if (depth == null && price != 0)
            {
                depth = _snapshotDepths.TryGetValue(price);
            }

            return depth;
        }

        private void LimitDepths(ICollection<MarketDepth> depths)
        {
            //The maximum depth count in snapshot is 10. Rest depths should be cleared.

            foreach (var depth in depths.Skip(10).ToArray())
            {
                // Zero volume marks the trimmed level as deleted for listeners once the snapshot
                // is taken.
                depth.Volume = 0;

                _updatedDepths.Add(depth);
                depths.Remove(depth);

                _snapshotDepths.Remove(depth.Price);
            }
        }

        public MarketDepth UpsertLevel(Security security, DateTime time, int position, decimal price, decimal volume, MarketDataType type, bool insert)
        {
            var oldDepth = GetDepth(type, position, price);

            // A level found through the price index can belong to the other side; it is zeroed and
            // queued so it reads as removed.
            if (oldDepth != null && oldDepth.Type != type)
            {
                oldDepth.Volume = 0;

                _updatedDepths.Add(oldDepth);
            }

            var newDepth = new MarketDepth
            {
                Security = security,
                Time = time,
                Price = price == 0 && oldDepth != null ? oldDepth.Price : price,
                Volume = volume,
                Type = type
            };

            if (position > 0)
            {
                var depths = type == MarketDataType.Bid ? _bids : _asks;

                if (insert || depths.Count == 0)
                {
                    // With 3 asks, an insert at position 7 gives index min(6, 3) = 3 and appends,
                    // while an update at position 7 gives min(6, 2) = 2 and replaces the last ask.
                    var index = Math.Min(position - 1, depths.Count);
                    depths.Insert(index, newDepth);
                }
                else
                {
                    var index = Math.Min(position - 1, depths.Count - 1);
                    depths[index] = newDepth;
                }

                // Only the list just changed is trimmed back to its first 10 entries.
                if (depths.Count > 10)
                {
                    LimitDepths(depths);
                }
            }

            // Only a nonzero incoming price updates the price index.
            if (price != 0)
            {
                _snapshotDepths[price] = newDepth;
            }

            _updatedDepths.Add(newDepth);

            return newDepth;
        }

        public void RemoveLevel(MarketDataType depthType, int position, decimal price)
        {
            var depth = GetDepth(depthType, position, price);

            if (depth == null)
                return;

            if (position > 0)
            {
                var depths = depthType == MarketDataType.Bid ? _bids : _asks;
                // When the position lies past the list, the level found by price is removed by
                // reference instead.
                if (position <= depths.Count)
                    depths.RemoveAt(position - 1);
                else
                    depths.Remove(depth);
            }

            if (price != 0)
            {
                _snapshotDepths.Remove(price);
            }

            // Queued with zero volume so the snapshot reports the level as deleted.
            depth.Volume = 0;
            _updatedDepths.Add(depth);
        }

        public IList<MarketDepth> TakeSnapshot()
        {
            // Copied before clearing, so the returned list stays unchanged by later updates.
            var depths = _updatedDepths.ToList();

            _updatedDepths.Clear();

            return depths;
        }
    }
}
