/*
 * Builds renko bricks from trades. _maxPrice and _minPrice hold the next up and down triggers. A
 * trade at or past a trigger finishes the current brick at that trigger, emits full filler bricks
 * for any gap, and opens a new brick at the trade. A down trigger sits two bricks away after an up
 * brick, and an up trigger two bricks away after a down brick.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using System;
	using BRARIVIA.Core.Models;

	public sealed class RenkoCandleCreator : TradesCandleCreator
	{
		private decimal _maxPrice;
		private decimal _minPrice;
		private readonly decimal _range;

		public RenkoCandleCreator(Contract contract, int range)
			: base(contract)
		{
			// The size is one tick less than requested, with a minimum of one tick: range 2 gives
			// 1 tick, and 5 gives 4 ticks.
			_range = contract.TickSize * (Math.Max(range, 2) - 1);
			MaxCandles = 3;
		}

		public decimal Range => _range;

		protected override void OnProcess(Trade trade)
		{
			if (LastCandle == null || IsNewSession(LastCandle.OpenTime, trade.Time))
			{
				if (LastCandle != null)
				{
					RaiseCandleFinished(LastCandle);
				}

				var candle = LastCandle = CreateCandle(trade);
				Add(candle);

				UpdateCandle(LastCandle, trade);

				RaiseCandleCreated(LastCandle);

				_maxPrice = trade.Price + Range;
				_minPrice = trade.Price - Range;

				return;
			}

			// A zero trigger means the triggers are unset, so they are rebuilt from existing
			// bricks. After an up brick closing at 100 with Range 1, they become 101 and 98.
			if (_maxPrice == 0 || _minPrice == 0)
			{
				if (Candles.Count == 1)
				{
					_maxPrice = LastCandle.OpenPrice + Range;
					_minPrice = LastCandle.OpenPrice - Range;
				}
				else
				{
					var preLastCandle = Candles[Candles.Count - 2];
					if (preLastCandle.ClosePrice > preLastCandle.OpenPrice)
					{
						_maxPrice = preLastCandle.ClosePrice + Range;
						_minPrice = preLastCandle.ClosePrice - Range * 2;
					}
					else
					{
						_maxPrice = preLastCandle.ClosePrice + Range * 2;
						_minPrice = preLastCandle.ClosePrice - Range;
					}
				}
			}

			// Sets the close and, if an open is given, the open and a high and low ordered from
			// those two. It adds price info for the open and, if it is missing, for the close.
			void SetPrice(VolumeCandle c, decimal? op, decimal cl)
			{
				c.ClosePrice = cl;
				if (op != null)
				{
					c.OpenPrice = op.Value;
					if (op > cl)
					{
						c.HighPrice = op.Value;
						c.LowPrice = cl;
					}
					else
					{
						c.HighPrice = cl;
						c.LowPrice = op.Value;
					}

					c.AddPriceInfo(new PriceInfo { Price = op.Value });
				}

				if (c.TryGetPriceInfo(cl) == null)
				{
					c.AddPriceInfo(new PriceInfo { Price = cl });
				}
			}

			if (trade.Price >= _maxPrice)
			{
				UpdateCandle(LastCandle, trade);

				// The finished brick's open is forced to one brick below its close, whatever the
				// first trade was.
				var o = _maxPrice - Range;
				if (LastCandle.OpenPrice != o)
				{
					LastCandle.OpenPrice = o;
				}

				LastCandle.ClosePrice = _maxPrice;

				RaiseCandleFinished(LastCandle);

				// E.g. with a trigger of 101 and Range 1, the next triggers are 99 down and 102
				// up.
				_minPrice = _maxPrice - (2 * Range);
				_maxPrice += Range;

				// A trade at 103.5 with an up trigger of 102 adds bricks 101→102 and 102→103, and
				// stops once the trigger reaches 104.
				while (trade.Price >= _maxPrice)
				{
					LastCandle = CreateCandle(trade);
					Add(LastCandle);

					SetPrice(LastCandle, _maxPrice - Range, _maxPrice);
					RaiseCandleCreated(LastCandle);

					RaiseCandleFinished(LastCandle);

					_minPrice = _maxPrice - (2 * Range);
					_maxPrice += Range;
				}

				// The open brick gets its open from CreateCandle(trade), and SetPrice only sets
				// its close to the trade price.
				LastCandle = CreateCandle(trade);
				Add(LastCandle);

				SetPrice(LastCandle, null, trade.Price);
				RaiseCandleCreated(LastCandle);
			}
			else if (trade.Price <= _minPrice)
			{
				UpdateCandle(LastCandle, trade);

				// This mirrors the upward case, with the open forced one brick above the close.
				var o = _minPrice + Range;
				if (LastCandle.OpenPrice != o)
				{
					LastCandle.OpenPrice = o;
				}

				LastCandle.ClosePrice = _minPrice;

				RaiseCandleFinished(LastCandle);

				_maxPrice = _minPrice + (2 * Range);
				_minPrice -= Range;

				while (trade.Price <= _minPrice)
				{
					LastCandle = CreateCandle(trade);
					Add(LastCandle);

					SetPrice(LastCandle, _minPrice + Range, _minPrice);
					RaiseCandleCreated(LastCandle);
					RaiseCandleFinished(LastCandle);

					_maxPrice = _minPrice + (2 * Range);
					_minPrice -= Range;
				}

				LastCandle = CreateCandle(trade);
				Add(LastCandle);

				SetPrice(LastCandle, null, trade.Price);
				RaiseCandleCreated(LastCandle);
			}
			else
			{
				UpdateCandle(LastCandle, trade);
				RaiseCandleChanged(LastCandle);
			}
		}

		/// <summary>
		/// Bricks are decided in OnProcess, so this hook throws if called.
		/// </summary>
		protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
		{
			throw new NotSupportedException();
		}
	}
}
