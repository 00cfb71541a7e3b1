using System;
using System.Collections.Generic;

namespace OBVENO.DataFeedsCore.Dom
{
    /// <summary>Orders the price levels of an order-book side from the best one.</summary>
    internal sealed class DescendingComparer : IComparer<decimal>
    {
        public static readonly DescendingComparer Instance = new DescendingComparer();

        public int Compare(decimal x, decimal y) => y.CompareTo(x);
    }

    /// <summary>
    /// Keeps the order books of a connector, one per security, from the level changes the server
    /// sends, and tells which changes were real and whether the best bid or ask moved.
    /// </summary>
    public class DomBuilder
    {
        private readonly Dictionary<string, Book> _books = new Dictionary<string, Book>();

        /// <summary>Starts a batch of changes to the book of <paramref name="securityId"/>.</summary>
        public DomChangesTracker BeginChanges(string securityId)
        {
            Book book;

            lock (_books)
            {
                if (!_books.TryGetValue(securityId, out book))
                    _books[securityId] = book = new Book();
            }

            return new DomChangesTracker(book);
        }

        /// <summary>Forgets all books.</summary>
        public void Clear()
        {
            lock (_books)
                _books.Clear();
        }

        /// <summary>Forgets the book of <paramref name="securityId"/>.</summary>
        public void Clear(string securityId)
        {
            lock (_books)
                _books.Remove(securityId);
        }

        internal sealed class Book
        {
            public readonly SortedDictionary<decimal, MarketDepth> Bids = new SortedDictionary<decimal, MarketDepth>(DescendingComparer.Instance);
            public readonly SortedDictionary<decimal, MarketDepth> Asks = new SortedDictionary<decimal, MarketDepth>();

            public MarketDepth Best(SortedDictionary<decimal, MarketDepth> side)
            {
                foreach (var level in side.Values)
                    return level;

                return null;
            }
        }

        /// <summary>
        /// One batch of changes to one book: <see cref="TrackChange"/> applies a level,
        /// <see cref="GetChanges"/> gives the levels that changed the book, and
        /// <see cref="NewBestBid"/>/<see cref="NewBestAsk"/> the best levels where they moved.
        /// </summary>
        public sealed class DomChangesTracker
        {
            private readonly Book _book;
            private readonly MarketDepth _oldBestBid;
            private readonly MarketDepth _oldBestAsk;
            private readonly Dictionary<(MarketDataType, decimal), MarketDepth> _changes = new Dictionary<(MarketDataType, decimal), MarketDepth>();

            internal DomChangesTracker(Book book)
            {
                _book = book;

                lock (book)
                {
                    _oldBestBid = Copy(book.Best(book.Bids));
                    _oldBestAsk = Copy(book.Best(book.Asks));
                }
            }

            /// <summary>
            /// Applies a level: a volume of zero removes it. A level equal to the book's is no
            /// change.
            /// </summary>
            public void TrackChange(MarketDepth depth)
            {
                lock (_book)
                {
                    var side = depth.Type == MarketDataType.Bid ? _book.Bids : _book.Asks;
                    var exists = side.TryGetValue(depth.Price, out var level);

                    if (depth.Volume == 0)
                    {
                        if (!exists)
                            return;

                        side.Remove(depth.Price);
                    }
                    else
                    {
                        if (exists && level.Volume == depth.Volume && level.OrdersCount == depth.OrdersCount)
                            return;

                        side[depth.Price] = Copy(depth);
                    }

                    _changes[(depth.Type, depth.Price)] = depth;
                }
            }

            /// <summary>The levels of the batch that changed the book, the last of each price.</summary>
            public List<MarketDepth> GetChanges()
            {
                lock (_book)
                    return new List<MarketDepth>(_changes.Values);
            }

            /// <summary>The best bid where the batch moved it (volume zero: the side is empty); else null.</summary>
            public MarketDepth NewBestBid => GetNewBest(_book.Bids, _oldBestBid, MarketDataType.Bid);

            /// <summary>The best ask where the batch moved it (volume zero: the side is empty); else null.</summary>
            public MarketDepth NewBestAsk => GetNewBest(_book.Asks, _oldBestAsk, MarketDataType.Ask);

            private MarketDepth GetNewBest(SortedDictionary<decimal, MarketDepth> side, MarketDepth oldBest, MarketDataType type)
            {
                MarketDepth best;

                lock (_book)
                    best = _book.Best(side);

                if (best == null)
                {
                    if (oldBest == null)
                        return null;

                    return new MarketDepth
                    {
                        Type = type,
                        Price = oldBest.Price,
                        Volume = 0,
                        Time = DateTime.UtcNow,
                    };
                }

                if (oldBest != null && oldBest.Price == best.Price && oldBest.Volume == best.Volume)
                    return null;

                return Copy(best);
            }

            private static MarketDepth Copy(MarketDepth depth)
            {
                if (depth == null)
                    return null;

                return new MarketDepth
                {
                    Security = depth.Security,
                    Time = depth.Time,
                    Type = depth.Type,
                    Price = depth.Price,
                    Volume = depth.Volume,
                    OrdersCount = depth.OrdersCount,
                    ECN = depth.ECN,
                };
            }
        }
    }
}
