// ReSharper disable WithExpressionModifiesAllProperties

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

/// <summary>
/// Order-level book per security. ApplyUpdate records each entry id's changes into added and
/// removed lists, FlushChanges passes those diffs to the handlers, and Subscribe sends the current
/// entries as a snapshot. A removed entry is signalled by setting its Volume to zero.
/// </summary>
internal sealed class DepthAggregator
{
    /// <summary>
    /// Replaced only through the compare-and-swap loops below, so handlers can be added or removed
    /// from other threads without a lock.
    /// </summary>
    private Action<string, ICollection<MarketDepth>> _applyCallback;

    private readonly Dictionary<string, SymbolBook> _securityMarketDataBySecurityCode = new();

    /// <summary>
    /// Securities touched since the last ClearChangedSymbols. FlushChanges walks this set but does
    /// not empty it, so ClearChangedSymbols must follow each flush or the same securities are
    /// visited again.
    /// </summary>
    private readonly HashSet<string> _markedUpdatedSecurityCodes = new();
    /// <summary>
    /// Securities for which Subscribe was called; only these get their diffs sent, and the others
    /// get an empty collection.
    /// </summary>
    private readonly HashSet<string> _markedResetSecurityCodes = new();

    public void AddUpdateHandler(Action<string, ICollection<MarketDepth>> callback)
    {
        var observer = this._applyCallback;

        // Combine builds a new delegate. If another thread swapped the field after it was read,
        // CompareExchange returns that newer value and the loop retries with it.
        while (true)
        {
            var prev = observer;

            var action = (Action<string, ICollection<MarketDepth>>)Delegate.Combine(prev, callback);

            observer = Interlocked.CompareExchange(ref this._applyCallback, action, prev);

            if (observer == prev)
            {
                break;
            }
        }
    }

    public void RemoveUpdateHandler(Action<string, ICollection<MarketDepth>> callback)
    {
        var observer = this._applyCallback;

        while (true)
        {
            var prev = observer;

            // Removing a handler that is not registered leaves the list unchanged. Removing the
            // last one yields null, which the ?.Invoke calls treat as having no handlers.
            var action = (Action<string, ICollection<MarketDepth>>)Delegate.Remove(prev, callback);

            observer = Interlocked.CompareExchange(ref this._applyCallback, action, prev);

            if (observer == prev)
            {
                break;
            }
        }
    }

    public void ClearChangedSymbols() => this._markedUpdatedSecurityCodes.Clear();

    public void FlushChanges()
    {
        foreach (var securityCode in this._markedUpdatedSecurityCodes)
        {
            var marketDataBindData = new List<MarketDepth>();

            // A marked security always has a book, because only ApplyUpdate (which creates it) and
            // RemoveLevelsBelow (which walks existing books) mark securities.
            var marketDataDiffBindData = 
                this._securityMarketDataBySecurityCode[securityCode];

            // Removed entries go first, so a consumer applying the list in order zeroes an old
            // entry before its replacement arrives.
            if (this._markedResetSecurityCodes.Contains(securityCode) == true)
            {
                marketDataBindData.AddRange(marketDataDiffBindData.GetRemovedEntries());
                marketDataBindData.AddRange(marketDataDiffBindData.GetAddedEntries());
            }

            // AddRange has already copied the entries, so clearing the lists leaves the handler's
            // collection intact.
            marketDataDiffBindData.GetRemovedEntries().Clear();
            marketDataDiffBindData.GetAddedEntries().Clear();

            this._applyCallback?.Invoke(securityCode, marketDataBindData);
        }
    }

    public void Subscribe(string securityCode)
    {
        // The security is marked before the lookup, so one with no book yet still gets diffs once
        // updates arrive.
        this._markedResetSecurityCodes.Add(securityCode);

        var securityMarketData = 
            this._securityMarketDataBySecurityCode.TryGetValue(securityCode);

        if (securityMarketData is null)
        {
            return;
        }

        var marketDataBindData = securityMarketData.GetOrders()
            .Select(x => x.Value)
            .Cast<MarketDepth>()
            .ToList();

        if (marketDataBindData.Count != 0)
        {
            this._applyCallback?.Invoke(securityCode, marketDataBindData);
        }
    }

