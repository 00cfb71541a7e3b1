/*
 * Uses the same break rule as the range-X creator: a session change, or price beyond the last
 * bar's open and, after two or more breaks, the prior bar's open. Before reporting a break it pins
 * the finishing bar's close to a threshold price and records the trade price in that bar's price
 * info. _countNewBar resets with each session.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using BRARIVIA.Core.Models;

	public sealed class RangeXVCandleCreator : TradesCandleCreator
	{
		private int _countNewBar;
		private readonly decimal _range;

		public RangeXVCandleCreator(Models.Contract contract, int period)
			: base(contract)
		{
			_range = contract.TickSize * period;
			MaxCandles = 3;
		}

		public decimal Range => _range;

		protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
		{
			if (IsNewSession(lastCandle.OpenTime, trade.Time))
			{
				_countNewBar = 0;
				return true;
			}

			var preLastPrice = lastCandle.OpenPrice;
			if (_countNewBar > 1)
			{
				if (Candles.Count > 2)
				{
					preLastPrice = Candles[Candles.Count - 2].OpenPrice;
				}
			}

			if (trade.Price > lastCandle.OpenPrice + Range
				&& trade.Price > preLastPrice + Range)
			{
				// Upward, the close becomes the larger threshold, e.g. last open 100, prior open
				// 101 and Range 2 give thresholds 102 and 103, so the close is 103.
				var price = lastCandle.OpenPrice + Range;
				if (preLastPrice + Range > lastCandle.OpenPrice + Range)
				{
					price = preLastPrice + Range;
				}

				lastCandle.ClosePrice = price;
				// The trade price itself, not the pinned close, goes into the finishing bar's
				// price info.
				UpdatePriceInfo(lastCandle, trade.Price, new PriceInfo
				{
					Price = trade.Price
				}, true);

				_countNewBar++;
				return true;
			}

			if (trade.Price < lastCandle.OpenPrice - Range
				& trade.Price < preLastPrice - Range)
			{
				// Downward, the lower threshold is picked, e.g. last open 100, prior open 99 and
				// Range 2 give 98 and 97, so the close is 97.
				var price = lastCandle.OpenPrice - Range;
				if (lastCandle.OpenPrice - Range > preLastPrice - Range)
				{
					price = preLastPrice - Range;
				}

				lastCandle.ClosePrice = price;
				UpdatePriceInfo(lastCandle, trade.Price, new PriceInfo
				{
					Price = trade.Price
				}, true);

				_countNewBar++;
				return true;
			}

			return false;
		}
	}
}
