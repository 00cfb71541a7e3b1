/*
 * Starts a new candle once the last one holds the given number of trades, or when the session
 * changes.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using Trade = BRARIVIA.Core.Models.Trade;

	public sealed class TickCandleCreator : TradesCandleCreator
	{
		private readonly int _ticks;

		public TickCandleCreator(Models.Contract contract, int ticks)
			: base(contract)
		{
			_ticks = ticks;
		}

		public int Ticks => _ticks;

		protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
		{
			// This is checked before the current trade is added, so with Ticks 100 the 101st trade
			// opens the next candle.
			if (lastCandle.Ticks >= Ticks)
			{
				return true;
			}

			return IsNewSession(lastCandle.OpenTime, trade.Time);
		}
	}
}