    /// <summary>
    /// Drops each entry whose stored revision (the logRevision given to ApplyUpdate) is below
    /// revision. With revision 100, an entry from 95 is zeroed and queued as removed, and one from
    /// 120 stays. Every security is marked, even if nothing is dropped.
    /// </summary>
    public void RemoveLevelsBelow(long revision)
    {
        var applyActionFilterMarketStates =
            () =>
            {
                foreach (var (key, value) in this._securityMarketDataBySecurityCode.ToList())
                {
                    var rawData = value.GetOrders();
                    var removedData = value.GetRemovedEntries();

                    this._markedUpdatedSecurityCodes.Add(key);

                    var filteredRecords = rawData.Where(x => x.Value.GetOrderId() < revision);

                    // ToList copies the matches, because removing from the dictionary while the
                    // Where query enumerates it would throw.
                    foreach (var item in filteredRecords.ToList())
                    {
                        rawData.Remove(item.Key);
                        item.Value.Volume = decimal.Zero;
                        removedData.Add(item.Value);
                    }
                }
            };

        applyActionFilterMarketStates();
    }

    /// <summary>
    /// Action 0 with a non-zero price and capacity adds or replaces the entry at marketDataEntryId.
    /// Any other action, or a zero price or capacity, deletes it.
    /// </summary>
    public void ApplyUpdate(string securityCode, long marketDataEntryId, long action, long logRevision, DateTime time, decimal price, decimal capacity, MarketDataType marketDataType)
    {
        SymbolBook securityMarketData = 
            this._securityMarketDataBySecurityCode.GetOrAdd(securityCode, _ => new SymbolBook());

        if (action == 0L && price != decimal.Zero && capacity != decimal.Zero)
        {
            var existMarketData =
                securityMarketData.GetOrders().TryGetValue(marketDataEntryId);

                // The old entry is reported as removed only when its type or price changes. With
                // the same type and price, the new entry just takes its place.
                if (existMarketData is not null && (existMarketData.Type != marketDataType || existMarketData.Price != price))
                {
                    existMarketData.Volume = decimal.Zero;

                    securityMarketData.GetRemovedEntries().Add(existMarketData);
                }

            var marketDepth = new OrderDepthEntry(logRevision)
            {
                Time = time,
                Price = price,
                Volume = capacity,
                Type = marketDataType
            };

            securityMarketData.GetAddedEntries().Add(marketDepth);
        
            securityMarketData.GetOrders()[marketDataEntryId] = marketDepth;
        }
        else
        {
            var existMarketData = securityMarketData.GetOrders().TryGetValue(marketDataEntryId);
        
            if (existMarketData is not null)
            {
                existMarketData.Volume = decimal.Zero;
                securityMarketData.GetRemovedEntries().Add(existMarketData);
            }

            securityMarketData.GetOrders().Remove(marketDataEntryId);
        }

        this._markedUpdatedSecurityCodes.Add(securityCode);
    }

    /// <summary>
    /// Remembers the log revision it was created with, and GetOrderId returns it.
    /// </summary>
    private sealed class OrderDepthEntry(long rptSeq) : MarketDepth
    {
        private readonly long _revision = rptSeq;

        public long GetOrderId() => this._revision;
        public override string ToString() => $"{base.Type}, {base.Price}, {base.Volume}";
    }

    /// <summary>
    /// Per-security state: live entries by id, plus the added and removed lists waiting for
    /// FlushChanges. The getters return the live collections, not copies.
    /// </summary>
    private sealed class SymbolBook
    {
        private readonly Dictionary<long, OrderDepthEntry> _marketDataById = new();
        private readonly List<MarketDepth> _marketDataAdded = [];
        private readonly List<MarketDepth> _marketDataRemoved = [];
    
        public Dictionary<long, OrderDepthEntry> GetOrders() => this._marketDataById;
        public List<MarketDepth> GetAddedEntries() => this._marketDataAdded;
        public List<MarketDepth> GetRemovedEntries() => this._marketDataRemoved;
    }
}

