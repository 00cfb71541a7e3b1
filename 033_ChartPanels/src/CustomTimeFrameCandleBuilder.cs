/*
 * Turns a stream of ticks into OHLC candles of a fixed length. Each candle's start is aligned to
 * an open time supplied by the instrument's exchange. OnTick opens a candle on the first tick or
 * when the period boundary is crossed, then adds the tick to the last candle and publishes it.
 */
using System;
using OBVENO.Types;
using BRARIVIA.Core.Candles;
using Candle = OBVENO.Types.Candle;

#nullable enable

/// <summary>
/// Builds candles of a fixed period from incoming ticks.
/// </summary>
public sealed class CustomTimeFrameCandleBuilder : CandleCreator
{
    private readonly TimeSpan _timeFrame;
    private readonly object _locker = new object();
    public int PeriodMinutes = 5;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomTimeFrameCandleBuilder" /> class.
    /// </summary>
    /// <param name="minutes">The candle period in minutes.</param>
    /// <param name="open">The open value.</param>
    /// <param name="feed">The instrument feed.</param>
    public CustomTimeFrameCandleBuilder(int minutes, decimal open, InstrumentFeed feed)
        : base(open, feed)
    {
        _timeFrame = TimeSpan.FromMinutes(minutes);
        PeriodMinutes = minutes;
    }

    /// <inheritdoc/>
    public override void OnTick(Tick tick)
    {
        // Ticks are handled one at a time, so creating a new candle and updating the last one
        // cannot interleave between callers.
        lock (_locker)
        {
            if (!OBVENOCandles.HasCandles)
            {
                AddCandle(new Candle(GetFormattedTime(tick.Time), 0));
                OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.High = tick.Price;
            }

            bool isNewCandle;

            // Periods of 1440 and 10080 minutes are split by calendar day and week. Any other
            // period compares elapsed time: with 5 minutes, a candle begun at 10:00 is closed by a
            // tick at 10:05:00 but not by one at 10:04:59.
            switch (PeriodMinutes)
            {
                case 1440:
                    isNewCandle = IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time);
                    break;
                case 10080:
                    isNewCandle = IsNewWeek(OBVENOCandles.LastCandle.BeginTime, tick.Time);
                    break;
                default:
                    isNewCandle = tick.Time >= OBVENOCandles.LastCandle.BeginTime.AddMinutes(PeriodMinutes);
                    break;
            }

            if (isNewCandle)
            {
                AddCandle(new Candle(GetFormattedTime(tick.Time), 0));
                OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.High = tick.Price;
                ReplaceLastCandle(OBVENOCandles.LastCandle);
            }

            // This runs for every tick, including one that has just opened a candle whose prices
            // were preset to the tick price.
            OBVENOCandles.LastCandle.CalculateTick(tick);
            UpdateLastCandle(OBVENOCandles.LastCandle);
        }
    }

    /// <summary>
    /// Alignment uses the _timeFrame set in the constructor, while the boundary test reads the
    /// PeriodMinutes field.
    /// </summary>
    private DateTime GetFormattedTime(DateTime time)
    {
        BRARIVIA.Core.Models.Exchange exchange = Instrument.GetContract().Instrument.Exchange;

        var openTime = exchange.GetCandleOpenTime(time, _timeFrame);

        return openTime;
    }
}
