/*
 * Keeps an order book for each security and turns incoming book messages into MarketDepth rows.
 * The public Update method routes each message by its action. A Partial message rebuilds the
 * security's book and returns every level. Update, Delete and Insert messages change the stored
 * book and return only the levels they touched. All of these share the _depth map, so a Partial
 * has to arrive before incremental messages have any effect. Rows whose symbol differs from the
 * security's code are ignored.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Bitmex.WebSocket.Common;
using Utils.Common.Collections;

namespace BRARIVIA.Bitmex.WebSocket.V1.Book
{
    internal class DepthBuilder
    {
        /// <summary>
        /// Outer key is the security code, and the inner map holds that book's levels by level Id.
        /// A Partial replaces the inner map; the other actions mutate it in place.
        /// </summary>
        private readonly Dictionary<string, Dictionary<long, Depth>> _depth = new Dictionary<string, Dictionary<long, Depth>>();

        /// <summary>
        /// Yields each symbol in the message once, so a caller can tell which securities the
        /// message concerns.
        /// </summary>
        public IEnumerable<string> MessageSymbols(Update update) =>
            update.Data.Select(d => d.Symbol).Distinct();

        /// <summary>
        /// Create MarketDepth items for the security from the update
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ICollection<MarketDepth> Update(Update update, Security security, DateTime time)
        {
            // Partial carries a full book and is handled as a snapshot. The other three actions
            // are incremental changes to a book that already exists.
            switch (update.Action)
            {
                case OperationActions.Partial:
                    return Snapshot(update.Data, security, time);

                case OperationActions.Update:
                case OperationActions.Delete:
                case OperationActions.Insert:
                    return Update(update.Data, update.Action, security, time);
            }

            throw new ArgumentOutOfRangeException(nameof(update.Action), update.Action, null);
        }

        private ICollection<MarketDepth> Snapshot(Data[] data, Security security, DateTime time)
        {
            // The whole previous book for this code is discarded. ToDictionary throws
            // ArgumentException if two matching rows share an Id.
            _depth[security.Code] = data
                .Where(d => d.Symbol == security.Code)
                .Select(Depth.Parse)
                .ToDictionary(k => k.Id);

            return Depth.ToMarketDepth(_depth[security.Code].Values, security, time);
        }

        private ICollection<MarketDepth> Update(Data[] data, OperationActions action, Security security, DateTime time)
        {
            // If no Partial has been stored for this code yet, incremental messages are dropped
            // and produce no rows.
            if (!_depth.TryGetValue(security.Code, out var depthData) || depthData == null)
                return Array.Empty<MarketDepth>();

            var group = data.Where(d => d.Symbol == security.Code);

            switch (action)
            {
                case OperationActions.Update:
                    return Depth.ToMarketDepth(UpdateData(group, depthData), security, time);

                case OperationActions.Delete:
                    return Depth.ToMarketDepth(DeleteData(group, depthData), security, time);

                case OperationActions.Insert:
                    return Depth.ToMarketDepth(InsertData(group, depthData), security, time);

                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }

        /// <summary>
        /// Runs lazily, so the dictionary writes happen only when ToMarketDepth enumerates the
        /// result. The indexer set means an Id already in the book is overwritten rather than
        /// rejected.
        /// </summary>
        private static IEnumerable<Depth> InsertData(
            IEnumerable<Data> group,
            Dictionary<long, Depth> depthData) => group
                .Select(Depth.Parse)
                .Select(toInsertData => depthData[toInsertData.Id] = toInsertData);

        private static IEnumerable<Depth> UpdateData(IEnumerable<Data> group, Dictionary<long, Depth> depthData)
        {
            foreach (var data in group)
            {
                // Ids not in the book are skipped silently. Only Amount changes, so the stored
                // level keeps its price and side. Because Depth is a class, the change lands in
                // the stored entry itself.
                if (depthData.TryGetValue(data.Id, out var toUpdate))
                {
                    toUpdate.Amount = data.Size;

                    yield return toUpdate; // Success update
                }
            }
        }

        private static IEnumerable<Depth> DeleteData(IEnumerable<Data> group, Dictionary<long, Depth> depthData)
        {
            var idsToRemove = group.Select(g => g.Id).ToList();

            foreach (var toRemove in idsToRemove)
            {
                if (depthData.TryGetAndRemove(toRemove) is not { } deleted)
                    continue;

                // A deleted level is still reported, with zero volume, so consumers can clear that
                // price.
                deleted.Amount = 0;
                yield return deleted;
            }
        }

        private sealed class Depth
        {
            public long Id { get; private set; }
            public decimal Price { get; private set; }

            public OrderDirections Direction { get; private set; }
            public decimal Amount { get; set; }

            /// <summary>
            /// Side is parsed ignoring case, so "buy" becomes Buy. Text that doesn't parse falls
            /// back to default(OrderDirections).
            /// </summary>
            public static Depth Parse(Data data) => new Depth
            {
                Amount = data.Size,
                Price = data.Price,
                Direction = Enum.TryParse<OrderDirections>(data.Side, true, out var result) ? result : default,
                Id = data.Id,
            };

            /// <summary>
            /// Only Buy maps to Bid; every other direction, including the parse fallback, maps to
            /// Ask. ToList forces any pending lazy insert, update or delete.
            /// </summary>
            public static ICollection<MarketDepth> ToMarketDepth(
                IEnumerable<Depth> data,
                Security sec,
                DateTime time) =>
                    data.Select(d => new MarketDepth
                    {
                        Security = sec,
                        Type = d.Direction == OrderDirections.Buy ? MarketDataType.Bid : MarketDataType.Ask,
                        Time = time,
                        Price = d.Price,
                        Volume = d.Amount,
                    })
                    .ToList();
        }

        internal sealed class Transport<T>
        {
            public string Symbol { get; set; }
            public ICollection<T> Data { get; set; }
        }
    }
}
