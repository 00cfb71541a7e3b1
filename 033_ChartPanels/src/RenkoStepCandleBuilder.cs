/*
 * Builds Renko-style bricks from ticks. A tick either updates the last candle or, once price moves
 * more than PriceStep past both the last candle's open and a reference open, closes the last
 * candle and starts a new one at the tick price. A new day also starts a fresh candle and records
 * the candle count, so the reference open is never taken from before the day boundary. All work in
 * OnTick runs under a private lock, and the candle list's own SyncRoot is held while the earlier
 * candle is read.
 */
using OBVENO.Types;

/// <summary>
/// 砖形图K线构建器
/// </summary>
public sealed class RenkoStepCandleBuilder : CandleCreator
{
	/// <summary>
	/// This is the candle count right after the day's first candle; the candle before the last is
	/// used only once the count is more than one past this value.
	/// </summary>
	private int _firstTickIndex;

	/// <summary>
	/// 砖块的价格步长
	/// </summary>
	public int PriceStep = 4;

	private readonly object _synRoot = new object();

	public RenkoStepCandleBuilder(int tick, decimal s, InstrumentFeed instrumentFeed)
		: base(s, instrumentFeed)
	{
		PriceStep = tick;
	}

	public override void OnTick(Tick trade)
	{
		lock (_synRoot)
		{
			// The very first tick, or the first tick of a new day, opens a flat candle at the tick
			// price and returns without any brick checks.
			if (OBVENOCandles.Count == 0 ||
				IsNewDay(OBVENOCandles.LastCandle.BeginTime, trade.Time))
			{
				//New candle
				AddCandle(new Candle(trade.Time, 0));
				OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = trade.Price;
				OBVENOCandles.LastCandle.CalculateTick(trade);
				_firstTickIndex = OBVENOCandles.Count;
				UpdateLastCandle(OBVENOCandles.LastCandle);
				return;
			}

			var lastCandleOpen = OBVENOCandles.LastCandle.Open;
			int lastPriceLow;
			lock (OBVENOCandles.SyncRoot)
			{
				// Example: if the day's first candle brings Count to 5, _firstTickIndex is 5. At
				// Count 5 or 6 the last candle's own open is used; at Count 7 the open at index 5
				// is used. Count > 2 also keeps that index valid.
				if (OBVENOCandles.Count > _firstTickIndex + 1 && OBVENOCandles.Count > 2)
				{
					lastPriceLow = OBVENOCandles[OBVENOCandles.Count - 2].Open;
				}
				else
				{
					lastPriceLow = lastCandleOpen;
				}
			}

			//Up candle
			if (trade.Price > OBVENOCandles.LastCandle.Open + PriceStep &
				trade.Price > lastPriceLow + PriceStep)
			{
				var calcClose = OBVENOCandles.LastCandle.Open + PriceStep;
				if (lastPriceLow + PriceStep > calcClose)
				{
					calcClose = lastPriceLow + PriceStep;
				}

				OBVENOCandles.LastCandle.Close = calcClose;
				OBVENOCandles.LastCandle.High = trade.Price;
				AddCandle(new Candle(trade.Time, 0));
				OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = trade.Price;
				OBVENOCandles.LastCandle.CalculateTick(trade);
				ReplaceLastCandle(OBVENOCandles.LastCandle);
				return;

			}

			// Mirrors the up case: calcClose ends as the lower of the two open-minus-step levels,
			// and the closed candle's Low takes the tick price.
			if (trade.Price < OBVENOCandles.LastCandle.Open - PriceStep &
				trade.Price < lastPriceLow - PriceStep)
			{
				var calcClose = OBVENOCandles.LastCandle.Open - PriceStep;
				if (OBVENOCandles.LastCandle.Open - PriceStep > lastPriceLow - PriceStep)
				{
					calcClose = lastPriceLow - PriceStep;
				}

				OBVENOCandles.LastCandle.Close = calcClose;
				OBVENOCandles.LastCandle.Low = trade.Price;
				AddCandle(new Candle(trade.Time, 0));
				OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = trade.Price;
				OBVENOCandles.LastCandle.CalculateTick(trade);
				ReplaceLastCandle(OBVENOCandles.LastCandle);
				return;
			}

			// A tick within the band only updates the current candle.
			OBVENOCandles.LastCandle.CalculateTick(trade);
			UpdateLastCandle(OBVENOCandles.LastCandle);
		}
	}
}
