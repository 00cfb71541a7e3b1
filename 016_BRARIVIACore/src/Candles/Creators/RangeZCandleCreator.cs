/*
 * Starts a new bar on a session change or when a trade moves strictly beyond the last open ±
 * Range. It sets the finishing bar's close to that boundary rather than to the trade price.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using BRARIVIA.Core.Models;

	public sealed class RangeZCandleCreator : TradesCandleCreator
	{
		private readonly decimal _range;

		public RangeZCandleCreator(Models.Contract contract, int period)
			: base(contract)
		{
			_range = contract.TickSize * period;
		}

		public decimal Range => _range;

		protected override bool GetIsNewSession(VolumeCandle lastCandle, Models.Trade trade)
		{
			if (IsNewSession(lastCandle.OpenTime, trade.Time))
			{
				return true;
			}

			// With open 100 and Range 2, a trade at 102 stays in the bar, while 102.25 closes it
			// at exactly 102.
			if (trade.Price > lastCandle.OpenPrice + Range)
			{
				lastCandle.ClosePrice = lastCandle.OpenPrice + Range;
				return true;
			}

			if (lastCandle.OpenPrice - Range > trade.Price)
			{
				lastCandle.ClosePrice = lastCandle.OpenPrice - Range;
				return true;
			}

			return false;
		}
	}
}
