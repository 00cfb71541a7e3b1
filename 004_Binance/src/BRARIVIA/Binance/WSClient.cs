using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.DataFeedsCore;

using Newtonsoft.Json.Linq;

using BRARIVIA.Binance.Common;
using BRARIVIA.Binance.SystemMessages;
using BRARIVIA.Binance.WebSocket.Model;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

namespace BRARIVIA.Binance
{
    public class BinanceApiSettings
    {
        private bool isEnabled;
        private bool isTestnet;
        /// <summary>
        /// This placeholder text is used as the credential until a real key is set.
        /// </summary>
        private string key = "PUT YOUR API KEY HERE";
        private string secret = "PUT YOUR API KEY HERE";
        private string baseRestAddress = "https://api.binance.com";
        private string baseWebsocketAddress = "wss://stream.binance.com";
        private string combinedWebsocketAddress = "wss://data-stream.binance.vision";
        private string account = "Futures";




        public bool IsEnabled { get => isEnabled; set => isEnabled = value; }
        public bool IsTestnet { get => isTestnet; set => isTestnet = value; }
        public string Key { get => key; set => key = value; }
        public string Secret { get => secret; set => secret = value; }
        public string BaseRestAddress { get => baseRestAddress; set => baseRestAddress = value; }
        public string BaseWebsocketAddress { get => baseWebsocketAddress; set => baseWebsocketAddress = value; }
        public string CombinedWebsocketAddress { get => combinedWebsocketAddress; set => combinedWebsocketAddress = value; }
        public string Account { get => account; set => account = value; }



    }
}

/// <summary> Merges order book snapshots and updates per security </summary>
internal sealed class MarketDepthMerger
{
    /// <summary>
    /// Security ids are matched without regard to case, so the same symbol in any casing shares one
    /// state.
    /// </summary>
    private readonly Dictionary<String, SecurityDepthState> states = new(StringComparer.InvariantCultureIgnoreCase);

    public MarketDepthMerger()
    {
    }

    /// <summary> Passes order book snapshot items and updates through the security's synchronization state and returns the resulting entries </summary>
    /// <param name="security"> The security </param>
    /// <param name="snapshotLastUpdateId"> A 64-bit integer that represents order book update identifier </param>
    /// <param name="snapshotItems"> Order book snapshot items </param>
    /// <param name="items"> Order book updates </param>
    /// <param name="isSnapshot"> Whether the identifier belongs to an order book snapshot </param>
    /// <return> Aggregated collection </return>
    public ICollection<MarketDepth> MergeDepth(Security security, long snapshotLastUpdateId, IEnumerable<MarketDepth> snapshotItems, IEnumerable<MarketDepth> items, bool isSnapshot)
    {
        if (security == null) throw new ArgumentNullException(nameof(security));
        if (snapshotItems == null) throw new ArgumentNullException(nameof(snapshotItems));
        if (items == null) throw new ArgumentNullException(nameof(items));

        var container = states.GetOrAdd(security.SecurityId, n => new SecurityDepthState(n));

        // The sequence check runs before BeginSnapshot, so a snapshot id older than the stored one
        // triggers the warning about an earlier snapshot.
        container.CheckSequence(snapshotLastUpdateId);
        if (isSnapshot)
        {
            container.BeginSnapshot(snapshotLastUpdateId);
        }

        foreach (var snapshotItem in snapshotItems)
        {
            container.ApplyDepth(snapshotItem);
        }

        foreach (var item in items)
        {
            container.ApplyDepth(item);
        }

        return container.FlushOutput();
    }

    public void ResetStates(String[] securityIds)
    {
        foreach (var securityId in securityIds)
        {
            // Ids with no state yet are skipped.
            states.TryGetValue(securityId)?.Reset();
        }
    }

    #region Symbol market depth data container

    /// <summary> Contains order book updates and implements snapshot synchronization </summary>
    /// <remarks> https://github.com/binance/binance-spot-api-docs/blob/master/web-socket-streams.md#diff-depth-stream </remarks>
    private sealed class SecurityDepthState : BaseLoggerSource
    {
        /// <summary> Previous order book state - collection of exchange-changed positions </summary>
        private Dictionary<Decimal, MarketDepth> previousChanges;
        /// <summary> Represents order book snapshot update identifier </summary>
        private Int64? snapshotUpdateId;
        /// <summary> Order book's previous update No. </summary>
        private Int64? previousUpdateId;
        /// <summary> Order book's current update No. </summary>
        private Int64 currentUpdateId;
        /// <summary> Set when a snapshot has been received and not yet flushed </summary>
        private Boolean snapshotReceived;

