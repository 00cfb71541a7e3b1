/*
 * Builds candles that each hold a set number of ticks, and starts a new candle when the day
 * changes. Each tick is handled under a lock. The first tick seeds a candle with all four prices
 * equal to the tick price.
 */
using OBVENO.Types;

public sealed class TickCountCandleBuilder : CandleCreator
{
    /// <summary>
    /// The default of 144 is replaced by the constructor's range argument.
    /// </summary>
    public int TicksPerCandle = 144;

    private readonly object locker = new object();

    public TickCountCandleBuilder(int range, decimal d, InstrumentFeed datas)
        : base(d,datas)
    {
        TicksPerCandle = range;
    }

    public override void OnTick(Tick d)
    {
        lock (locker)
        {
            // The seeded candle then goes through the check below, like any existing candle.
            if (OBVENOCandles.HasCandles == false)
            {
                AddCandle(new Candle(d.Time));
                OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Open =
                    OBVENOCandles.LastCandle.Close = d.Price;
            }

            // A new candle starts on a new day or once the last candle's Ticks equals
            // TicksPerCandle. With TicksPerCandle = 3, a candle holding 3 ticks makes the next
            // tick open a new candle.
            if (IsNewDay(OBVENOCandles.LastCandle.BeginTime, d.Time)||
                OBVENOCandles.LastCandle.Ticks == TicksPerCandle)
            {  
                AddCandle(new Candle(d.Time));
                OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Open =
                    OBVENOCandles.LastCandle.Close = d.Price;
                OBVENOCandles.LastCandle.CalculateTick(d);
                // A newly opened candle is reported through ReplaceLastCandle, while a tick added
                // to an open candle goes through UpdateLastCandle.
                ReplaceLastCandle(OBVENOCandles.LastCandle);
            }
            else
            {
                OBVENOCandles.LastCandle.CalculateTick(d);
                UpdateLastCandle(OBVENOCandles.LastCandle);
            }
        }
    }
}
