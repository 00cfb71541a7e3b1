using System.Collections.Generic;
using System.Linq;

namespace OBVENO.DataFeedsCore.Dom
{
    /// <summary>
    /// Order book of one security built from level changes of any market-depth type.
    /// </summary>
    public class DomManager<T> where T : class, IMarketDepth
    {
        private readonly SortedDictionary<decimal, T> _bids = new SortedDictionary<decimal, T>(DescendingComparer.Instance);
        private readonly SortedDictionary<decimal, T> _asks = new SortedDictionary<decimal, T>();

        protected readonly object SyncRoot = new object();

        public T BestBid
        {
            get
            {
                lock (SyncRoot)
                    return _bids.Values.FirstOrDefault();
            }
        }

        public T BestAsk
        {
            get
            {
                lock (SyncRoot)
                    return _asks.Values.FirstOrDefault();
            }
        }

        /// <summary>All levels of the book, bids from the best, then asks from the best.</summary>
        public IEnumerable<T> All
        {
            get
            {
                lock (SyncRoot)
                    return _bids.Values.Concat(_asks.Values).ToArray();
            }
        }

        /// <summary>
        /// Applies the levels (a volume of zero removes one) and returns those that changed the book.
        /// </summary>
        public virtual IReadOnlyCollection<T> Update(IEnumerable<T> depths)
        {
            var changes = new List<T>();

            lock (SyncRoot)
            {
                foreach (var depth in depths)
                {
                    if (Apply(depth))
                        changes.Add(depth);
                }
            }

            return changes;
        }

        public virtual void Clear()
        {
            lock (SyncRoot)
            {
                _bids.Clear();
                _asks.Clear();
            }
        }

        /// <summary>The levels of one side from the best, at most <paramref name="count"/>.</summary>
        protected IEnumerable<T> Top(bool bids, int count)
        {
            var side = bids ? _bids : _asks;
            return count > 0 ? side.Values.Take(count) : side.Values;
        }

        private bool Apply(T depth)
        {
            var side = depth.Type == (int)MarketDataType.Bid ? _bids : _asks;
            var exists = side.TryGetValue(depth.Price, out var level);

            if (depth.Volume == 0)
                return exists && side.Remove(depth.Price);

            if (exists && level.Volume == depth.Volume)
                return false;

            side[depth.Price] = (T)depth.Clone();
            return true;
        }
    }

    /// <summary>
    /// Order book that passes on only what changes within the best <see cref="DepthLevelsCount"/>
    /// levels of each side: a level that leaves them goes out with a volume of zero, one that enters
    /// them goes out as it is.
    /// </summary>
    public class LimitDomManager<T> : DomManager<T> where T : class, IMarketDepth
    {
        /// <summary>Levels per side passed on; zero or less for all.</summary>
        public int DepthLevelsCount { get; set; }

        public override IReadOnlyCollection<T> Update(IEnumerable<T> depths)
        {
            lock (SyncRoot)
            {
                var before = Visible();
                base.Update(depths);
                var after = Visible();

                var changes = new List<T>();

                foreach (var pair in before)
                {
                    if (after.ContainsKey(pair.Key))
                        continue;

                    var removed = (T)pair.Value.Clone();
                    removed.Volume = 0;
                    changes.Add(removed);
                }

                foreach (var pair in after)
                {
                    if (!before.TryGetValue(pair.Key, out var old) || old.Volume != pair.Value.Volume)
                        changes.Add((T)pair.Value.Clone());
                }

                return changes;
            }
        }

        private Dictionary<(int, decimal), T> Visible()
        {
            var visible = new Dictionary<(int, decimal), T>();

            foreach (var level in Top(true, DepthLevelsCount).Concat(Top(false, DepthLevelsCount)))
                visible[(level.Type, level.Price)] = (T)level.Clone();

            return visible;
        }
    }
}
