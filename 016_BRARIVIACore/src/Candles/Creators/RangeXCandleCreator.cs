/*
 * Starts a new bar on a session change, or when a trade moves more than Range beyond the last
 * bar's open. After two or more range breaks it must also move beyond the open of the bar before
 * that; _countNewBar counts those breaks and resets each session.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using BRARIVIA.Core.Models;

	public sealed class RangeXCandleCreator : TradesCandleCreator
	{
		private int _countNewBar;
		private readonly decimal _range;

		public RangeXCandleCreator(Models.Contract contract, int period)
			: base(contract)
		{
			// Range is in price units, e.g. tick 0.25 with period 10 gives 2.50.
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
			// For the first two breaks of a session, preLastPrice equals the last open, so the
			// test reduces to last open ± Range.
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
				_countNewBar++;
				return true;
			}

			if (trade.Price < lastCandle.OpenPrice - Range
				& trade.Price < preLastPrice - Range)
			{
				_countNewBar++;
				return true;
			}

			return false;
		}
	}
}
