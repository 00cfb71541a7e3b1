/*
 * Turns candle batches pushed by an ICandleProvider into candles of the CandleCreator base series.
 * The constructor subscribes to the provider's NewCandles event and Dispose unsubscribes. In
 * between, only batches tagged with the current request id are applied, and each candle in them is
 * either merged into an existing candle with the same open time or appended as a new one.
 */
#nullable disable
using OBVENO.Types;
using BRARIVIA.Core.Candles;
using System;

public sealed class CandleProviderAdapter : CandleCreator, IDisposable
{
    private readonly ICandleProvider _candleProvider;
    private readonly InstrumentFeed _indicator;
    /// <summary>
    /// Id of the batch this adapter accepts. It starts at 0, so until SetRequestId is called only
    /// batches tagged 0 are applied.
    /// </summary>
    private long _requestId;

    public CandleProviderAdapter(ICandleProvider candleProvider, decimal tickSize, InstrumentFeed indicator)
        : base(tickSize, indicator)
    {
        if (candleProvider == null) throw new ArgumentNullException(nameof (candleProvider));
        if (indicator == null) throw new ArgumentNullException(nameof (indicator));
        _indicator = indicator;
        _candleProvider = candleProvider;
        _candleProvider.NewCandles += new Action<ICandleProvider, OuterCandles>(newCandles);
    }

    public long GetRequestId()
    {
        return _requestId;
    }

    public void SetRequestId(long requestId)
    {
        _requestId = requestId;
    }

    private void newCandles(ICandleProvider sender, OuterCandles outerCandles)
    {
        if (outerCandles.OuterCandlesRequest.RequestId != GetRequestId())
            return;
        foreach (VolumeCandle candle1 in outerCandles.Candles)
        {
            // Only aggregated batches look for an existing candle to merge into; otherwise every
            // incoming candle is treated as new.
            var outerCandle = !outerCandles.OuterCandlesRequest.AggregatedCandles ? null : GetNotLastObvenoCandle(candle1);
            if (!(outerCandle == null))
            {
                OBVENO.Types.Candle updatedCandle = TradeDataConverters.ToCandle(candle1, _indicator, outerCandle);
                UpdateLastCandle(updatedCandle);
                continue;
            }
            OBVENO.Types.Candle candle = TradeDataConverters.ToCandle(candle1, _indicator, null);
            AddCandle(candle);
            ReplaceLastCandle(candle);
        }
    }

    private OBVENO.Types.Candle GetNotLastObvenoCandle(VolumeCandle volumeCandle)
    {
        lock (OBVENOCandles.SyncRoot)
        {
            // Scans from the newest candle backwards under the series lock and stops at the first
            // candle that opens earlier, which relies on the list being ordered by BeginTime.
            // Example: with candles at 10:00, 10:01 and 10:02, an incoming 10:01 matches index 1,
            // while 10:03 meets 10:02 first and gets null.
            for (int index = OBVENOCandles.Count - 1; index >= 0; --index)
            {
                var candle = OBVENOCandles[index];
                if (candle.BeginTime == volumeCandle.OpenTime)
                    return candle;
                if (candle.BeginTime < volumeCandle.OpenTime)
                    break;
            }
        }
        return null;
    }

    public void Dispose()
    {
        this._candleProvider.NewCandles -= new Action<ICandleProvider, OuterCandles>(this.newCandles);
    }
}
