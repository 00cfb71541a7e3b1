/*
 * Turns split text records for one security into trade and market depth events delivered to
 * subscribed callbacks. HandleMessage checks field 10 for the letters a, b and c and runs the
 * matching parsers, which add UniversalMarketData entries to one shared list. HandleTrades then
 * sends each entry to the trade or depth-update callbacks in list order. HandleDepthMessage
 * instead builds one bid and ask pair for the snapshot callbacks. Per-exchange state drops stale
 * or repeated quotes, a running last price sets trade direction, and callbacks are swapped in with
 * lock-free compare-and-swap loops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Collections;

internal sealed class SecurityDataFeed
{
    /// <summary>
    /// True only for SecType.Stock; only then does GetDateTime convert parsed times from Eastern
    /// time to UTC.
    /// </summary>
    private readonly bool _isEquity;
    private readonly Security _security;
    private TradeDirection _direction;
    /// <summary>
    /// Null until the first a-record, so the first trade keeps the default _direction.
    /// </summary>
    private decimal? _lastPrice;
    private Action<Security, MarketDepth[]> _marketDepth;
    private Action<Trade> _newTrade;
    private Action<MarketDepth> _newDoM;
    /// <summary>
    /// One QuoteState per exchange text, created on first use and never removed.
    /// </summary>
    private readonly Dictionary<string, QuoteState> _repositories = new Dictionary<string, QuoteState>();
    private readonly TimeZoneInfo _tz = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

    public SecurityDataFeed(Security security)
    {
        if (security == null)
            throw new ArgumentNullException("security");

        _security = security;
        _isEquity = _security.Type == SecType.Stock;
    }

    public void AddDepthSnapshotHandler(Action<Security, MarketDepth[]> value)
    {
        // Builds the combined delegate from the value just read and installs it only if the field
        // still holds that value. Otherwise it retries with what CompareExchange returned, so
        // concurrent adds and removes are not lost.
        var original = _marketDepth;
        Action<Security, MarketDepth[]> comparand;

        do
        {
            comparand = original;
            var updated = (Action<Security, MarketDepth[]>)Delegate.Combine(comparand, value);
            original = Interlocked.CompareExchange(ref _marketDepth, updated, comparand);
        }
        while (original != comparand);
    }

    public void RemoveDepthSnapshotHandler(Action<Security, MarketDepth[]> value)
    {
        // Same compare-and-swap loop as AddDepthSnapshotHandler. Delegate.Remove drops the last
        // matching occurrence and leaves the field null once the list is empty.
        var original = _marketDepth;
        Action<Security, MarketDepth[]> comparand;

        do
        {
            comparand = original;
            var updated = (Action<Security, MarketDepth[]>)Delegate.Remove(comparand, value);
            original = Interlocked.CompareExchange(ref _marketDepth, updated, comparand);
        }
        while (original != comparand);
    }

    public void AddTradeHandler(Action<Trade> value)
    {
        // Same compare-and-swap loop as AddDepthSnapshotHandler.
        var original = _newTrade;
        Action<Trade> comparand;

        do
        {
            comparand = original;
            var updated = (Action<Trade>)Delegate.Combine(comparand, value);
            original = Interlocked.CompareExchange(ref _newTrade, updated, comparand);
        }
        while (original != comparand);
    }

    public void RemoveTradeHandler(Action<Trade> value)
    {
        var original = _newTrade;
        Action<Trade> comparand;

        do
        {
            comparand = original;
            var updated = (Action<Trade>)Delegate.Remove(comparand, value);
            original = Interlocked.CompareExchange(ref _newTrade, updated, comparand);
        }
        while (original != comparand);
    }

    public void AddDepthUpdateHandler(Action<MarketDepth> value)
    {
        // Same compare-and-swap loop as AddDepthSnapshotHandler.
        var original = _newDoM;
        Action<MarketDepth> comparand;

        do
        {
            comparand = original;
            var updated = (Action<MarketDepth>)Delegate.Combine(comparand, value);
            original = Interlocked.CompareExchange(ref _newDoM, updated, comparand);
        }
        while (original != comparand);
    }

    public void RemoveDepthUpdateHandler(Action<MarketDepth> value)
    {
        var original = _newDoM;
        Action<MarketDepth> comparand;

        do
        {
            comparand = original;
            var updated = (Action<MarketDepth>)Delegate.Remove(comparand, value);
            original = Interlocked.CompareExchange(ref _newDoM, updated, comparand);
        }
        while (original != comparand);
    }

    public void HandleMessage(string[] data, IDictionary<string, (string text, string exchange)> exchanges)
    {
        var messages = new List<UniversalMarketData>();
        // Several letters may appear together, and this order of checks fixes the list order:
        // trade first, then ask, then bid.
        var str = data[10];

        if (str.Contains("a"))
            HandleBidAskUpdate(data, exchanges, messages);

        if (str.Contains("b"))
            HandleVolumeUpdate(data, exchanges, messages);

        if (str.Contains("c"))
            HandleDOMUpdate(data, exchanges, messages);

        // If GetText throws for an unknown exchange code, nothing collected in this call is
        // delivered, though _lastPrice may already have changed.
        HandleTrades(messages);
    }

    public void HandleDepthMessage(string[] data)
    {
        // Both times share the date in field 8; if either fails to parse, no snapshot is sent.
        var bidTime = GetDateTime(data[8] + " " + data[7]);
        var askTime = GetDateTime(data[8] + " " + data[10]);

        if (bidTime == null || askTime == null)
            return;

        // Unparsable prices and volumes become 0 rather than skipping the record.
        var parsedPrice = data[3].ToDecimalInvariant();
        var bidPrice = parsedPrice ?? 0M;
        parsedPrice = data[4].ToDecimalInvariant();
        var askPrice = parsedPrice ?? 0M;
        var parsedBidVolume = data[5].ToInt32Invariant();

        var bidVolume = parsedBidVolume.HasValue ? parsedBidVolume.GetValueOrDefault() : 0;
        var parsedAskVolume = data[6].ToInt32Invariant();

        var askVolume = parsedAskVolume.HasValue ? parsedAskVolume.GetValueOrDefault() : 0;

        var bidDepth = new MarketDepth()
        {

            Type = MarketDataType.Bid,
            Security = _security,
            Time = bidTime.Value,
            Price = bidPrice,
            Volume = bidVolume
        };

        var askDepth = new MarketDepth()
        {
            Type = MarketDataType.Ask,
            Security = _security,
            Time = askTime.Value,
            Price = askPrice,
            Volume = askVolume
        };

        // Bid and ask always arrive together as a two-element array, bid first.
        _marketDepth?.Invoke(_security, new MarketDepth[] { bidDepth, askDepth });
    }

    private void HandleBidAskUpdate(IReadOnlyList<string> data, IDictionary<string, (string text, string exchange)> exchanges, ICollection<UniversalMarketData> result)
    {
        var time = GetDateTime(data[8] + " " + data[9]);

        if (time == null)
            return;

        var text = GetText(exchanges, data[14]);
        var parsedPrice = data[2].ToDecimalInvariant();
        var price = parsedPrice ?? 0M;
        var parsedVolume = data[3].ToInt32Invariant();
        // The int volume is widened to decimal; a missing volume becomes 0 and is dropped below.
        var volume = parsedVolume.HasValue ? parsedVolume.GetValueOrDefault() : 0.0M;

        // Lifted comparisons are false while _lastPrice is null, and an equal price changes
        // neither branch. For example, after 10.00, a price of 10.05 sets Buy, and a second 10.05
        // keeps Buy.
        if (price > _lastPrice)
            _direction = TradeDirection.Buy;

        if (price < _lastPrice)
            _direction = TradeDirection.Sell;

        _lastPrice = price;

        // The last price is already updated here, so a zero-volume record still affects the
        // direction of later trades.
        if (volume <= 0)
            return;

        result.Add(new UniversalMarketData()
        {
            Type  = MarketDataType.Trade,
            Time = time.Value,
            Price = price,
            Volume = volume,
            Direction = _direction,
            Ecn = text
        });
    }

    private void HandleVolumeUpdate(string[] data, IDictionary<string, (string text, string exchange)> exchanges, ICollection<UniversalMarketData> result)
    {
        var time = GetDateTime(data[8] + " " + data[11]);

        if (time == null)
            return;

        // Field 16 is tried first for the exchange key, with 15 as the fallback; the bid side uses
        // the reverse order.
        var text = GetText(exchanges, data, 16, 15);
        var repository = GetRepository(text);
        var parsedPrice = data[6].ToDecimalInvariant();
        var price = parsedPrice ?? 0M;
        var parsedVolume = data[7].ToInt32Invariant();
        var volume = parsedVolume.HasValue ? parsedVolume.GetValueOrDefault() : 0.0M;

        // An ask is dropped when the last ask for this exchange is newer, or at an equal time has
        // the same price and volume; otherwise it is emitted and becomes LastAsk.
        if (repository.LastAsk != null && (repository.LastAsk.Time > time || repository.LastAsk.Time == time && repository.LastAsk.Price == price && repository.LastAsk.Volume == volume))
            return;

        var marketDepth = new UniversalMarketData()
        {

            Type = MarketDataType.Ask,
            Time = time.Value,
            Price = price,
            Volume = volume,
            Ecn = text
        };

        result.Add(marketDepth);
        repository.LastAsk = marketDepth;
    }

    private void HandleDOMUpdate(string[] data, IDictionary<string, (string text, string exchange)> exchanges, ICollection<UniversalMarketData> result)
    {
        var time = GetDateTime(data[8] + " " + data[12]);

        if (time == null)
            return;

        // Field 15 first, then 16, as the mirror of the ask side.
        var text = GetText(exchanges, data, 15, 16);
        var repository = GetRepository(text);
        var parsedPrice = data[4].ToDecimalInvariant();
        var price = parsedPrice ?? 0M;
        var parsedVolume = data[5].ToInt32Invariant();
        var volume = parsedVolume.HasValue ? parsedVolume.GetValueOrDefault() : 0.0M;

        // Same rule as the ask side: a bid is dropped when LastBid is newer, or at an equal time
        // has the same price and volume.
        if (repository.LastBid != null && (repository.LastBid.Time > time || repository.LastBid.Time == time && repository.LastBid.Price == price && repository.LastBid.Volume == volume))
            return;

        var marketDepth = new UniversalMarketData()
        {
            Time = time.Value,
            Price = price,
            Type = MarketDataType.Bid,
            Volume = volume,
            Ecn   = text
        };

        result.Add(marketDepth);
        repository.LastBid = marketDepth;
    }

    private void HandleTrades(IEnumerable<UniversalMarketData> result)
    {
        // Trade entries go to the trade callbacks; every other type is forwarded unchanged as a
        // MarketDepth update.
        foreach (var marketData in result)
        {
            if (marketData.Type == MarketDataType.Trade)
            {
                var trade = new Trade
                {
                    OrderDirection = marketData.Direction,
                    Price = marketData.Price,
                    Security = _security,
                    Time = marketData.Time,
                    Volume = marketData.Volume,
                    ECN = marketData.Ecn
                };

                // Reading the field into a local means a concurrent removal cannot null it between
                // the check and the call.
                var newTrade = _newTrade;
                if (newTrade == null)
                    continue;

                newTrade(trade);
                continue;
            }

            var newDoM = _newDoM;
            newDoM?.Invoke(new MarketDepth()
            {
                Type = marketData.Type,
                Price = marketData.Price,
                Security = _security,
                Time = marketData.Time,
                Volume = marketData.Volume,
                ECN = marketData.Ecn
            });
        }
    }

    private QuoteState GetRepository(string exchange) => _repositories.GetOrAdd(exchange, _ => new QuoteState());

    private DateTime? GetDateTime(string date)
    {
        // Fractional seconds are optional, with up to five digits. For example, "01/02/2024
        // 09:30:00.12" uses the first format and "01/02/2024 09:30:00" the second.
        var format = date.Contains(".") ? "MM/dd/yyyy HH:mm:ss.FFFFF" : "MM/dd/yyyy HH:mm:ss";

        if (!DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            return null;

        // Non-stock times are returned as parsed, with no time zone conversion.
        if (_isEquity)
            result = TimeZoneInfo.ConvertTimeToUtc(result, _tz);

        return result;
    }

    private static string GetText(
        IDictionary<string, (string text, string exchange)> exchanges, string key)
    {
        // An unknown code throws instead of returning a default, aborting the whole record.
        if (!exchanges.TryGetValue(key, out var value))
            throw new Exception("Unable to find exchange by code '" + key + "'");

        return value.text;
    }

    private static string GetText(IDictionary<string, (string text, string exchange)> exchanges, string[] data, int firstKeyIndex, int secondKeyIndex)
    {
        var key = data[firstKeyIndex];
        
        // An empty or whitespace first key falls back to the second field without checking it.
        if (string.IsNullOrWhiteSpace(key))
            key = data[secondKeyIndex];

        return GetText(exchanges, key);
    }

    /// <summary>
    /// Last emitted bid and ask for one exchange, read and replaced by the dedupe checks in
    /// HandleDOMUpdate and HandleVolumeUpdate.
    /// </summary>
    private sealed class QuoteState
    {
        public UniversalMarketData LastBid;
        public UniversalMarketData LastAsk;
    }
}
