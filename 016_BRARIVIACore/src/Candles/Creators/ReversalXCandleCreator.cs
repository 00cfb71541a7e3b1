/*
 * Forms reversal bars from trades. _direction is 0 until the bar's span, including the current
 * trade, reaches Prove − 1 ticks with the trade at one extreme. That sets 1 for a new high or −1
 * for a new low. The bar then closes once price retraces Ticks − 1 ticks from that extreme, or the
 * session changes, and _direction returns to 0.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using System;
	using BRARIVIA.Core.Models;

	public sealed class ReversalXCandleCreator : TradesCandleCreator
	{
		private int _direction;
		private readonly int _ticks;
		private readonly int _prove;

		public ReversalXCandleCreator(Models.Contract contract, int ticks, int prove)
			: base(contract)
		{
			_ticks = ticks;
			_prove = prove;
		}

		public int Ticks => _ticks;
		public int Prove => _prove;

		protected override bool GetIsNewSession(VolumeCandle lastCandle, Models.Trade trade)
		{
			var isNewSession = IsNewSession(lastCandle.OpenTime, trade.Time);
			switch (_direction)
			{
				case -1:
					if (isNewSession
						|| (trade.Price - lastCandle.LowPrice) / Contract.TickSize >= Ticks - 1)
					{
						_direction = 0;
						return true;
					}

					return false;
				case 1:
					if (isNewSession
						|| (lastCandle.HighPrice - trade.Price) / Contract.TickSize >= Ticks - 1)
					{
						_direction = 0;
						return true;
					}

					return false;
			}

			if (isNewSession)
			{
				return true;
			}

			var maxPrice = Math.Max(lastCandle.HighPrice, trade.Price);
			var minPrice = Math.Min(lastCandle.LowPrice, trade.Price);
			// With tick 0.25 and Prove 5, a 1.00 span is 4 ticks and arms the direction; a span
			// reached by an inner trade arms nothing.
			if ((maxPrice - minPrice) / Contract.TickSize >= Prove - 1)
			{
				if (trade.Price == maxPrice)
				{
					_direction = 1;
				}
				else if (trade.Price == minPrice)
				{
					_direction = -1;
				}
			}

			return false;
		}
	}
}
