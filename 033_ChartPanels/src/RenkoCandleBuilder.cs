/// <summary>
/// Builds Renko-style candles from ticks under a private lock. The first tick seeds a candle with
/// all four prices equal to that tick's price. Each later tick is compared with the last candle's
/// open and with a reference open, which is the second-to-last candle's open only when more than
/// two candles exist and the last candle's open otherwise. A new day, or a price beyond both opens
/// by more than TickOffset in either direction, starts a fresh candle at the tick price. Any other
/// tick updates the last candle. For example, with opens 100 and 98 and TickOffset 4, a price of
/// 105 starts a new candle, and 103 updates the last one.
/// </summary>
public sealed class RenkoCandleBuilder : CandleCreator
{
    public int TickOffset = 4;
    private readonly object _syncRoot = new object();

    public RenkoCandleBuilder(int tickOffset, decimal tickSize, InstrumentFeed feed) : base(tickSize, feed) => TickOffset = tickOffset;

    public override void OnTick(OBVENO.Types.Tick tick) {
        lock (_syncRoot) {
            if (!OBVENOCandles.HasCandles) {
                AddCandle(new OBVENO.Types.Candle(tick.Time, 0));
                OBVENO.Types.Candle first = OBVENOCandles.LastCandle;
                first.Open = tick.Price;
                first.Close = tick.Price;
                first.Low = tick.Price;
                first.High = tick.Price;
            }

            bool isNewDay = IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time);
            decimal previousOpen = OBVENOCandles.LastCandle.Open;
            lock (OBVENOCandles.SyncRoot) {
                if (OBVENOCandles.Count > 2) {
                    previousOpen = OBVENOCandles[OBVENOCandles.Count - 2].Open;
                }
            }

            if (isNewDay || tick.Price > OBVENOCandles.LastCandle.Open + TickOffset & tick.Price > previousOpen + TickOffset) {
                AddCandle(new OBVENO.Types.Candle(tick.Time, 0));
                OBVENO.Types.Candle upCandle = OBVENOCandles.LastCandle;
                upCandle.Open = tick.Price;
                upCandle.Close = tick.Price;
                upCandle.Low = tick.Price;
                upCandle.High = tick.Price;
                upCandle.CalculateTick(tick);
                ReplaceLastCandle(OBVENOCandles.LastCandle);
                return;
            }

            if (tick.Price < OBVENOCandles.LastCandle.Open - TickOffset & tick.Price < previousOpen - TickOffset) {
                AddCandle(new OBVENO.Types.Candle(tick.Time, 0));
                OBVENO.Types.Candle downCandle = OBVENOCandles.LastCandle;
                downCandle.Open = tick.Price;
                downCandle.Close = tick.Price;
                downCandle.Low = tick.Price;
                downCandle.High = tick.Price;
                downCandle.CalculateTick(tick);
                ReplaceLastCandle(OBVENOCandles.LastCandle);
                return;
            }

            OBVENOCandles.LastCandle.CalculateTick(tick);
            UpdateLastCandle(OBVENOCandles.LastCandle);
        }
    }
}
