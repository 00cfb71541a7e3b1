/*
 * Builds range bars from ticks. A bar closes once price moves a fixed number of price units away,
 * and a jump across several ranges adds whole filler bars in between. OnTick keeps the upper and
 * lower trigger prices in two fields and updates them under a lock, so ticks are applied one at a
 * time. An empty series or a new day starts a fresh bar.
 */
using System;
using OBVENO.Types;

public sealed class RangeBarBuilder : CandleCreator
{
	public RangeBarBuilder(int bars, decimal rangeSize, InstrumentFeed feed)
		: base(rangeSize, feed)
	{
		// RangeSize comes from the bars argument and is at least 2, so the step candleRange =
		// RangeSize - 1 is at least 1.
		RangeSize = Math.Max(bars, 2);
	}

	private readonly object _locker = new object();
	private int _highPrice;
	private int _lowPrice;
	public int RangeSize;

	public override void OnTick(Tick t)
	{
		var candleRange = RangeSize - 1;

		lock (_locker)
		{
			if (!OBVENOCandles.HasCandles || IsNewDay(OBVENOCandles.LastCandle.BeginTime, t.Time))
			{
				var candle = new Candle(t.Time, 0) { Open = t.Price, Close = t.Price, Low = t.Price, High = t.Price };

				AddCandle(candle);

				// With a price of 100 and candleRange 4, the bar closes once a tick reaches 104 or
				// 96.
				_highPrice = t.Price + candleRange;
				_lowPrice = t.Price - candleRange;

				candle.CalculateTick(t);
				UpdateLastCandle(candle);
				ReplaceLastCandle(candle);
				return;
			}

			var last = OBVENOCandles.LastCandle;

			// A zero bound counts as unset and is rebuilt from the bars already in the series.
			if (_highPrice == 0 || _lowPrice == 0)
			{
				if (OBVENOCandles.Count == 1)
				{
					_highPrice = last.Open + candleRange;
					_lowPrice = last.Open - candleRange;
				}
				else
				{
					Candle prev;
					lock (OBVENOCandles.SyncRoot)
						prev = OBVENOCandles[OBVENOCandles.Count - 2];

					// After an up bar closing at 100 with candleRange 4, the next bar needs 104 to
					// continue up but 92 to reverse, two steps down.
					if (prev.Close > prev.Open)
					{
						_highPrice = prev.Close + candleRange;
						_lowPrice = prev.Close - candleRange * 2;
					}
					else
					{
						_highPrice = prev.Close + candleRange * 2;
						_lowPrice = prev.Close - candleRange;
					}
				}
			}
			
			if (t.Price >= _highPrice)
			{
				last.CalculateTick(t);
				var open = _highPrice - candleRange;
				if (last.Open != open)
					last.Open = open;
				// The finished bar gets an exact body: with a trigger of 104 and candleRange 4 it
				// opens at 100 and closes at 104, and the triggers move to 96 and 108.
				last.Close = _highPrice;
				_lowPrice = _highPrice - 2 * candleRange;
				_highPrice += candleRange;

				UpdateLastCandle(OBVENOCandles.LastCandle);

				while (t.Price >= _highPrice)
				{
					var candle = new Candle(t.Time, 0)
					{
						Open = _highPrice - candleRange,
						Close = _highPrice,
						Low = _highPrice - candleRange,
						High = _highPrice
					};
					
					AddCandle(candle);
					
					_lowPrice = _highPrice - 2 * candleRange;
					_highPrice += candleRange;

					ReplaceLastCandle(candle);
					UpdateLastCandle(candle);
				}
				
				// The triggering tick opens the next bar at its own price, which can lie above the
				// last filler close.
				var newCandle = new Candle(t.Time, 0) { Open = t.Price, Close = t.Price, Low = t.Price, High = t.Price };

				AddCandle(newCandle);
				ReplaceLastCandle(newCandle);
				UpdateLastCandle(newCandle);
				return;
			}

			if (t.Price <= _lowPrice)
			{
				last.CalculateTick(t);
				var open = _lowPrice + candleRange;
				if (last.Open != open)
					last.Open = open;
				last.Close = _lowPrice;

				_highPrice = _lowPrice + 2 * candleRange;
				_lowPrice -= candleRange;

				UpdateLastCandle(OBVENOCandles.LastCandle);
				
				while (t.Price <= _lowPrice)
				{
					var candle = new Candle(t.Time, 0)
					{
						Open = _lowPrice + candleRange,
						Close = _lowPrice,
						Low = _lowPrice,
						High = _lowPrice + candleRange,
					};

					AddCandle(candle);

					_highPrice = _lowPrice + 2 * candleRange;
					_lowPrice -= candleRange;

					ReplaceLastCandle(candle);
					UpdateLastCandle(candle);
				}
				
				var newCandle = new Candle(t.Time, 0) { Open = t.Price, Close = t.Price, Low = t.Price, High = t.Price };
				
				AddCandle(newCandle);
				ReplaceLastCandle(newCandle);
				UpdateLastCandle(newCandle);
				return;
			}

			OBVENOCandles.LastCandle.CalculateTick(t);
			
			UpdateLastCandle(OBVENOCandles.LastCandle);
		}
	}
}
