/*
 * Relays market data for one security at a time. Numbered updates build a per-security price-level
 * book, and updates with sequence -1 go straight to level-one subscribers. Book changes pile up in
 * PriceLevelBook until Disconnect zeroes the levels not seen in the batch, publishes the batch to
 * depth subscribers and clears it. Connect forgets the active security, so the next update may
 * name a different one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class MarketDepthRelay : IMarketDataFeed
{
    private readonly Dictionary<Security, PriceLevelBook> _depthState = new();
    private Security _activeSecurity;
    private Action<Security, ICollection<MarketDepth>> _depthChanged;
    private Action<Security, MarketDataType, DateTime, decimal, decimal> _quoteChanged;

    #region IMplementation

    public void Connect() => _activeSecurity = null;

    public void RaiseMarketDataUpdate(Security security, DateTime time, int sequence, decimal price, decimal volume,
        MarketDataType type, bool? rptunch, string symbol)
    {
        // Once a security has been seen, an update for any other security throws until Connect
        // resets it.
        if (_activeSecurity is not null && _activeSecurity != security)
            throw new Exception(Strings.OrderBook_only_one_security_allow);

        _activeSecurity = security;
        var state = _depthState.GetOrAdd(_activeSecurity, _ => new PriceLevelBook());
        if (sequence != -1)
        {
            var depth = new MarketDepth { Security = security, Time = time, Price = price, Volume = volume, Type = type };
            state.UpdateLevel(price, depth);
        }
        else
            _quoteChanged?.Invoke(security, type, time, price, volume);
    }
    
    #endregion

    /// <summary>
    /// Keeps one security's levels keyed by price, along with the changed entries and the set of
    /// prices touched since the last ClearChanges.
    /// </summary>
    private sealed class PriceLevelBook
    {
        private readonly SortedDictionary<decimal, MarketDepth> _internalDepth = new SortedDictionary<decimal, MarketDepth>();
        private readonly List<MarketDepth> _changedDepth = new List<MarketDepth>();
        private readonly HashSet<decimal> _updatedDepth = new HashSet<decimal>();
        private void AddDepth(MarketDepth depth)
        {
            _internalDepth[depth.Price] = depth;

            _changedDepth.Add(depth);

            _updatedDepth.Add(depth.Price);
        }

        public void UpdateLevel(decimal price, MarketDepth depth)
        {
            var existingDepth = _internalDepth.TryGetValue(price);
            if (existingDepth is not null)
            {
                // A side change at the same price is reported as two entries: a bid at 100 with
                // volume 5 followed by an ask at 100 with volume 3 yields the old bid zeroed, then
                // the new ask.
                if (existingDepth.Type != depth.Type)
                {
                    existingDepth.Volume = 0m;
                    _changedDepth.Add(existingDepth);

                    AddDepth(depth);
                }
                else if (existingDepth.Volume != depth.Volume)
                    AddDepth(depth);
                else
                    _updatedDepth.Add(price);
            }
            else
                AddDepth(depth);
        }

        public IList<MarketDepth> TakeChanges()
        {
            // With no price touched in this batch, no level is removed, so an empty batch never
            // wipes the book.
            if (_updatedDepth.Count <= 0)
                return _changedDepth;

            // Untouched levels count as gone: with levels 100, 101 and 102 and only 101 touched,
            // 100 and 102 are reported with volume 0 and removed. ToArray is needed because the
            // dictionary changes inside the loop.
            var toRemove = _internalDepth.Where(kvp => !_updatedDepth.Contains(kvp.Key))
                .Select(kvp => kvp.Value)
                .ToArray();

            foreach (var d in toRemove)
            {
                d.Volume = 0m;

                _internalDepth.Remove(d.Price);

                _changedDepth.Add(d);
            }

            return _changedDepth;
        }

        /// <summary>
        /// Must follow each TakeChanges, or the same entries would be published again.
        /// </summary>
        public void ClearChanges()
        {
            _changedDepth.Clear();
            _updatedDepth.Clear();
        }
    }

    public void SubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler) => _depthChanged += handler;

    public void UnsubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler) => _depthChanged -= handler;

    public void SubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler) => _quoteChanged += handler;

    public void UnsubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler) =>
        _quoteChanged -= handler;

    public void Disconnect()
    {
        if (_activeSecurity is null)
            return;

        var data = _depthState[_activeSecurity];
        var depth = data.TakeChanges();

        // With no changes, the batch state is reset and nothing is published.
        if (depth.Count == 0)
        {
            data.ClearChanges();
            return;
        }

        // The cast works because TakeChanges returns its internal List. Subscribers get that list
        // itself, and it is cleared as soon as they return.
        _depthChanged?.Invoke(_activeSecurity, (ICollection<MarketDepth>)depth);

        data.ClearChanges();
    }
}
