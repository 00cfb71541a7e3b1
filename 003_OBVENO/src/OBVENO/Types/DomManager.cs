/*
 * Maintains an order book of bid and ask levels keyed by integer price, plus the best bid and best
 * ask. It reports every change through OnNewDepthData as a list of level updates, where a zero
 * Volume means the level was removed. Full depth arrives through CalculateDepth, which merges
 * updates, drops crossed levels and may derive best prices from the book. Single best-price
 * packets arrive through SetBestBidAsk. Until CalculateDepth has run once, each best price
 * replaces its whole side of the book; after that, best prices only raise BestBidAskUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common;
using Utils.Common.Logging;

namespace OBVENO.Types
{
    public class DomManager : IDomManager
    {
        /// <summary>
        /// The ask comparer orders keys ascending, so the first ask is the lowest price. The bid
        /// comparer orders keys descending, so the first bid is the highest price.
        /// </summary>
        private readonly SortedDictionary<int, OBVENOMarketDepthEventArgs> _askRow = new SortedDictionary<int, OBVENOMarketDepthEventArgs>(DepthComparer.GetDescending());
        private readonly SortedDictionary<int, OBVENOMarketDepthEventArgs> _bidRow = new SortedDictionary<int, OBVENOMarketDepthEventArgs>(DepthComparer.GetAscending());

        private OBVENOMarketDepthEventArgs _bestAsk;
        private OBVENOMarketDepthEventArgs _bestBid;

        /// <summary>
        /// Set by SetBestBidAsk. Once it is true, CalculateDepth stops taking best prices from the
        /// book unless AllowUpdateBestPricesFromDom is on.
        /// </summary>
        private bool _bestPricePacketReceived;
        /// <summary>
        /// Set on the first CalculateDepth call, after which the best-price setters no longer
        /// rewrite the book through NewData.
        /// </summary>
        private bool _externalMarketDepthSourceIsUsed;
        private readonly bool _allowUpdateBestPricesFromDom;
        private decimal _AsksVolume;
        private decimal _bidsVolume;

        private event Action<OBVENOMarketDepthEventArgs> _bestBidAsk;
        private event Action<List<OBVENOMarketDepthEventArgs>> _depth;

        /// <summary>
        /// Initializes new instance on <see cref="DomManager" />.
        /// </summary>
        public DomManager(bool allowUpdateBestPricesFromDom)
        {
            _allowUpdateBestPricesFromDom = allowUpdateBestPricesFromDom;
        }

        public SyncRoot Sync { get; } = new();

        public bool AllowUpdateBestPricesFromDom => _allowUpdateBestPricesFromDom;

        public decimal CumAsksVolume
        {
            get => _AsksVolume;
            set => _AsksVolume = value;
        }

        public decimal CumBidsVolume
        {
            get => _bidsVolume;
            set => _bidsVolume = value;
        }

        public int BestAskPrice => BestAsk?.price ?? 0;

        public int BestBidPrice => BestBid?.price ?? 0;

        public OBVENOMarketDepthEventArgs BestAsk
        {
            get => _bestAsk;
            private set
            {
                // A null is ignored, so an empty ask row in CalculateDepth keeps the previous best
                // ask.
                if (value == null)
                {
                    return;
                }

                // The stored reference is always replaced, but BestBidAskUpdate fires only when
                // price or volume differs. For example, a repeat at 101 with the same volume
                // raises nothing.
                var changed = _bestAsk == null || _bestAsk.price != value.price || _bestAsk.Volume != value.Volume;
                _bestAsk = value;

                if (changed)
                {
                    _bestBidAsk?.Invoke(_bestAsk);
                }

                // Without full depth, this single best level defines the whole ask side.
                if (!_externalMarketDepthSourceIsUsed)
                {
                    NewData(value);
                }
            }
        }

        public OBVENOMarketDepthEventArgs BestBid
        {
            get => _bestBid;
            private set
            {
                if (value == null)
                {
                    return;
                }

                var changed = _bestBid == null || _bestBid.price != value.price || _bestBid.Volume != value.Volume;
                _bestBid = value;

                if (changed)
                {
                    _bestBidAsk?.Invoke(_bestBid);
                }

                if (!_externalMarketDepthSourceIsUsed)
                {
                    NewData(value);
                }
            }
        }

        public List<OBVENOMarketDepthEventArgs> GetBidRow
        {
            get
            {
                lock (Sync)
                {
                    return _bidRow.Values.ToList();
                }
            }
        }

        public List<OBVENOMarketDepthEventArgs> GetAskRow
        {
            get
            {
                lock (Sync)
                {
                    return _askRow.Values.ToList();
                }
            }
        }

        public event Action<OBVENOMarketDepthEventArgs> BestBidAskUpdate
        {
            add => _bestBidAsk += value;
            remove => _bestBidAsk -= value; 
        }

        public event Action<List<OBVENOMarketDepthEventArgs>> OnNewDepthData
        {
            add => _depth += value;
            remove => _depth -= value;
        }

        public void SetBestBidAsk(OBVENOMarketDepthEventArgs value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));    
            }

            _bestPricePacketReceived = true;

            if (value.type == MarketDataType.Ask)
            {
                BestAsk = value;
            }
            else
            {
                BestBid = value;
            }
        }

        public void CalculateDepth(List<OBVENOMarketDepthEventArgs> list)
        {
            // Capacity allows one removal and one insertion per incoming update.
            var result = new List<OBVENOMarketDepthEventArgs>(list.Count * 2);

            try
            {
                _externalMarketDepthSourceIsUsed = true;

                lock (Sync)
                {
                    foreach (var args in list)
                    {
                        var row = _bidRow;
                        var otherRow = _askRow;

                        if (args.type == MarketDataType.Ask)
                        {
                            row = _askRow;
                            otherRow = _bidRow;
                        }
                        // Any level already at this price is removed from both rows, emitting a
                        // zero-volume update and subtracting its volume. An update therefore
                        // replaces a level rather than duplicating it, and a price cannot sit on
                        // both sides.
                        RemoveCrossed(result, row, args.price);
                        RemoveCrossed(result, otherRow, args.price);

                        // A zero volume only deletes the level. A nonzero volume reinserts it, and
                        // Add cannot meet an existing key because the price was just removed.
                        if (args.Volume != decimal.Zero)
                        {
                            if (args.type == MarketDataType.Bid)
                            {
                                CumBidsVolume += args.Volume;
                            }
                            else
                            {
                                CumAsksVolume += args.Volume;
                            }
                            row.Add(args.price, args);
                            result.Add(args);
                        }
                    }

                    // Best prices come from the first level of each row, and these setters raise
                    // BestBidAskUpdate while Sync is still held.
                    if (!_bestPricePacketReceived || AllowUpdateBestPricesFromDom)
                    {
                        BestBid = _bidRow.Values.FirstOrDefault();
                        BestAsk = _askRow.Values.FirstOrDefault();
                    }

                    if (BestBidPrice != 0)
                    {
                        // Removes asks priced at or below the best bid, scanning from the lowest
                        // ask. For example, with a best bid of 100 and asks at 99, 100 and 101,
                        // the asks at 99 and 100 are dropped. A price of 0 means no best price is
                        // known, so the step is skipped.
                        RemoveRowAndFillCrossed(_askRow, i => i <= BestBidPrice, result);
                    }

                    if (BestAskPrice != 0)
                    {
                        // Likewise removes bids at or above the best ask, scanning from the
                        // highest bid.
                        RemoveRowAndFillCrossed(_bidRow, IsHigherThenBestAsk, result);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "Unable to calculate market depth", ex, true);
            }

            // Raised outside the lock, even after a failure, with whatever updates were collected
            // up to that point.
            _depth?.Invoke(result);
        }

        public void Clear()
        {
            lock(Sync)
            {
                _bestAsk = null;
                _bestBid = null;
                _bestPricePacketReceived = false;
                _externalMarketDepthSourceIsUsed = false;
                _bidRow.Clear();
                _askRow.Clear();
            }
        }

        /// <summary>
        /// Rebuilds one side of the book from a single best-price level. Every other level on that
        /// side is reported removed, the row then holds only this level, and the side's cumulative
        /// volume becomes this level's volume. The level itself is appended as the last update.
        /// </summary>
        private void NewData(OBVENOMarketDepthEventArgs args)
        {
            var result = new List<OBVENOMarketDepthEventArgs>();

            lock (Sync)
            {
                if (args.type == MarketDataType.Ask)
                {
                    RemoveRowAndFillCrossed(_askRow, args, result);
                    CumAsksVolume = args.Volume;
                }
                else
                {
                    RemoveRowAndFillCrossed(_bidRow, args, result);
                    CumBidsVolume = args.Volume;
                }
            }

            result.Add(args);

            _depth?.Invoke(result);
        }

        private void RemoveRowAndFillCrossed(SortedDictionary<int, OBVENOMarketDepthEventArgs> row, OBVENOMarketDepthEventArgs args, List<OBVENOMarketDepthEventArgs> result)
        {
            // The level at the new price is not reported removed, because NewData re-sends it with
            // its new volume at the end.
            foreach (var pair in row.Where(i => i.Key != args.price))
            {
                var value = pair.Value;

                var removeArg = new OBVENOMarketDepthEventArgs
                {
                    time = value.time,
                    type = value.type,
                    price = value.price,
                    Volume = 0
                };

                result.Add(removeArg);
            }

            row.Clear();
            row.Add(args.price, args);
        }

        private void RemoveRowAndFillCrossed(SortedDictionary<int, OBVENOMarketDepthEventArgs> row, Func<int, bool> expression, List<OBVENOMarketDepthEventArgs> result)
        {
            // TakeWhile stops at the first key that fails the test, relying on row order so only
            // the crossed end is scanned. ToArray copies the keys before RemoveCrossed changes the
            // dictionary.
            foreach (var value in row.Keys.TakeWhile(expression).ToArray())
            {
                RemoveCrossed(result, row, value);
            }
        }

        private void RemoveCrossed(List<OBVENOMarketDepthEventArgs> result, SortedDictionary<int, OBVENOMarketDepthEventArgs> row, int price)
        {
            // An absent price means there is nothing to remove and nothing to report.
            if (!row.TryGetValue(price, out var value))
            {
                return;
            }

            if (value.type == MarketDataType.Bid)
            {
                CumBidsVolume -= value.Volume;
            }
            else
            {
                CumAsksVolume -= value.Volume;
            }

            row.Remove(price);

            result.Add(new OBVENOMarketDepthEventArgs
            {
                time = value.time,
                type = value.type,
                price = value.price,
                Volume = 0
            });
        }

        private bool IsHigherThenBestAsk(int i)
        {
            return i >= BestAskPrice;
        }

        /// <summary>
        /// Compares ascending when built with true and descending otherwise. GetDescending returns
        /// the instance built with true, and GetAscending the one built with false.
        /// </summary>
        private sealed class DepthComparer : IComparer<int>
        {
            private static readonly DepthComparer _forward = new DepthComparer(true);
            private static readonly DepthComparer _reverse = new DepthComparer(false);

            private readonly bool _ascending;

            private DepthComparer(bool ascending)
            {
                _ascending = ascending;
            }

            public static DepthComparer GetDescending()
            {
                return _forward;
            }

            public static DepthComparer GetAscending()
            {
                return _reverse;
            }

            public int Compare(int x, int y)
            {
                return _ascending ? x.CompareTo(y) : y.CompareTo(x);
            }
        }
    }
}
