/*
 * Groups ticks into candles and starts a new one when a new trading day begins or when the last
 * candle's Ask minus Bid, in absolute value, reaches maxCandleRange. Each tick is handled under
 * one lock, so seeding, rolling over and updating happen as one step.
 */
using System;
using OBVENO.Types;

/// <summary>
/// 按买卖量差值分割的K线生成器
/// </summary>
/// <remarks>
/// 功能：在新交易日或买卖量差值达到上限时开始新K线
/// </remarks>
public sealed class DeltaCandleBuilder : CandleCreator
{
    public int maxCandleRange = 144;
    private readonly object _syncRoot = new object();

    public DeltaCandleBuilder(int maxCandleRange, decimal tickSize, InstrumentFeed feed)
        : base(tickSize, feed)
    {
        this.maxCandleRange = maxCandleRange;
    }

    public override void OnTick(Tick tick)
    {
        lock (_syncRoot)
        {
            if (!OBVENOCandles.HasCandles)
            {
                AddCandle(new Candle(tick.Time, 0));
                OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = tick.Price;
            }

            // The limit is checked against totals from earlier ticks. With 144, a candle at Ask
            // 200 and Bid 50 (150) keeps the tick that got it there, and the following tick opens
            // the new candle.
            if (IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time) || Math.Abs(OBVENOCandles.LastCandle.Ask - OBVENOCandles.LastCandle.Bid) >= maxCandleRange)
            {
                AddCandle(new Candle(tick.Time, 0));
                OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = tick.Price;
                OBVENOCandles.LastCandle.CalculateTick(tick);
                ReplaceLastCandle(OBVENOCandles.LastCandle);
                return;
            }

            OBVENOCandles.LastCandle.CalculateTick(tick);
            UpdateLastCandle(OBVENOCandles.LastCandle);
        }
    }
}
