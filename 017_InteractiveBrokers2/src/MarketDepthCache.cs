/*
 * Keeps an order book per security key and turns each depth update message into the MarketDepth
 * level changes it causes. ApplyUpdate finds the book for the key through GetOrAdd and hands it
 * the message. Each book holds bids and asks in sorted dictionaries keyed by position. Levels that
 * leave a position are reported as copies with zero volume, and Reset drops every book so later
 * updates start from empty books.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using BRARIVIA.InteractiveBrokers2;
using Utils.Common.Collections;

internal sealed class MarketDepthCache
{
    private readonly Dictionary<string, SideBook> _books = new();

    public ICollection<MarketDepth> ApplyUpdate(string sec, MarketDepthUpdateMessage msg)
    {
        // A null message is rejected before any book is looked up or created.
        if (msg is null)
            throw new ArgumentNullException(ResourceLoader.ResolveString(1526881991));

        return _books.GetOrAdd(sec).Apply(msg);
    }

    public void Reset()
    {
        _books.Clear();
    }

    private sealed class SideBook
    {
        private readonly SortedDictionary<int, MarketDepth> _asks = new();
        private readonly SortedDictionary<int, MarketDepth> _bids = new();

        public ICollection<MarketDepth> Apply(MarketDepthUpdateMessage msg)
        {
            // Side 1 selects the bids. Every other side value, not only one specific code, falls
            // through to the asks.
            var depth = msg.GetSide() switch
            {
                1 => _bids,
                _ => _asks
            };

            switch (msg.GetOperation())
            {
                // Operations 0 and 1 take the same path: the new level is written over whatever
                // the position held.
                case 0:
                case 1:
                    var marketDepth = CreateLevel(msg);

                    MarketDepth? tempDepth = null;

                    // When the position already held a level at a different price, a zero-volume
                    // copy of the old level is returned ahead of the new one. A same-price update
                    // returns only the new level.
                    if (depth.TryGetValue(msg.GetPosition(), out var oldMarketDepth) && oldMarketDepth.Price != marketDepth.Price)
                        tempDepth = CreateClearedLevel(oldMarketDepth);

                    depth[msg.GetPosition()] = marketDepth;

                    var sign = msg.GetSide() == 1 ? 1 : -1;

                    // Finds the first stored level after the updated position and removes it
                    // unless it still sits behind the new price, so at most one level is dropped.
                    // For bids (sign 1) at new price 100, a next level at 99.5 is kept while one
                    // at 100 or 100.5 is removed. For asks (sign -1) the comparison flips.
                    for (var i = msg.GetPosition() + 1; i < depth.Count; i++)
                    {
                        if (depth.TryGetValue(i, out var tempMarketDepth))
                        {
                            if (tempMarketDepth.Price * sign < marketDepth.Price * sign)
                                break;

                            depth.Remove(i);
                            break;
                        }
                    }

                    return tempDepth is null
                           ? new[] { marketDepth }
                           : new[] { tempDepth, marketDepth };
                case 2:
                    // Operation 2 deletes the position and reports it cleared. A position that
                    // held nothing yields an empty result.
                    var removedValue = depth.TryGetAndRemove(msg.GetPosition());

                    if (removedValue is not null)
                        return new[] { CreateClearedLevel(removedValue) };

                    return Array.Empty<MarketDepth>();
                default:
                    // Any operation code other than 0, 1 or 2 throws.
                    throw new ArgumentOutOfRangeException(ResourceLoader.ResolveString(1526881847), msg.GetOperation(), null);
            }
        }

        private static MarketDepth CreateLevel(MarketDepthUpdateMessage msg)
        {
            // The level is stamped with the current UTC time, not with a time taken from the
            // message.
            var marketDepth = new MarketDepth
            {
                Time = DateTime.UtcNow,
                Type = msg.GetSide().ToDataType(),
                Price = msg.GetPrice().ToDecimal(),
                Volume = (decimal)msg.GetSize()
            };

            return marketDepth;
        }

        /// <summary>
        /// Keeps the old level's time, type and price and sets its volume to 0.
        /// </summary>
        private static MarketDepth CreateClearedLevel(MarketDepth msg)
        {
            var result = new MarketDepth
            {
                Time = msg.Time,
                Type = msg.Type,
                Price = msg.Price,
                Volume = 0
            };

            return result;
        }
    }
}
