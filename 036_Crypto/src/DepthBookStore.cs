/*
 * Keeps one price-level book per security and turns depth updates into change lists. UpdateDepth
 * feeds levels into the book, and GetDepths drains what changed since the previous call, first
 * reporting each level left untouched in between once with zero volume and then dropping it.
 */
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class DepthBookStore : IDepthProvider {
    private readonly Dictionary<Security, PriceLevelBook> _books = new Dictionary<Security, PriceLevelBook>();

    public DepthBookStore() {
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a security that was never passed to
    /// UpdateDepth.
    /// </summary>
    public ICollection<MarketDepth> GetDepths(Security security) {
        return this._books[security].Flush();
    }

    public void UpdateDepth(Security security, MarketDepth marketDepth) {
        this._books.GetOrAdd(security, _ => new PriceLevelBook()).Apply(marketDepth.Price, marketDepth);
    }

    private sealed class PriceLevelBook {
        private readonly Dictionary<decimal, MarketDepth> _levels = new Dictionary<decimal, MarketDepth>();
        private readonly List<MarketDepth> _changes = new List<MarketDepth>();
        private readonly HashSet<decimal> _stalePrices = new HashSet<decimal>();

        public PriceLevelBook() {
        }

        public void Apply(decimal price, MarketDepth depth) {
            MarketDepth marketDepth = this._levels.TryGetValue(price);
            if (marketDepth != null) {
                // When the side changes at one price, the old level is reported zeroed and then
                // the new one is reported.
                if (marketDepth.Type != depth.Type) {
                    marketDepth.Volume = decimal.Zero;
                    this._changes.Add(marketDepth);
                    this.Store(depth);
                } else {
                    if (marketDepth.Volume != depth.Volume) {
                        this.Store(depth);
                    } else {
                        // An unchanged level reports nothing, but it counts as refreshed, so Flush
                        // keeps it.
                        this._stalePrices.Remove(price);
                    }
                }
            } else
                this.Store(depth);
        }

        public ICollection<MarketDepth> Flush() {
            // Equal counts mean no level was refreshed or added since the last flush, so nothing
            // is purged. For example, with stale {100,101}, an unchanged 100 arrives; this flush
            // then zeroes and drops 101 and marks 100 stale.
            if (this._stalePrices.Count != this._levels.Count) {
                foreach (MarketDepth staleDepth in this._stalePrices.Select(this.GetLevel)) {
                    staleDepth.Volume = decimal.Zero;
                    this._changes.Add(staleDepth);
                    this._levels.Remove(staleDepth.Price);
                }
                this._stalePrices.Clear();

                // Every surviving level starts the next round as stale until an update touches it.
                foreach (KeyValuePair<decimal, MarketDepth> level in this._levels) {
                    this._stalePrices.Add(level.Key);
                }
            }
            ICollection<MarketDepth> result = this._changes.ToArray();
            this._changes.Clear();
            return result;
        }

        private void Store(MarketDepth marketDepth) {
            this._levels[marketDepth.Price] = marketDepth;
            this._changes.Add(marketDepth);
            this._stalePrices.Remove(marketDepth.Price);
        }

        private MarketDepth GetLevel(decimal price) {
            return this._levels[price];
        }
    }
}