        private readonly List<MarketDepth> output = new();
        private readonly Queue<QueuedDepth> pendingUpdates = new();
        private Dictionary<Decimal, MarketDepth> currentChanges = new();

        public SecurityDepthState(String name)
        {
            LoggerName = name;
        }

        /// <summary> Stores the passed update identifier and reports gaps in the update sequence </summary>
        public void CheckSequence(Int64 lastUpdateId)
        {
            // The gap is measured against previousUpdateId. The message logs currentUpdateId, the
            // value from before this call, and not lastUpdateId. A previous id of null or zero
            // means there is no history yet, so no gap is reported.
            if (previousUpdateId != null && previousUpdateId != 0 && lastUpdateId != previousUpdateId + 1) LoggerHelper.LogDebug(this, "Expected U = {0}, actual u = {1}", previousUpdateId, currentUpdateId);

            previousUpdateId = currentUpdateId;
            currentUpdateId = lastUpdateId;

            if (snapshotUpdateId != null && snapshotUpdateId > currentUpdateId)
            {
                LoggerHelper.LogWarn(this, "Last update No. (U) = {0} is earlier than the last snapshot update No. (lastUpdateId) = {1}.", snapshotUpdateId, currentUpdateId);
            }
        }

        public void BeginSnapshot(Int64 lastUpdateId)
        {
            snapshotReceived = true;
            snapshotUpdateId = lastUpdateId;
        }

        /// <summary> Checks passed entry update identifier, compares to the <see cref="snapshotUpdateId"/> order book snapshot update identifier and adds entry to the internal collection if snapshot synchronization process has been passed </summary>
        public void ApplyDepth(MarketDepth marketDepth)
        {
            if (snapshotUpdateId == null) pendingUpdates.Enqueue(new QueuedDepth(currentUpdateId, marketDepth));
            else if (snapshotReceived && snapshotUpdateId == currentUpdateId || !snapshotReceived && currentUpdateId > snapshotUpdateId)
            {
                EmitTypeChange(marketDepth);
                TrackChange(marketDepth);

                output.Add(marketDepth);
            }
        }

        /// <summary> Freezes currently saved changes and copies them as previous state </summary>
        public void Reset()
        {
            // The levels that are live now become the previous state. They are removed in the next
            // flush after a snapshot unless new data repeats their price. snapshotUpdateId is
            // cleared so that later updates queue until the next snapshot.
            previousChanges = currentChanges;
            currentChanges = new Dictionary<Decimal, MarketDepth>();

            snapshotUpdateId = null;
        }

        /// <summary> Copies accumulated data and return: implemented to prevent data containers simultaneous access </summary>
        /// <return> A collection of accumulated market depth data </return>
        public ICollection<MarketDepth> FlushOutput()
        {
            // The queued updates are replayed only after this call's snapshot items and updates
            // have been applied. The stale levels from the state before the reset are cleared only
            // after that replay, so any price that the new data keeps is first taken out of
            // previousChanges.
            if (snapshotReceived)
            {
                snapshotReceived = false;

                ReplayPending();
                ClearPreviousLevels();
            }

            // The result is copied and the buffer is cleared, so the returned array does not
            // change on later calls.
            return output.CopyAndClear().CastToArray();
        }

        private void EmitTypeChange(MarketDepth marketDepth)
        {
            // A price seen again is removed from the old state, so ClearPreviousLevels will not
            // remove it a second time. If the side changed at the same price, the old side gets a
            // zero-volume removal first.
            var change = previousChanges?.TryGetAndRemove(marketDepth.Price);

            if (change != null && change.Type != marketDepth.Type)
            {
                output.Add(CreateRemoval(change));
            }
        }

        private void TrackChange(MarketDepth marketDepth)
        {
            // A volume of zero or below means the level is gone, so it is no longer tracked for a
            // later reset.
            if (marketDepth.Volume > 0)
            {
                currentChanges[marketDepth.Price] = marketDepth;
            }
            else
            {
                currentChanges.Remove(marketDepth.Price);
            }
        }

        private void ReplayPending()
        {
            while (pendingUpdates.Count > 0)
            {
                var entry = pendingUpdates.Dequeue();

                // Queued updates at or below the snapshot id are already covered by the snapshot
                // and are discarded. For example, with a snapshot id of 500, entries queued at 498
                // and 500 are dropped and 501 is replayed.
                if (snapshotUpdateId == null || entry.GetSequence() > snapshotUpdateId)
                {
                    // The sequence is re-stamped before applying so that ApplyDepth compares this
                    // entry's own id with the snapshot id. snapshotReceived is already cleared here,
                    // so entries whose ids are above the snapshot id pass.
                    CheckSequence(entry.GetSequence());
                    ApplyDepth(entry.GetDepth());
                }
            }
        }

