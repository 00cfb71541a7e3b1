/*
 * Groups trade ticks into price-level candles. A candle keeps growing while ticks on each side
 * stay at one price, and a new candle starts once either side moves. _nLow and _nHigh hold the
 * last price seen on each side, with zero meaning none yet. _isNAN records that the current candle
 * reached the minimum traded volume at a price. All work runs under one lock, so ticks from
 * several threads are applied one at a time.
 */
using OBVENO.DataFeedsCore;
using OBVENO.Types;

public sealed class PriceLevelBarBuilder : CandleCreator
{
	private int _nLow;
	private int _nHigh;
	private int _minTraded;
	/// <summary>
	/// When set, the next break appends a new candle instead of replacing the current one.
	/// </summary>
	private bool _isNAN;
	private readonly object _sync = new object();

	public PriceLevelBarBuilder(int minTraded, decimal barSize)
		: base(barSize, null)
	{
		_minTraded = minTraded;
	}

	public override void OnTick(Tick tick)
	{
		lock (_sync)
		{
			if (tick.Direction == TradeDirection.Between)
				return;
        
			// Sell ticks count as the up side and update _nLow, while all other ticks update
			// _nHigh.
			var isUp = tick.Direction == TradeDirection.Sell;
        
			if (!OBVENOCandles.HasCandles)
			{
				AddCandle(new Candle(tick.Time));
				OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.High = tick.Price;

				if (isUp)
				{
					_nLow = tick.Price;
				}
				else
				{
					_nHigh = tick.Price;
				}

				OBVENOCandles.LastCandle.CalculateTick(tick);

				if (isUp)
				{
					// Extends the candle one unit past the tick on its side. Open and Close then
					// follow whichever of Bid and Ask is larger, and are left as they are when the
					// two are equal.
					OBVENOCandles.LastCandle.High = tick.Price + 1;
				}
				else
				{
					OBVENOCandles.LastCandle.Low = tick.Price - 1;
				}

				if (OBVENOCandles.LastCandle.Bid > OBVENOCandles.LastCandle.Ask)
				{
					OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High;
					OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Low;
				}
				else if (OBVENOCandles.LastCandle.Bid < OBVENOCandles.LastCandle.Ask)
				{
					OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.Low;
					OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.High;
				}

				ReplaceLastCandle(OBVENOCandles.LastCandle);
			}
			else
			{
				// A new candle starts when a side's price differs from its last recorded price, or
				// when a tick lands on the other side's last price. Example: a sell at 100 sets
				// _nLow to 100; a later sell at 101 starts a candle, but another sell at 100 only
				// accumulates.
				if ((isUp && _nLow != 0 && _nLow != tick.Price) || (!isUp && _nHigh != 0 && _nHigh != tick.Price) ||
					(isUp && tick.Price == _nHigh) || (!isUp && tick.Price == _nLow))
				{
					// A candle that met the volume minimum is kept. Otherwise it is dropped and
					// replaced by the new one.
					if (_isNAN)
					{
						AddCandle(new Candle(tick.Time));
					}
					else
					{
						RemoveLastCandle();
						AddCandle(new Candle(tick.Time));
					}

					OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.High = tick.Price;
					// Both sides are cleared, so the new candle tracks only its own first tick.
					_nLow = _nHigh = 0;

					if (isUp)
					{
						_nLow = tick.Price;
					}
					else
					{
						_nHigh = tick.Price;
					}

					OBVENOCandles.LastCandle.CalculateTick(tick);
					
					if (isUp)
					{
						OBVENOCandles.LastCandle.High = tick.Price + 1;
					}
					else
					{
						OBVENOCandles.LastCandle.Low = tick.Price - 1;
					}

					if (OBVENOCandles.LastCandle.Bid > OBVENOCandles.LastCandle.Ask)
					{
						OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High;
						OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Low;
					}
					else if (OBVENOCandles.LastCandle.Bid < OBVENOCandles.LastCandle.Ask)
					{
						OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.Low;
						OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.High;
					}

					if (_isNAN)
					{
						ReplaceLastCandle(OBVENOCandles.LastCandle);
					}

					_isNAN = false;
				}
				else
				{
					if (isUp)
					{
						_nLow = tick.Price;
					}
					else
					{
						_nHigh = tick.Price;
					}

					OBVENOCandles.LastCandle.CalculateTick(tick);
					
					if (isUp)
					{
						OBVENOCandles.LastCandle.High = tick.Price + 1;
					}
					else
					{
						OBVENOCandles.LastCandle.Low = tick.Price - 1;
					}

					if (OBVENOCandles.LastCandle.Bid > OBVENOCandles.LastCandle.Ask)
					{
						OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High;
						OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Low;
					}
					else if (OBVENOCandles.LastCandle.Bid < OBVENOCandles.LastCandle.Ask)
					{
						OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.Low;
						OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.High;
					}

					UpdateLastCandle(OBVENOCandles.LastCandle);
				}

				// Only the volume at this tick's price in the latest candle is compared with the
				// minimum.
				if (OBVENOCandles.LastCandle[tick.Price].Vol >= _minTraded)
				{
					_isNAN = true;
				}
			}
		}
	}
}
