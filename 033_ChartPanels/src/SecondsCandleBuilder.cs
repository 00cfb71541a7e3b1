/*
 * Groups ticks into candles that span a fixed number of seconds, handling each tick under a lock.
 * The first tick opens a candle, and so does a tick on a new day or at or past the candle's begin
 * time plus the period. Every tick is then folded into the last candle, whose begin time is
 * rounded down to a multiple of the period.
 */
using OBVENO.Types;

/// <summary>
/// Тиковый таймфрейм который строится по секунднам.
/// </summary>
public sealed class SecondsCandleBuilder : CandleCreator
{
    public int PeriodSeconds = 5;
    private readonly object locker = new object();

    public SecondsCandleBuilder(int seconds, decimal tickSize, InstrumentFeed parent)
        : base(tickSize, parent)
    {
        this.PeriodSeconds = seconds;
    }

    public override void OnTick(Tick tick)
    {
        lock (this.locker)
        {
            if (!this.OBVENOCandles.HasCandles)
            {
                this.AddCandle(new Candle(this.GetTickTime(tick.Time)));
                this.OBVENOCandles.LastCandle.High = this.OBVENOCandles.LastCandle.Low = this.OBVENOCandles.LastCandle.Close = this.OBVENOCandles.LastCandle.Open = tick.Price;
            }

            // With a 5-second period and a candle beginning at 10:00:05, a tick at 10:00:09.999
            // stays in it, while one at 10:00:10.000 opens a new candle.
            if (this.IsNewDay(this.OBVENOCandles.LastCandle.BeginTime, tick.Time) || tick.Time >= this.OBVENOCandles.LastCandle.BeginTime.AddSeconds(this.PeriodSeconds))
            {
                this.AddCandle(new Candle(this.GetTickTime(tick.Time)));
                this.OBVENOCandles.LastCandle.Open = this.OBVENOCandles.LastCandle.Close = this.OBVENOCandles.LastCandle.Low = this.OBVENOCandles.LastCandle.High = tick.Price;
                this.ReplaceLastCandle(this.OBVENOCandles.LastCandle);
            }

            this.OBVENOCandles.LastCandle.CalculateTick(tick);
            this.UpdateLastCandle(this.OBVENOCandles.LastCandle);
        }
    }

    private DateTime GetTickTime(DateTime tickTime)
    {
        var result = tickTime;
#pragma warning disable CA1305 // Specify IFormatProvider
        // Drops the fraction of a second, then the loop subtracts the whole seconds since the
        // default DateTime modulo the period. For 5 seconds, 10:00:07.345 becomes 10:00:07 and
        // then 10:00:05.
        result = result.AddTicks(-(result.Ticks % TimeSpan.TicksPerSecond));
        var ix = result - new DateTime();
        while (ix.TotalSeconds % this.PeriodSeconds != 0)
        {
            var addSec = Convert.ToInt32(ix.TotalSeconds % this.PeriodSeconds);
            result = result.AddSeconds(-addSec);
            result = result.AddMilliseconds(-result.Millisecond);
            ix = result - new DateTime();
        }
#pragma warning restore CA1305 // Specify IFormatProvider
        return result;
    }

    public override string TimeFrameName => "Tick " + this.PeriodSeconds + " sec";
    public override int FixedPeriod => this.PeriodSeconds;
}
