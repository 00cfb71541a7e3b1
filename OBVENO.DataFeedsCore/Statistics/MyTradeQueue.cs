namespace OBVENO.DataFeedsCore.Statistics
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A position built from fills, first in, first out: a fill against the position closes the
	/// oldest open lots first, and what goes past flat opens the other way. Volume is signed (short
	/// below zero); AveragePrice is the volume-weighted price of the lots still open.
	/// </summary>
	public class MyTradeQueue
	{
		private readonly LinkedList<(decimal Volume, decimal Price)> _lots = new LinkedList<(decimal Volume, decimal Price)>();

		public decimal Volume { get; private set; }

		public decimal AveragePrice { get; private set; }

		public void Process(MyTrade trade)
		{
			var remaining = trade.OrderDirection == OrderDirections.Buy ? trade.Volume : -trade.Volume;

			while (remaining != 0 && _lots.First != null && Math.Sign(_lots.First.Value.Volume) != Math.Sign(remaining))
			{
				var lot = _lots.First.Value;
				if (Math.Abs(lot.Volume) > Math.Abs(remaining))
				{
					_lots.First.Value = (lot.Volume + remaining, lot.Price);
					remaining = 0;
				}
				else
				{
					remaining += lot.Volume;
					_lots.RemoveFirst();
				}
			}

			if (remaining != 0)
				_lots.AddLast((remaining, trade.Price));

			Volume = _lots.Sum(l => l.Volume);
			AveragePrice = Volume == 0 ? 0m : _lots.Sum(l => Math.Abs(l.Volume) * l.Price) / Math.Abs(Volume);
		}
	}
}
