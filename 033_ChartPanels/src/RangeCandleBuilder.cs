/*
 * Builds range candles from a tick stream, one tick at a time under a private lock. A candle takes
 * in ticks until its high-low span reaches barTicks - 1. After that it closes on a new day, or on
 * a pullback of reversalTicks - 1 from the extreme it ended at, and the closing tick opens the
 * next candle.
 */
#nullable disable
using OBVENO.Types;

public sealed class RangeCandleBuilder : CandleCreator
{
    public int reversalTicks = 4;
    private readonly object _syncRoot = new object();
    /// <summary>
    /// Range state of the current candle: 0 while the span is still short, 1 once the span was
    /// reached at its high, -1 once reached at its low.
    /// </summary>
    private int _actual;
    public int barTicks = 7;

    public RangeCandleBuilder(int reversalTicks, int barTicks, decimal tickSize, InstrumentFeed instrumentFeed)
        : base(tickSize, instrumentFeed)
    {
        this.reversalTicks = reversalTicks;
        this.barTicks = barTicks;
    }

    public override void OnTick(Tick tick)
    {
        try
        {
            lock (_syncRoot)
            {
                #region First Candle

                // The very first tick only opens a candle with open, high, low and close all set
                // to its price.
                if (OBVENOCandles.HasCandles == false)
                {
                    AddCandle(new Candle(tick.Time, 0));

                    OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = tick.Price;
                    ReplaceLastCandle(OBVENOCandles.LastCandle);
                    return;
                }

                #endregion

                var isNewDay = IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time);

                if (_actual == 1)
                {
                    // Example with reversalTicks 4: a high of 106 and a tick at 103 give 3 >= 3,
                    // so the candle closes; a tick at 104 is just added.
                    if (isNewDay == true || OBVENOCandles.LastCandle.High - tick.Price >= reversalTicks - 1)
                    {
                        // Finish
                        OBVENOCandles.LastCandle.LastTime = tick.Time;
                        AddCandle(new Candle(tick.Time, 0));
                        OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = tick.Price;
                        // The closing tick is counted in the new candle, not in the one it
                        // finished, and _actual goes back to 0 so the new candle starts short
                        // again.
                        OBVENOCandles.LastCandle.CalculateTick(tick);
                        _actual = 0;
                        ReplaceLastCandle(OBVENOCandles.LastCandle);
                        return;
                    }

                    OBVENOCandles.LastCandle.CalculateTick(tick);
                }
                else if (_actual == -1)
                {
                    if (isNewDay == true || tick.Price - OBVENOCandles.LastCandle.Low >= reversalTicks - 1)
                    {
                        // Finish
                        OBVENOCandles.LastCandle.LastTime = tick.Time;
                        AddCandle(new Candle(tick.Time, 0));
                        OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = tick.Price;
                        OBVENOCandles.LastCandle.CalculateTick(tick);
                        _actual = 0;
                        ReplaceLastCandle(OBVENOCandles.LastCandle);
                        return;
                    }

                    OBVENOCandles.LastCandle.CalculateTick(tick);
                }
                else
                {
                    OBVENOCandles.LastCandle.CalculateTick(tick);
                    // Example with barTicks 7: a low of 100 and a high of 106 give 6 >= 6, so a
                    // tick at 106 sets 1 and a tick at 100 sets -1; a tick between them leaves the
                    // state unchanged.
                    if (OBVENOCandles.LastCandle.High - OBVENOCandles.LastCandle.Low >= barTicks - 1)
                    {
                        _actual = tick.Price == OBVENOCandles.LastCandle.High ? 1 : tick.Price == OBVENOCandles.LastCandle.Low ? -1 : _actual;
                    }
                }

                UpdateLastCandle(OBVENOCandles.LastCandle);
            }
        }
        catch
        {
        }
    }
}
