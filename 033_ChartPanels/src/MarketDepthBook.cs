/*
 * Keeps an in-memory order book of bid and ask price levels, built from batches of market-depth
 * updates. ApplyUpdates does all the writing to the level lists. Holding locks on both lists, it
 * replaces levels by price and recomputes counts, totals, extremes and the best bid and ask. It
 * then drops crossed levels and, once a depth limit has been latched, trims the far ends of each
 * side. The BestBid and BestAsk setters notify handlers registered through AddUpdateHandler when
 * the best level's price or volume changes. Readers get copies through the snapshot methods, each
 * of which locks a single list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVENO.Types;
using Utils.Common;
using Utils.Common.Logging;

public sealed class MarketDepthBook
{
    /// <summary>
    /// Multicast delegate changed only through the compare-and-swap loops below, so registrations
    /// made at the same time don't overwrite each other.
    /// </summary>
    private Action<OBVENOMarketDepthEventArgs> updateHandlers;

    private OBVENOMarketDepthEventArgs bestAsk;

    private OBVENOMarketDepthEventArgs bestBid;

    /// <summary>
    /// Ask level with the greatest price from the last ApplyUpdates pass; it keeps its previous
    /// value when that pass finds no asks.
    /// </summary>
    public OBVENOMarketDepthEventArgs HighestAsk;

    /// <summary>
    /// Bid level with the smallest nonzero price from the last pass; it is left unchanged when the
    /// bid list is empty.
    /// </summary>
    public OBVENOMarketDepthEventArgs LowestBid;

    public decimal TotalAskVolume;

    public decimal TotalBidVolume;

    public int AskCount;

    public int BidCount;

    /// <summary>
    /// Largest single-level volume across both sides; it is one before any update and is recomputed
    /// on every ApplyUpdates call.
    /// </summary>
    public decimal MaxVolume = decimal.One;

    private readonly List<OBVENOMarketDepthEventArgs> bids = new List<OBVENOMarketDepthEventArgs>();

    private readonly List<OBVENOMarketDepthEventArgs> asks = new List<OBVENOMarketDepthEventArgs>();

    /// <summary>
    /// List that the current update is written to; ApplyUpdates reassigns it for each update.
    /// </summary>
    private List<OBVENOMarketDepthEventArgs> currentSide = new List<OBVENOMarketDepthEventArgs>();

    /// <summary>
    /// Latched to true the first time both sides hold the same number of levels above depthLimit;
    /// nothing here resets it, not even Clear.
    /// </summary>
    private bool depthLimitReached;

    /// <summary>
    /// Size both sides are trimmed to after the latch; it starts at 5 and only grows, to the shared
    /// count that set the latch.
    /// </summary>
    private int depthLimit = 5;

    public OBVENOMarketDepthEventArgs BestAsk
    {
        get
        {
            OBVENOMarketDepthEventArgs result = bestAsk;
            return result;
        }
        set
        {
            // A null assignment is ignored, so an empty side never erases the last known best.
            if (value != null)
            {
                // Handlers fire only when price or volume differ from the previous best; replacing
                // a 100 @ 3 ask with another 100 @ 3 ask swaps the reference silently.
                bool changed = bestAsk == null || bestAsk.price != value.price || bestAsk.Volume != value.Volume;
                bestAsk = value;
                if (changed)
                {
                    this.updateHandlers.SafeInvoke(bestAsk);
                }
            }
        }
    }

    public OBVENOMarketDepthEventArgs BestBid
    {
        get
        {
            OBVENOMarketDepthEventArgs result = bestBid;
            return result;
        }
        set
        {
            if (value != null)
            {
                // Same change test as BestAsk, applied to the bid side.
                bool changed = bestBid == null || bestBid.price != value.price || bestBid.Volume != value.Volume;
                bestBid = value;
                if (changed)
                {
                    this.updateHandlers.SafeInvoke(bestBid);
                }
            }
        }
    }

    /// <summary>
    /// Lock-free add: combine the handler with the delegate that was read and publish it with
    /// CompareExchange. If another thread published a different delegate first, the loop retries
    /// against that newer value.
    /// </summary>
    public void AddUpdateHandler(Action<OBVENOMarketDepthEventArgs> handler)
    {
        Action<OBVENOMarketDepthEventArgs> current = updateHandlers;
        Action<OBVENOMarketDepthEventArgs> original;
        do
        {
            original = current;
            Action<OBVENOMarketDepthEventArgs> combined = (Action<OBVENOMarketDepthEventArgs>)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref updateHandlers, combined, original);
        }
        while (current != original);
    }

    /// <summary>
    /// Mirror of AddUpdateHandler using Delegate.Remove; removing a handler that was never added
    /// leaves the delegate unchanged.
    /// </summary>
    public void RemoveUpdateHandler(Action<OBVENOMarketDepthEventArgs> handler)
    {
        Action<OBVENOMarketDepthEventArgs> current = updateHandlers;
        Action<OBVENOMarketDepthEventArgs> original;
        do
        {
            original = current;
            Action<OBVENOMarketDepthEventArgs> remaining = (Action<OBVENOMarketDepthEventArgs>)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref updateHandlers, remaining, original);
        }
        while (current != original);
    }

    /// <summary>
    /// 0 stands for "no level recorded"; the three price getters below follow the same rule.
    /// </summary>
    public int GetHighestAskPrice()
    {
        if (HighestAsk == null)
        {
            return 0;
        }
        int price = HighestAsk.price;
        return price;
    }

    public int GetLowestBidPrice()
    {
        if (LowestBid == null)
        {
            return 0;
        }
        int price = LowestBid.price;
        return price;
    }

    public int GetBestAskPrice()
    {
        if (BestAsk == null)
        {
            return 0;
        }
        int price = BestAsk.price;
        return price;
    }

    public int GetBestBidPrice()
    {
        if (BestBid == null)
        {
            return 0;
        }
        int price = BestBid.price;
        return price;
    }

    /// <summary>
    /// Copies under the same lock ApplyUpdates holds, so the copy never sees a half-applied batch;
    /// GetRange makes a shallow copy, so the level objects are shared with the book.
    /// </summary>
    public List<OBVENOMarketDepthEventArgs> GetBidsSnapshot()
    {
        List<OBVENOMarketDepthEventArgs> result;
        lock (bids)
        {
            result = bids.GetRange(0, bids.Count);
        }
        return result;
    }

    public List<OBVENOMarketDepthEventArgs> GetAsksSnapshot()
    {
        List<OBVENOMarketDepthEventArgs> result;
        lock (asks)
        {
            result = asks.GetRange(0, asks.Count);
        }
        return result;
    }

    /// <summary>
    /// Non-blocking variant that returns null instead of waiting when another thread holds the
    /// lock, for example while ApplyUpdates is running.
    /// </summary>
    public List<OBVENOMarketDepthEventArgs> TryGetBidsSnapshot()
    {
        List<OBVENOMarketDepthEventArgs> result = null;
        if (Monitor.TryEnter(bids))
        {
            result = bids.GetRange(0, bids.Count);
            Monitor.Exit(bids);
        }
        return result;
    }

    public List<OBVENOMarketDepthEventArgs> TryGetAsksSnapshot()
    {
        List<OBVENOMarketDepthEventArgs> result = null;
        if (Monitor.TryEnter(asks))
        {
            result = asks.GetRange(0, asks.Count);
            Monitor.Exit(asks);
        }
        return result;
    }

    /// <summary>
    /// Takes the bids lock and then the asks lock, the same order Clear uses, so these two methods
    /// can't deadlock each other. Any exception is logged and swallowed, and whatever part of the
    /// batch was already applied stays in place.
    /// </summary>
    public void ApplyUpdates(IEnumerable<OBVENOMarketDepthEventArgs> updates)
    {
        try
        {
            int tolerance = 0;
            lock (bids)
            {
                lock (asks)
                {
                    foreach (OBVENOMarketDepthEventArgs update in updates)
                    {
                        // Every update not typed Ask is treated as a bid; list holds the opposite
                        // side.
                        currentSide = bids;
                        List<OBVENOMarketDepthEventArgs> list = asks;
                        if (update.type == MarketDataType.Ask)
                        {
                            if (tolerance != 0 && BestAsk != null && BestAsk.price != 0 && update.price > BestAsk.price + tolerance)
                            {
                                asks.RemoveAll(level => level.price > BestAsk.price + tolerance);
                                continue;
                            }
                            currentSide = asks;
                            list = bids;
                        }
                        else if (tolerance != 0 && BestBid != null && BestBid.price != 0 && update.price < BestBid.price - tolerance)
                        {
                            bids.RemoveAll(level => level.price < BestBid.price - tolerance);
                            continue;
                        }
                        // A price lives on at most one side: the update's price is cleared from
                        // both lists before insertion, so an ask at 100 removes a resting bid at
                        // 100. A zero volume therefore just deletes the level.
                        currentSide.RemoveAll(level => level.price == update.price);
                        list.RemoveAll(level => level.price == update.price);
                        if (update.Volume != 0m)
                        {
                            currentSide.Add(update);
                        }
                    }
                    // Counts and totals are rebuilt from scratch before the crossed-level purge
                    // and depth trim below, so they describe the book as it stood before those
                    // removals.
                    AskCount = (BidCount = 0);
                    TotalAskVolume = (TotalBidVolume = decimal.Zero);
                    int minPrice = 0;
                    int maxPrice = 0;
                    decimal maxVolume = default(decimal);
                    OBVENOMarketDepthEventArgs topBid = null;
                    // maxPrice starts at 0, so only a bid with a positive price can become the
                    // best bid; a minPrice of 0 means "none yet", which lets the first nonzero
                    // price seed LowestBid.
                    foreach (OBVENOMarketDepthEventArgs bid in bids)
                    {
                        if (bid.Volume > maxVolume)
                        {
                            maxVolume = bid.Volume;
                        }
                        BidCount++;
                        TotalBidVolume += bid.Volume;
                        if (bid.price > maxPrice)
                        {
                            topBid = bid;
                            maxPrice = bid.price;
                        }
                        if (bid.price != 0 && (bid.price < minPrice || minPrice == 0))
                        {
                            LowestBid = bid;
                            minPrice = bid.price;
                        }
                    }
                    if (topBid != null)
                    {
                        BestBid = topBid;
                    }
                    // Price extremes are reset for the ask scan, while maxVolume carries over so
                    // it covers both sides.
                    maxPrice = (minPrice = 0);
                    OBVENOMarketDepthEventArgs bottomAsk = null;
                    foreach (OBVENOMarketDepthEventArgs ask in asks)
                    {
                        if (ask.Volume > maxVolume)
                        {
                            maxVolume = ask.Volume;
                        }
                        AskCount++;
                        TotalAskVolume += ask.Volume;
                        if (ask.price > maxPrice)
                        {
                            maxPrice = ask.price;
                            HighestAsk = ask;
                        }
                        // The lowest nonzero ask price becomes the best ask, mirroring the bid
                        // scan.
                        if (ask.price != 0 && (ask.price < minPrice || minPrice == 0))
                        {
                            bottomAsk = ask;
                            minPrice = ask.price;
                        }
                    }
                    if (bottomAsk != null)
                    {
                        BestAsk = bottomAsk;
                    }
                    // With depthLimit 5, a pass ending with 7 bids and 7 asks latches the flag and
                    // sets the limit to 7. A later pass with 9 asks and 7 bids leaves the limit at
                    // 7 and trims the two highest asks.
                    if (bids.Count == asks.Count && asks.Count > depthLimit)
                    {
                        depthLimitReached = true;
                        depthLimit = asks.Count;
                    }
                    MaxVolume = maxVolume;
                    // Drops crossed levels. Each predicate reads the best price through
                    // BestBid/BestAsk, so each purge runs only once that best exists.
                    if (BestBid != null)
                    {
                        asks.RemoveAll(IsAtOrBelowBestBid);
                    }
                    if (BestAsk != null)
                    {
                        bids.RemoveAll(IsAtOrAboveBestAsk);
                    }
                    // Until the latch is set, neither side is trimmed.
                    if (!depthLimitReached)
                    {
                        return;
                    }
                    // Prices are unique within a side after the update loop, so each step removes
                    // exactly one level, the highest-priced ask.
                    for (int excess = asks.Count - depthLimit; excess > 0; excess--)
                    {
                        int highestPrice = asks.Max(level => level.price);
                        asks.RemoveAll(level => level.price == highestPrice);
                    }
                    // Bids are trimmed from the lowest price, which keeps the levels nearest the
                    // best bid.
                    for (int excess = bids.Count - depthLimit; excess > 0; excess--)
                    {
                        int lowestPrice = bids.Min(level => level.price);
                        bids.RemoveAll(level => level.price == lowestPrice);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this.LogDebug(ex.Message);
        }
    }

    /// <summary>
    /// Empties both lists under the same lock order as ApplyUpdates. Derived fields such as
    /// BestBid, the counts and the depth latch keep their values until the next ApplyUpdates.
    /// </summary>
    public void Clear()
    {
        try
        {
            lock (bids)
            {
                lock (asks)
                {
                    bids.Clear();
                    asks.Clear();
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Predicate for the crossed-ask purge: with a best bid of 100, asks at 100 and 99 are removed.
    /// </summary>
    private bool IsAtOrBelowBestBid(OBVENOMarketDepthEventArgs level)
    {
        int price = level.price;
        return price <= GetBestBidPrice();
    }

    /// <summary>
    /// Mirror for bids: with a best ask of 105, bids at 105 or above are removed.
    /// </summary>
    private bool IsAtOrAboveBestAsk(OBVENOMarketDepthEventArgs level)
    {
        int price = level.price;
        return price >= GetBestAskPrice();
    }
}
