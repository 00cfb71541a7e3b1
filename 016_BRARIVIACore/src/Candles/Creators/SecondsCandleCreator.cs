/*
 * Cuts trades into fixed buckets of a given number of seconds. Open times are aligned by
 * Exchange.GetCandleOpenTime, and a bucket ends at the frame's length or at a session change.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using System;
	using BRARIVIA.Core.Models;

	public sealed class SecondsCandleCreator : TradesCandleCreator
	{
		private readonly TimeSpan _timeFrame;

		public SecondsCandleCreator(Contract contract, int seconds)
			: base(contract)
		{
			_timeFrame = TimeSpan.FromSeconds(seconds);
		}

		public TimeSpan TimeFrame => _timeFrame;

		protected override VolumeCandle CreateCandle(Models.Trade trade)
		{
			return CreateCandle(Exchange.GetCandleOpenTime(trade.Time, TimeFrame), trade.Price);
		}

		protected override bool GetIsNewSession(VolumeCandle lastCandle, Models.Trade trade)
		{
			// With a 30-second frame and open 10:00:00, a trade at 10:00:30 starts the next
			// candle.
			return trade.Time >= lastCandle.OpenTime.Add(TimeFrame)
				? true
				: IsNewSession(lastCandle.OpenTime, trade.Time);
		}
	}
}
