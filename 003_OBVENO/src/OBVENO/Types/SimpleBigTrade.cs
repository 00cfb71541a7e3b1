/*
 * Groups ticks into one trade, summing Volume and OI as each tick is added and tracking the first
 * and last tick. The constructor's tick is both first and last, and GetCopy gives the copy its own
 * list of the same ticks.
 */
using System.Collections.Generic;
using OBVENO.DataFeedsCore;

namespace OBVENO.Types
{
	public class SimpleBigTrade
	{
		public SimpleBigTrade()
		{
		}

		public SimpleBigTrade(Tick t, byte id)
		{
			ID = id;
			FirstTick = t;
			AddTick(t);
		}

		public decimal Volume;

		public byte ID;

		public decimal OI;

		public bool IsAdded;

		public Tick FirstTick;

		public Tick LastTick;

		public List<Tick> Ticks = new List<Tick>();

		public void AddTick(Tick t)
		{
			OI += t.OI;
			LastTick = t;
			Ticks.Add(t);
			Volume += t.Volume;
		}

		public SimpleBigTrade GetCopy() => new SimpleBigTrade
		{
			Volume = Volume,
			IsAdded = IsAdded,
			ID = ID,
			FirstTick = FirstTick,
			LastTick = LastTick,
			Ticks = Ticks.GetRange(0, Ticks.Count)
		};
	}
}
