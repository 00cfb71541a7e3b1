/*
 * Presents an order book to its readers: the best bid and ask, cumulative volume on each side, the
 * rows of each side, and events raised when the best prices change or new depth data arrives. Sync
 * hands out a shared SyncRoot object for coordinating access to these values.
 */
using System;
using System.Collections.Generic;
using Utils.Common;

namespace OBVENO.Types
{
    public interface IDomManager
    {
        SyncRoot Sync { get; }

        decimal CumAsksVolume { get; }

        decimal CumBidsVolume { get; }

        OBVENOMarketDepthEventArgs BestAsk { get; }

        OBVENOMarketDepthEventArgs BestBid { get; }

        List<OBVENOMarketDepthEventArgs> GetBidRow { get; }

        List<OBVENOMarketDepthEventArgs> GetAskRow { get; }

        event Action<OBVENOMarketDepthEventArgs> BestBidAskUpdate;

        event Action<List<OBVENOMarketDepthEventArgs>> OnNewDepthData;
    }
}
