/*
 * Groups incoming ticks into candles that end on a volume limit or a day change, with all tick
 * handling serialised on a private lock. Each tick either extends the last candle or starts a new
 * one seeded at the tick price.
 */
using System.Threading;
using OBVENO.DataFeedsCore;
using OBVENO.Types;

public sealed class VolumeCandleBuilder : CandleCreator
{
	public VolumeCandleBuilder(int maxVolume, decimal vol, InstrumentFeed feed) : base(vol, feed)
	{
		MaxVolume = maxVolume;
	}

	public override void OnTick(Tick tick)
	{
		object thisLock = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(thisLock, ref lockTaken);
			int open;
			int close;
			int low;
			// The first tick seeds a candle with open, high, low and close all at its price, then
			// still goes through the checks below.
			if (!OBVENOCandles.HasCandles)
			{
				AddCandle(new Candle(tick.Time, 0));
				Candle lastCandle = OBVENOCandles.LastCandle;
				Candle lastCandle2 = OBVENOCandles.LastCandle;
				Candle lastCandle3 = OBVENOCandles.LastCandle;
				OBVENOCandles.LastCandle.Open = (open = tick.Price);
				lastCandle3.Close = (close = open);
				lastCandle2.Low = (low = close);
				lastCandle.High = low;
			}

			// The limit is tested before the tick is applied, so the tick that reaches MaxVolume
			// stays in the old candle; with a limit of 144, a candle at 140 takes a tick of 10 and
			// the next tick opens a new one.
			if (IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time) || OBVENOCandles.LastCandle.Volume >= (decimal)MaxVolume)
			{
				AddCandle(new Candle(tick.Time, 0));
				Candle lastCandle4 = OBVENOCandles.LastCandle;
				Candle lastCandle5 = OBVENOCandles.LastCandle;
				Candle lastCandle6 = OBVENOCandles.LastCandle;
				OBVENOCandles.LastCandle.Open = (open = tick.Price);
				lastCandle6.Close = (close = open);
				lastCandle5.Low = (low = close);
				lastCandle4.High = low;
				OBVENOCandles.LastCandle.CalculateTick(tick);
				ReplaceLastCandle(OBVENOCandles.LastCandle);
				return;
			}
			OBVENOCandles.LastCandle.CalculateTick(tick);
			UpdateLastCandle(OBVENOCandles.LastCandle);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(thisLock);
			}
		}
	}

	/// <summary>
	/// The constructor overwrites this initial 144 with its maxVolume argument.
	/// </summary>
	public int MaxVolume = 144;

	private readonly object syncRoot = new object();
}
