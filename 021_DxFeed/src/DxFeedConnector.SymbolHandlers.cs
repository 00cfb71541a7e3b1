/*
 * Turns dxFeed candle events for one candles request into VolumeCandle lists. An event counts as
 * ask when its symbol carries a nonzero price level, and as bid otherwise. Until the aggregator is
 * live, ProcessEvent or ProcessBatch only buffers converted candles of both kinds. Once the
 * snapshot flags show that history is complete, FlushBuffers builds ResultCandles, either by
 * merging ask candles into bid candles by open time or by keeping the bid candles alone. After
 * that, ProcessEvent updates or appends entries in ResultCandles and records LastCandle, so
 * FlushBuffers must run before any live update.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using com.dxfeed.api;
using com.dxfeed.api.candle;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using com.dxfeed.api.events.market;
using com.dxfeed.native.api;

using BRARIVIA.Core.Commands;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Securities;
using BRARIVIA.DxFeed;

using Utils.Common.Logging;

/// <summary>
/// Processing incoming candles. Support aggregated candles if needed.
/// </summary>
internal sealed class VolumeCandleAggregator : BaseLoggerSource
{
    private readonly OuterCandlesRequest _candlesRequest;
    private readonly Exchange _exchange;
    /// <summary>
    /// Set while a bid (main) snapshot has begun but not yet ended or been snipped.
    /// </summary>
    private bool _isAwaitingClose;
    /// <summary>
    /// The same snapshot-in-progress marker, kept separately for ask candles.
    /// </summary>
    private bool _isSnapshotPending;
    /// <summary>
    /// False while candles are being buffered and true once they go straight into ResultCandles.
    /// </summary>
    private bool _isLive;
    /// <summary>
    /// Buffers that hold historical candles only until FlushBuffers, which clears both.
    /// </summary>
    private readonly List<VolumeCandle> _bidCandles = new List<VolumeCandle>();
    private readonly List<VolumeCandle> _askCandles = new List<VolumeCandle>();

    /// <summary>
    /// Initializes a new instance of the <see cref="VolumeCandleAggregator"/> class.
    /// </summary>
    /// <param name="candlesRequest">Candles request.</param>
    /// <param name="exchange">Exchange.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public VolumeCandleAggregator(OuterCandlesRequest candlesRequest, Exchange exchange)
    {
        if (candlesRequest == null)
            throw new ArgumentNullException(nameof(candlesRequest));
        if (exchange == null)
            throw new ArgumentNullException(nameof(exchange));

        _candlesRequest = candlesRequest;
        _exchange = exchange;
    }

    /// <summary>
    /// Bid volume candles.
    /// </summary>
    private List<VolumeCandle> BidCandles => _bidCandles;

    /// <summary>
    /// Ask volume candles.
    /// </summary>
    private List<VolumeCandle> AskCandles => _askCandles;

    /// <summary>
    /// Bid volume historical snapshot is in progress.
    /// </summary>
    public bool IsAwaitingClose()
    {
        return _isAwaitingClose;
    }

    private void SetAwaitingClose(bool value)
    {
        _isAwaitingClose = value;
    }

    /// <summary>
    /// Ask volume historical snapshot is in progress.
    /// </summary>
    public bool IsSnapshotPending()
    {
        return _isSnapshotPending;
    }

    private void SetSnapshotPending(bool value)
    {
        _isSnapshotPending = value;
    }

    /// <summary>
    /// All historical candles are received.
    /// </summary>
    public bool IsLive()
    {
        return _isLive;
    }

    private void SetLive(bool value)
    {
        _isLive = value;
    }

    /// <summary>
    /// Updated trades.
    /// </summary>
    public List<VolumeCandle> ResultCandles { get; private set; }
    /// <summary>
    /// Active trade (might be modified).
    /// </summary>
    public VolumeCandle LastCandle { get; private set; }

    /// <summary>
    /// Process indexed dx candles.
    /// </summary>
    /// <param name="candle"></param>
    /// <returns></returns>
    public CandleUpdateFlags ProcessEvent(IDxCandle candle)
    {
        CandleUpdateFlags result = 0;

        // The kind is decided once here and picks both the buffer and the snapshot flag used
        // below.
        bool isAsk = IsAskCandle(candle);

        // Collect historical candles.
        if (!IsLive())
        {
            if (isAsk)
                AskCandles.Add(CreateCandle(candle, null));
            else
            {
                var c = CreateCandle(candle, null);
                BidCandles.Add(c);
            }
            // Each historical event asks the caller to keep feeding until the snapshot completes.
            result |= CandleUpdateFlags.NeedContinue;

            if ((candle.EventFlags & EventFlag.SnapshotBegin) == EventFlag.SnapshotBegin)
            {
                if (isAsk)
                    SetSnapshotPending(true);
                else
                    SetAwaitingClose(true);
            }

            // A snip ends the snapshot just as an end does, so buffering stops either way and only
            // a warning is logged.
            if ((candle.EventFlags & EventFlag.SnapshotEnd) == EventFlag.SnapshotEnd ||
                (candle.EventFlags & EventFlag.SnapshotSnip) == EventFlag.SnapshotSnip)
            {
                if ((candle.EventFlags & EventFlag.SnapshotSnip) == EventFlag.SnapshotSnip)
                {
                    this.LogWarn($@"Pending cancelation for historical candle {
                        candle.EventSymbol.BaseSymbol}: {candle.Time} in {_candlesRequest}");
                }

                if (isAsk)
                    SetSnapshotPending(false);
                else
                    SetAwaitingClose(false);

                // Since && binds tighter than ||, a non-aggregated request goes live on the first
                // end or snip of either kind. An aggregated request waits until both snapshots
                // have closed and both buffers hold at least one candle.
                if (!IsSnapshotPending() && !IsAwaitingClose() && BidCandles.Any() &&
                    AskCandles.Any() || !_candlesRequest.AggregatedCandles)
                {
                    SetLive(true);

                    // A snapshot that held only one bid candle with no ticks and no volume means
                    // there is no history, so both buffers are emptied and ResultCandles comes out
                    // empty.
                    if (BidCandles.Count == 1)
                    {
                        var candleI = BidCandles.First();
                        if (candleI.Ticks == 0 && candleI.Volume == 0)
                        {
                            BidCandles.Clear();
                            AskCandles.Clear();
                        }
                    }

                    this.LogInfo($@"[DX] received all historical candles equal to {
                        BidCandles.Count} and {AskCandles.Count} records in {_candlesRequest}");
                    
                    // This must run before live updates, because ResultCandles is first assigned
                    // here.
                    FlushBuffers();
                    
                    result |= CandleUpdateFlags.NeedComplete;
                }
            }

            return result;
        }

        // Modifications
        DateTime candleTime = ConvertTimeForRequest(_candlesRequest,
            DxFeedConnector.ToExchangeLocalTime(candle.Time, _candlesRequest.Security, _exchange));

        // Single-tick requests never reuse a candle, so every live event appends a new entry.
        var activeCandle = _candlesRequest.IsSingleTick ? null : FindCandle(candleTime);

        if (activeCandle == null)
        {
            activeCandle = CreateCandle(candle, null);
            activeCandle.OpenTime = candleTime;

            if (_candlesRequest.IsSingleTick)
                CandleExtensions2.FillFromDxCandle(candle, activeCandle);

            // Appends are locked on the list itself, which suggests ResultCandles may be read from
            // another thread.
            lock (ResultCandles)
                ResultCandles.Add(activeCandle);
        }

        // Ask events fill the existing candle in place. Bid events rebuild it through CreateCandle
        // with the existing candle as the merge target, which resets OpenTime to exchange time, so
        // the request-aligned time is restored right after.
        if (isAsk)
            CandleExtensions2.FillFromDxCandle(candle, activeCandle);
        else
        {
            // Merge with an main candle.
            activeCandle = CreateCandle(candle, activeCandle);
            activeCandle.OpenTime = candleTime;
        }

        LastCandle = activeCandle;

        result |= CandleUpdateFlags.NeedUpdate;

        return result;
    }

    /// <summary>
    /// Process indexed dx candle events.
    /// </summary>
    /// <param name="candles">Candles.</param>
    public void ProcessBatch(IEnumerable<IDxCandle> candles)
    {
        // Clearing the live flag first makes the loop buffer candles rather than apply them. The
        // buffers are not flushed here.
        SetLive(false);

        foreach (IDxCandle candle in candles)
        {
            // Skip empty candle at the tail, does not affect price candles.
            if (Double.IsNaN(candle.Volume) || candle.Volume == 0)
                if (candle.Count == 0 && Double.IsNaN(candle.Open))
                    continue;

            if (IsAskCandle(candle))
                AskCandles.Add(CreateCandle(candle, null));
            else
            {
                var dxCandle = CreateCandle(candle, null);
                BidCandles.Add(dxCandle);
            }
        }

        SetLive(true);
    }

    /// <summary>
    /// Find same time candle in active collection.
    /// </summary>
    /// <param name="openTime">Time.</param>
    /// <returns>Found candle.</returns>
    private VolumeCandle FindCandle(DateTime openTime)
    {
        // Reverse iterate because the most likely candle to be updated is the last candle (recently received).
        for (int i = ResultCandles.Count - 1; i >= 0; i--)
        {
            var candle = ResultCandles[i];

            if (candle.OpenTime == openTime)
                return candle;

            if (candle.OpenTime < openTime)
                return null;
        }

        return null;
    }

    /// <summary>
    /// Create VolumeCandle from IDxCandle and merge with a specified VolumeCandle.
    /// </summary>
    /// <param name="candle">Source candle.</param>
    /// <param name="volumeCandle">Destination candle, may be <b>null</b>.</param>
    /// <returns>Volume candle.</returns>
    private VolumeCandle CreateCandle(IDxCandle candle, VolumeCandle volumeCandle)
    {
        var v = CandleExtensions2.ToVolumeCandle(candle, volumeCandle);
        // CloseTime is set equal to OpenTime, so a candle made here carries no duration of its
        // own.
        v.OpenTime = DxFeedConnector.ToExchangeLocalTime(candle.Time, _candlesRequest.Security, _exchange);

        v.CloseTime = v.OpenTime;

        return v;
    }

    /// <summary>
    /// Final task when all historical candles are received.
    /// </summary>
    internal void FlushBuffers()
    {
        if (_candlesRequest.AggregatedCandles)
            ResultCandles = AggregateAllCandles();
        else
        {
            // The projection is lazy. It aligns each time and, for single-tick requests, passes
            // the candle as both arguments of CopyVolumeCandle. It runs only at ToList, which has
            // to happen before the buffers are cleared below.
            IEnumerable<VolumeCandle> query = BidCandles.Select(s =>
            {
                if (_candlesRequest.IsSingleTick)
                    CandleExtensions2.CopyVolumeCandle(s, s);
                s.OpenTime = ConvertTimeForRequest(_candlesRequest, s.OpenTime);
                return s;
            });

            // The order check compares the unconverted bid times. Descending history is reversed
            // so that ResultCandles ends up ascending, as FindCandle expects.
            if (BidCandles.Count > 1)
            {
                if (BidCandles.First().OpenTime > BidCandles.Last().OpenTime)
                    query = query.Reverse();
            }

            ResultCandles = query.ToList();
        }

        // In non-aggregated mode, the ask candles are discarded at this point.
        BidCandles.Clear();
        AskCandles.Clear();
    }

    /// <summary>
    /// Aggregate bid/ask candles.
    /// Candles without price levels get their volume spread over the price range.
    /// </summary>
    /// <returns>Processed candles.</returns>
    private List<VolumeCandle> AggregateAllCandles()
    {
        List<VolumeCandle> bidCandles = BidCandles;
        List<VolumeCandle> askCandles = AskCandles;

        List<VolumeCandle> askDestCandles;

        askDestCandles = askCandles;

        List<VolumeCandle> bidDestCandles = bidCandles;

        Dictionary<DateTime, VolumeCandle> bidTimeToVolume = new Dictionary<DateTime, VolumeCandle>();

        // Bid OpenTimes are rewritten in place to request-aligned times. When two bid candles
        // align to the same key, the later one replaces the earlier in the map.
        foreach (VolumeCandle candle in bidDestCandles)
        {
            candle.OpenTime = ConvertTimeForRequest(_candlesRequest, candle.OpenTime);
            bidTimeToVolume[candle.OpenTime] = candle;
        }

        foreach (VolumeCandle candle in askDestCandles)
        {
            DateTime timeKey = ConvertTimeForRequest(_candlesRequest, candle.OpenTime);

            if (bidTimeToVolume.TryGetValue(timeKey, out var bidVolumeCandle))
            {
                // The ask candle is passed with its matching bid candle to CopyVolumeCandle. Ask
                // candles with no bid at the same aligned time are only logged and are then lost.
                CandleExtensions2.CopyVolumeCandle(candle, bidVolumeCandle);
                continue;
            }

            this.LogDebug($@"[DX] missed ask candle: {candle.OpenTime}");
        }

        foreach (VolumeCandle candle in bidTimeToVolume.Values.Where(s => s.PriceInfos.Count == 0))
        {
            // Volume is spread evenly over price levels. For example, Low 100, High 101 and
            // PriceLevel 0.25 give 5 levels at 100, 100.25, 100.5, 100.75 and 101. A BidVolume of
            // 23 puts floor(23/5) = 4 on each of the first four levels and 23 - 16 = 7 on the
            // last.
            decimal priceLevelCount = (candle.HighPrice - candle.LowPrice) / _candlesRequest.PriceLevel + 1;
            
            if (priceLevelCount < 1)
                priceLevelCount = 1;
            
            decimal priceLevel = _candlesRequest.PriceLevel;
            
            // Wide ranges are capped at 100 levels by widening the step. For example, Low 100 and
            // High 200 with PriceLevel 0.5 would need 201 levels, so the count becomes 100 with a
            // step of 1.
            if (priceLevelCount > 100)
            {
                priceLevelCount = 100;
                priceLevel = (candle.HighPrice - candle.LowPrice) / 100;
            }
            
            // Rounding up makes a fractional count such as 2.5 into 3 levels, with the last level
            // placed exactly at the high price.
            priceLevelCount = Math.Ceiling(priceLevelCount);
            
            decimal bidVolume = Math.Floor(candle.BidVolume / priceLevelCount);
            decimal askVolume = Math.Floor(candle.AskVolume / priceLevelCount);
            decimal betweenVolume = Math.Floor(candle.BetweenVolume / priceLevelCount);

            decimal startPrice = candle.LowPrice;
            decimal endPrice = candle.HighPrice;

            var sp = startPrice;
            var ep = endPrice;
            
            if (sp > ep)
            {
                var temp = sp;
                sp = ep;
                ep = temp;
            }

            for (int i = 0; i < priceLevelCount - 1; i++)
                candle.AddPriceInfo(new PriceInfo
                {
                    BidVolume = bidVolume,
                    AskVolume = askVolume,
                    BetweenVolume = betweenVolume,
                    Price = sp + i * priceLevel
                });
            
            // The last level takes the remainder, so the per-level volumes add up to the candle
            // totals despite the flooring.
            candle.AddPriceInfo(new PriceInfo
            {
                BidVolume = candle.BidVolume - bidVolume * (priceLevelCount - 1),
                AskVolume = candle.AskVolume - askVolume * (priceLevelCount - 1),
                BetweenVolume = candle.BetweenVolume - betweenVolume * (priceLevelCount - 1),
                Price = ep
            });
        }

        // Sorted ascending by time, which is the order FindCandle expects for live updates.
        return bidTimeToVolume.Values.OrderBy(s => s.OpenTime).ToList();
    }

    /// <summary>
    /// Convert from exchange UTC time.
    /// </summary>
    /// <param name="request">Request.</param>
    /// <param name="openTime">Input time that needs be converted.</param>
    /// <returns>Converted time.</returns>
    private DateTime ConvertTimeForRequest(OuterCandlesRequest request, DateTime openTime)
    {
        // Times are snapped to a period boundary, with Period read as minutes, only for candles of
        // the Unknown type. Times for every other type pass through unchanged.
        if (request.CandleType == CandleTypes.Unknown)
        {
            return CandleExtensions.GetCandleOpenTime(_exchange, openTime, TimeSpan.FromMinutes((double)request.Period));
        }

        return openTime;
    }

    /// <summary>
    /// Check if specified candle is ask candle.
    /// </summary>
    /// <param name="candle">Candle.</param>
    /// <returns>Is ask candle.</returns>
    private static bool IsAskCandle(IDxCandle candle)
    {
        // Only a symbol price level that is set and nonzero marks an ask candle. Both NaN and 0
        // are treated as bid.
        return !double.IsNaN(candle.EventSymbol.PriceLevel) && candle.EventSymbol.PriceLevel != 0;
    }
}