/// <summary>
/// Price-level book per security. Each update replaces the level at its price, and a level not
/// refreshed between two flushes is dropped as stale. New levels and zero-volume removed ones are
/// queued in one diff list.
/// </summary>
internal sealed class PriceDepthAggregator
{
    private Action<string, ICollection<MarketDepth>> _applyCallback;

    private readonly Dictionary<string, PriceBook> _securityMarketDataBySecurityCode = [];

    private readonly HashSet<string> _markedUpdatedSecurityCodes = new();
    private readonly HashSet<string> _markedResetSecurityCodes = new();

    public void AddUpdateHandler(Action<string, ICollection<MarketDepth>> callback)
    {
        var observer = this._applyCallback;

        while (true)
        {
            var prev = observer;

            var action = (Action<string, ICollection<MarketDepth>>)Delegate.Combine(prev, callback);

            observer = Interlocked.CompareExchange(ref this._applyCallback, action, prev);

            if (observer == prev)
            {
                break;
            }
        }
    }

    public void RemoveUpdateHandler(Action<string, ICollection<MarketDepth>> callback)
    {
        var observer = this._applyCallback;

        while (true)
        {
            var prev = observer;

            var action = (Action<string, ICollection<MarketDepth>>)Delegate.Remove(prev, callback);

            observer = Interlocked.CompareExchange(ref this._applyCallback, action, prev);

            if (observer == prev)
            {
                break;
            }
        }
    }

    public void ClearChangedSymbols() => this._markedUpdatedSecurityCodes.Clear();

    public void FlushChanges()
    {
        foreach (var securityCode in this._markedUpdatedSecurityCodes)
        {
            var marketDataBindData = new List<MarketDepth>();

            var marketDataDiffBindData =
                this._securityMarketDataBySecurityCode[securityCode];

            // Stale levels are dropped first so their zero-volume entries join this flush's diff.
            marketDataDiffBindData.RemoveStalePrices();

            if (this._markedResetSecurityCodes.Contains(securityCode) == true)
            {
                // GetRemovedLevels returns the whole diff list in queue order, with new or changed
                // levels as well as zeroed ones.
                marketDataBindData.AddRange(marketDataDiffBindData.GetRemovedLevels());
            }

            marketDataDiffBindData.ClearRemovedLevels();

            this._applyCallback?.Invoke(securityCode, marketDataBindData);
        }
    }

    public void Subscribe(string securityCode)
    {
        this._markedResetSecurityCodes.Add(securityCode);

        if (this._securityMarketDataBySecurityCode.TryGetValue(securityCode) is not { } securityMarketData)
        {
            return;
        }

        // GetLevels returns an array copy, so handlers do not see later changes to the book.
        var marketDataBindData = securityMarketData.GetLevels();

        if (marketDataBindData.Count != 0)
        {
            this._applyCallback?.Invoke(securityCode, marketDataBindData);
        }
    }

    public void RemoveLevelsBelow(long rptSeq)
    {
        foreach (var item in this._securityMarketDataBySecurityCode.ToList())
        {
            var statisticsData = item.Value;

            this._markedUpdatedSecurityCodes.Add(item.Key);

            statisticsData.RemoveLevelsBelow(rptSeq);
        }
    }

    public void ApplyUpdate(string securityCode, long marketDataEntryId, long action, long logRevision, DateTime time, decimal price, decimal capacity, MarketDataType marketDataType)
    {
        // Levels are keyed by price alone, whatever the entry id or action.
        var securityMarketData = this._securityMarketDataBySecurityCode.GetOrAdd(securityCode, _ => new PriceBook());

        securityMarketData.UpdateLevel(price, new PriceDepthEntry(logRevision)
        {
            Time = time,
            Price = price,
            Volume = capacity,
            Type = marketDataType,
        });

        this._markedUpdatedSecurityCodes.Add(securityCode);
    }

    private sealed class PriceDepthEntry(long rptSeq) : MarketDepth
    {
        private readonly long _revision = rptSeq;

        public long GetOrderId() => this._revision;
        public override string ToString() => $"{base.Type}, {base.Price}, {base.Volume}";
    }

