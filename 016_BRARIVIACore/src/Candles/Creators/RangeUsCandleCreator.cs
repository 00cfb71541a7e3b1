/*
 * Builds range bars from trades using two distances: a trend distance on the side the last bar
 * moved and a reversal distance on the opposite side. OnProcess replaces the base flow. At each
 * new session it skips trades until one lands on a multiple of the open offset, then opens a bar.
 * Later trades either extend that bar or, once they leave the band [_lowerBorder, _upperBorder],
 * close it at the crossed border and open a new bar there. MoveExternalCandle runs once, on the
 * first in-session trade, to rebuild the band from the bar before the last.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using System;
	using OBVENO.DataFeedsCore;
	using BRARIVIA.Core.Models;

	public sealed class RangeUsCandleCreator : TradesCandleCreator
	{
		private decimal _upperBorder;
		private readonly PriceInfo _priceInfo = new PriceInfo();

		/// <summary>
		/// While false, trades are dropped until one meets the open-offset alignment; it is cleared
		/// again at every new session.
		/// </summary>
		private bool _start = true;
		/// <summary>
		/// Lets MoveExternalCandle act only once per instance; it is cleared on its first call.
		/// </summary>
		private bool _externalMode = true;

		private decimal _lowerBorder;
		private readonly decimal _openTick;
		private readonly decimal _tickTrend;
		private readonly decimal _tickRevers;

		public RangeUsCandleCreator(Models.Contract contract, int openOffset, int tickTrend, int tickReversal)
			: base(contract)
		{
			// All three distances are in price units, e.g. tick 0.25 with openOffset 4 gives 1.00.
			_openTick = contract.TickSize * openOffset;
			_tickTrend = contract.TickSize * tickTrend;
			_tickRevers = contract.TickSize * tickReversal;
			MaxCandles = 3;
		}

		public decimal OpenOffset => _openTick;
		public decimal TickTrend => _tickTrend;
		public decimal TickReversal => _tickRevers;

		protected override void OnProcess(Models.Trade trade)
		{
			var isNewSession = LastCandle is null || IsNewSession(LastCandle.OpenTime, trade.Time);
			if (isNewSession)
			{
				_start = false;
			}

			if (!_start)
			{
				if (OpenOffset != decimal.Zero)
				{
					// With OpenOffset 1.00, a trade at 100.00 starts the session bar, while 100.25
					// is ignored and the next trade is checked.
					if (trade.Price % OpenOffset == decimal.Zero)
					{
						_start = true;
					}
				}
				else
				{
					_start = true;
				}
			}

			if (!_start)
			{
				return;
			}

			if (isNewSession)
			{
				if (LastCandle is not null)
				{
					RaiseCandleFinished(LastCandle);
				}

				var candle = LastCandle = CreateCandle(trade);
				Add(candle);
				UpdateCandle(LastCandle!, trade);
				RaiseCandleCreated(LastCandle!);

				// The first band is symmetric with the trend distance on both sides, e.g. price
				// 100 and TickTrend 2 give 98..102.
				_upperBorder = trade.Price + TickTrend;
				_lowerBorder = trade.Price - TickTrend;
			}
			else
			{
				MoveExternalCandle();
				var upperTick = trade.Price > _upperBorder;
				var lowerTick = trade.Price < _lowerBorder;
				if (upperTick || lowerTick)
				{
					// Clamps to the crossed border, so a jump to 102.75 over an upper border of
					// 102 still closes the bar at 102.
					var price = upperTick
						? Math.Min(trade.Price, _upperBorder)
						: Math.Max(trade.Price, _lowerBorder);

					LastCandle!.HighPrice = PriceCorrection(LastCandle, upperTick ? price : LastCandle.HighPrice);
					LastCandle.LowPrice = PriceCorrection(LastCandle, lowerTick ? price : LastCandle.LowPrice);
					LastCandle.ClosePrice = PriceCorrection(LastCandle, price);

					RaiseCandleFinished(LastCandle);

					var dir = upperTick ? 1 : -1;
					// After an up break at 102 with TickTrend 2 and TickReversal 1, the band
					// becomes 101..104; a down break mirrors this.
					_upperBorder = price + (dir > 0 ? TickTrend : TickReversal);
					_lowerBorder = price - (dir > 0 ? TickReversal : TickTrend);

					var candle = LastCandle = CreateCandle(trade);
					Add(candle);
					UpdateCandle(LastCandle, trade);

					// The new bar starts flat at the border price rather than the trade price, so
					// it joins the previous close exactly.
					LastCandle.OpenPrice = PriceCorrection(LastCandle, price);
					LastCandle.HighPrice = PriceCorrection(LastCandle, price);
					LastCandle.LowPrice = PriceCorrection(LastCandle, price);
					LastCandle.ClosePrice = PriceCorrection(LastCandle, price);

					RaiseCandleCreated(LastCandle);
				}
				else
				{
					UpdateCandle(LastCandle, trade);
					RaiseCandleChanged(LastCandle);
				}
			}
		}

		/// <summary>
		/// Needs at least two bars; otherwise it only clears the flag. A close equal to the open
		/// counts as a down move.
		/// </summary>
		private void MoveExternalCandle()
		{
			if (_externalMode == false)
			{
				return;
			}

			_externalMode = false;

			if (Candles.Count <= 1)
			{
				return;
			}

			var preLastCandle = Candles[Candles.Count - 2];
			var price = preLastCandle.ClosePrice;
			var dir = (preLastCandle.ClosePrice > preLastCandle.OpenPrice) ? 1 : -1;
			_upperBorder = price + (dir > 0 ? TickTrend : TickReversal);
			_lowerBorder = price - (dir > 0 ? TickReversal : TickTrend);
		}

		/// <summary>
		/// Records the price in the candle's price info through the shared _priceInfo instance and
		/// returns the price unchanged.
		/// </summary>
		private decimal PriceCorrection(VolumeCandle candle, decimal price)
		{
			UpdatePriceInfo(candle, price, _priceInfo, false);
			return price;
		}

		/// <summary>
		/// Bar boundaries are decided in OnProcess, so this hook throws if called.
		/// </summary>
		protected override bool GetIsNewSession(VolumeCandle lastCandle, Models.Trade trade)
		{
			throw new NotSupportedException();
		}
	}
}
