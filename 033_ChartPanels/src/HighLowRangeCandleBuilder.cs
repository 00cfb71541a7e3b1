/*
 * Turns ticks into range candles: a tick extends the last candle unless the day changes or its
 * price moves more than PriceOffset above that candle's low or below its high, which opens a new
 * candle seeded at the tick's price.
 */
using OBVENO.Types;

public sealed class HighLowRangeCandleBuilder : CandleCreator
{
	public int PriceOffset = 4;
	private readonly object _sync = new();

	public HighLowRangeCandleBuilder(int priceOffset, decimal tickSize, InstrumentFeed feed) : base(tickSize, feed) => PriceOffset = priceOffset;

	/// <inheritdoc />
	public override void OnTick(Tick tick)
	{
		// Keeps the check on LastCandle and the append or update that follows it from interleaving
		// across threads.
		lock (_sync)
		{
			if (!OBVENOCandles.HasCandles)
			{
				AddCandle(new Candle(tick.Time, 0));
				OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = tick.Price;
			}

			// Example: with Low 100 and PriceOffset 4, a tick at 104.5 starts a new candle and a
			// tick at 104 does not.
			if (IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time) || tick.Price > OBVENOCandles.LastCandle.Low + PriceOffset)
			{
				AddCandle(new Candle(tick.Time, 0));
				OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = tick.Price;
				OBVENOCandles.LastCandle.CalculateTick(tick);
				ReplaceLastCandle(OBVENOCandles.LastCandle);
			}
			else
			{
				if (tick.Price < OBVENOCandles.LastCandle.High - PriceOffset)
				{
					AddCandle(new Candle(tick.Time, 0));
					OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = tick.Price;
					OBVENOCandles.LastCandle.CalculateTick(tick);
					ReplaceLastCandle(OBVENOCandles.LastCandle);
				}
				else
				{
					OBVENOCandles.LastCandle.CalculateTick(tick);
					UpdateLastCandle(OBVENOCandles.LastCandle);
				}
			}
		}
	}
}