        private void ClearPreviousLevels()
        {
            if (previousChanges == null) return;

            foreach (var element in previousChanges.Values)
            {
                // Each removal goes to the front, so consumers drop the stale levels before any
                // new levels in the same batch. The removals come out in reverse order of
                // enumeration.
                output.Insert(0, CreateRemoval(element));
            }

            previousChanges = null;
        }

        /// <summary>
        /// Builds a zero-volume entry at the same price and side, which is read as a level removal.
        /// </summary>
        private static MarketDepth CreateRemoval(MarketDepth marketDepth)
        {
            return new MarketDepth
            {
                Security = marketDepth.Security,
                Time = marketDepth.Time,
                Price = marketDepth.Price,
                Volume = 0,
                Type = marketDepth.Type
            };
        }

        #endregion
    }

    private struct QueuedDepth
    {
        private readonly Int64 sequence;
        private readonly MarketDepth depth;

        public QueuedDepth(Int64 lastUpdateId, MarketDepth data)
        {
            sequence = lastUpdateId;
            depth = data;
        }

        public readonly Int64 GetSequence()
        {
            return sequence;
        }

        public readonly MarketDepth GetDepth()
        {
            return depth;
        }
    }
}

internal sealed class StreamSubscription : SocketChannel
{
    public StreamSubscription() : base(BRARIVIA.Binance.WebSocket.Common.WebSocketChannelTypes.Combined) { }

    private SubscriptionType subscriptionType;
    private String[] symbols;

    public SubscriptionType GetSubscriptionType()
    {
        return subscriptionType;
    }

    public void SetSubscriptionType(SubscriptionType type)
    {
        subscriptionType = type;
    }

    public String[] GetSymbols()
    {
        return symbols;
    }

    public void SetSymbols(String[] securities)
    {
        symbols = securities;
    }

    /// <summary> Builds the stream request for the subscribed symbols </summary>
    /// <return> The request string, or an empty string when there are no symbols </return>
    public override String GetStreamPath()
    {
        // An empty symbol list produces an empty request rather than a request with no streams.
        if (GetSymbols().Length == 0) return String.Empty;

        return "{\"method\":\"SUBSCRIBE\",\"params\":[" + GetStreamNames().Select(n => "\"" + n + "\"").Join(",") + "]}";
    }

    protected override BaseResponse ParseResponse(string message)
    {
        JObject data = JObject.Parse(message);

        // The channel name picks the payload type. Any channel not listed here throws, and so does
        // a message with no "data" field.
        switch (data.GetChannelName())
        {
            case "aggTrade":
                {
                    var value = data["data"]!.ToObject<TradeData>();

                    return new TradeMessage
                    {
                        Data = value
                    };
                }
            case ("depthUpdate"):
                {
                    var value = data["data"]!.ToObject<DepthData>();

                    return new DepthMessage
                    {
                        Data = value
                    };
                }
            case ("bookTicker"):
                {
                    var value = data["data"]!.ToObject<BookTickerData>();

                    return new BookTickerMessage
                    {
                        Data = value
                    };
                }
            case ("markPrice"):
                {
                    var value = data["data"]!.ToObject<MarkData>();

                    return new MarkPriceMessage
                    {
                        Data = value
                    };
                }
            default: throw new ArgumentOutOfRangeException(nameof(message), (Object)data.GetChannelName(), "Failed to parse channel name, message not understood or it is inconsistent");
        }
    }

    private IEnumerable<String> GetStreamNames()
    {
        // A subscription type of zero yields no stream names at all, not even markPrice.
        if (GetSubscriptionType() == 0) return (IEnumerable<String>)Enumerable.Empty<String>();

        return GetSymbols().SelectMany(GetSymbolStreams);
    }

    private IEnumerable<String> GetSymbolStreams(String symbol)
    {
        if (GetSubscriptionType() == 0) yield break;

        if ((GetSubscriptionType() & SubscriptionType.AggregatedTrades) == SubscriptionType.AggregatedTrades) yield return $"{symbol}@aggTrade";
        // The diff depth stream at 100ms feeds the updates that MarketDepthMerger queues and
        // replays.
        if ((GetSubscriptionType() & SubscriptionType.DiffItemsBook) == SubscriptionType.DiffItemsBook) yield return $"{symbol}@depth@100ms";
        if ((GetSubscriptionType() & SubscriptionType.BookTicker) == SubscriptionType.BookTicker) yield return $"{symbol}@bookTicker";
        // markPrice is requested for every symbol whenever any subscription type is set, whatever
        // the flags are.
        yield return $"{symbol}@markPrice";
    }
}
