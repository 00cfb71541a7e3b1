/*
 * Keeps an order book per security, keyed by price, and turns each full depth snapshot into only
 * the level changes since the last one. GetDepth finds or creates the book, Update converts bids
 * then asks, and PreparePull zeroes levels missing from the snapshot. Each call returns the
 * collected changes as a copy and empties the list.
 */
#nullable enable
using OBVENO.DataFeedsCore;

using GF.Api.Subscriptions.Doms;

using Utils.Common.Collections;

internal sealed class DepthCache
{
    /// <summary>
    /// One book per security, created on first request and kept for the life of the cache.
    /// </summary>
    private readonly Dictionary<Security, SecurityBook> _securityDoms = new();

    public ICollection<MarketDepth> GetDepth(Security security, IDom dom)
    {
        ArgumentNullException.ThrowIfNull(security);
        ArgumentNullException.ThrowIfNull(dom);

        var securityDom = _securityDoms.GetOrAdd(security, static security => new SecurityBook(security));
        return securityDom.Update(dom);
    }

    private sealed class SecurityBook
    {
        private readonly Security _security;
        private readonly SortedDictionary<decimal, MarketDepth> _depths = new();
        private readonly List<MarketDepth> _convertedDepths = new();
        private readonly HashSet<decimal> _prices = new();

        public SecurityBook(Security security) => _security = security;

        public ICollection<MarketDepth> Update(IDom dom)
        {
            var time = dom.LastUpdate;
            // Bids are handled before asks, so a price present on both sides in one snapshot ends
            // up on the ask side.
            Convert(MarketDataType.Bid, time, dom.BidLevels, dom.BidSizes);
            Convert(MarketDataType.Ask, time, dom.AskLevels, dom.AskSizes);
            return PreparePull();
        }

        private void Convert(MarketDataType type, DateTime time, IReadOnlyList<float> levels, IReadOnlyList<uint> sizes)
        {
            for (var i = 0; i < levels.Count; ++i)
            {
                var level = (decimal)levels[i];
                // sizes is read at the same index as levels, so it must hold at least as many
                // entries.
                var size = (decimal)sizes[i];

                Convert(type, time, level, size);
            }
        }

        private void Convert(MarketDataType type, DateTime time, decimal level, decimal size)
        {
            // With bid 100 x5 stored: bid 100 x5 emits nothing, bid 100 x7 emits the new level,
            // and ask 100 x3 emits the old bid at volume 0 and then the ask.
            if (_depths.TryGetValue(level) is { } old)
            {
                if (old.Type != type)
                {
                    old.Volume = 0M;
                    _convertedDepths.Add(old);

                    Update(type, time, level, size);
                }
                else if (old.Volume != size)
                    Update(type, time, level, size);
            }
            else
                Update(type, time, level, size);

            _prices.Add(level);
        }

        private void Update(MarketDataType type, DateTime time, decimal level, decimal size)
        {
            var md = new MarketDepth
            {
                Security = _security,
                Time = time,
                Type = type,
                Price = level,
                Volume = size,
            };

            _depths[level] = md;
            _convertedDepths.Add(md);
        }

        private IList<MarketDepth> PreparePull()
        {
            // An empty snapshot leaves the book unchanged and returns only the pending changes.
            if (_prices.Count == 0)
                return _convertedDepths.CopyAndClear().CastToArray();

            // Levels missing from this snapshot are emitted with volume 0 and removed. ToArray
            // copies them first, so the dictionary is not changed while it is being enumerated.
            foreach (var md in _depths.Where(kv => !_prices.Contains(kv.Key)).Select(static kv => kv.Value).ToArray())
            {
                md.Volume = 0M;
                _depths.Remove(md.Price);
                _convertedDepths.Add(md);
            }

            _prices.Clear();

            return _convertedDepths.CopyAndClear().CastToArray();
        }
    }
}