    /// <summary>
    /// _noUpdatedMarketDataPrices holds active prices not refreshed since the last
    /// RemoveStalePrices. It stays a subset of the active keys, because every path that drops a
    /// level also drops its price from it.
    /// </summary>
    private sealed class PriceBook
    {
        private readonly Dictionary<decimal, PriceDepthEntry> _activeMarketDataByPrice = [];
        private readonly List<MarketDepth> _updatedMarketDataBindDiffById = [];
        private readonly HashSet<decimal> _noUpdatedMarketDataPrices = [];

        /// <summary>
        /// Same type and volume only marks the price as refreshed: the stored entry keeps its older
        /// revision and nothing is queued. A type change queues the old entry at zero volume before
        /// the new one.
        /// </summary>
        public void UpdateLevel(decimal price, PriceDepthEntry depthRecord)
        {
            if (this._activeMarketDataByPrice.TryGetValue(price) is { } depthRecordFromStorage)
            {
                if (depthRecordFromStorage.Type != depthRecord.Type)
                {
                    depthRecordFromStorage.Volume = decimal.Zero;

                    this._updatedMarketDataBindDiffById.Add(depthRecordFromStorage);

                    this.AddRecord(depthRecord);

                    return;
                }

                if (depthRecordFromStorage.Volume != depthRecord.Volume)
                {
                    this.AddRecord(depthRecord);

                    return;
                }

                this._noUpdatedMarketDataPrices.Remove(price);
            }
            else
            {
                this.AddRecord(depthRecord);
            }
        }

        public IEnumerable<MarketDepth> GetRemovedLevels() => this._updatedMarketDataBindDiffById;

        public ICollection<MarketDepth> GetLevels() =>
            this._activeMarketDataByPrice
                .Select(x => x.Value)
                .ToArray();

        /// <summary>
        /// Because the stale set is a subset of the active prices, equal counts mean nothing was
        /// refreshed since the last call, and the book is kept whole. Example: levels 10, 11 and 12
        /// after a flush, then only 11 is updated. The stale set is {10, 12}, a count of 2 against
        /// 3, so 10 and 12 are zeroed, queued and removed, and the set is refilled with {11}.
        /// </summary>
        public void RemoveStalePrices()
        {
            if (this._noUpdatedMarketDataPrices.Count == this._activeMarketDataByPrice.Count)
            {
                return;
            }

            foreach (var price in this._noUpdatedMarketDataPrices)
            {
                var activeMarketData = this._activeMarketDataByPrice[price];

                // Normalize volume
                activeMarketData.Volume = decimal.Zero;

                this._updatedMarketDataBindDiffById.Add(activeMarketData);

                this._activeMarketDataByPrice.Remove(activeMarketData.Price);
            }

            this._noUpdatedMarketDataPrices.Clear();

            // Each remaining level starts the next cycle as stale and must be updated again to
            // survive.
            foreach (var item in this._activeMarketDataByPrice)
            {
                this._noUpdatedMarketDataPrices.Add(item.Key);
            }
        }

        public void ClearRemovedLevels() => this._updatedMarketDataBindDiffById.Clear();

        public void RemoveLevelsBelow(long rptSeq)
        {
            // ToArray copies the matches because the dictionary is changed inside the loop. Each
            // price also leaves the stale set, so RemoveStalePrices never looks it up.
            foreach (var item in this._activeMarketDataByPrice.Where(x => x.Value.GetOrderId() < rptSeq).ToArray())
            {
                this._activeMarketDataByPrice.Remove(item.Key);
                
                this._noUpdatedMarketDataPrices.Remove(item.Key);

                // Normalize volume
                item.Value.Volume = decimal.Zero;

                this._updatedMarketDataBindDiffById.Add(item.Value);
            }
        }

        /// <summary>
        /// Stores or replaces the level, queues it as a diff and marks its price as refreshed.
        /// </summary>
        private void AddRecord(PriceDepthEntry depthRecord)
        {
            this._activeMarketDataByPrice[depthRecord.Price] = depthRecord;
            
            this._updatedMarketDataBindDiffById.Add(depthRecord);

            this._noUpdatedMarketDataPrices.Remove(depthRecord.Price);
        }
    }
}
