/*
 * Cuts trades into time-frame candles whose open times come from Exchange.GetCandleOpenTime. Daily
 * candles end at the session boundary, weekly ones at the week boundary, and all others once a
 * trade reaches the open time plus the frame.
 */
using System;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
	public sealed class TimeFrameCandleCreator : TradesCandleCreator
	{
		private readonly TimeSpan _timeFrame;

		public TimeFrameCandleCreator(Contract contract, TimeSpan timeFrame)
			: base(contract)
		{
			_timeFrame = timeFrame;
		}

		public TimeSpan TimeFrame => _timeFrame;

		protected override VolumeCandle CreateCandle(Trade trade)
		{
			var openTime = Exchange.GetCandleOpenTime(trade.Time, TimeFrame);

			return CreateCandle(openTime, trade.Price);
		}

		protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
		{
			// Daily and weekly frames test against the last close time, while other frames measure
			// from the open, e.g. open 10:00 with 15 minutes ends at 10:15.
			return TimeFrame == TimeSpan.FromDays(1)
				? IsNewSession(lastCandle.CloseTime, trade.Time)
				: TimeFrame == TimeSpan.FromDays(7)
					? IsNewWeek(lastCandle.CloseTime, trade.Time)
					: trade.Time >= lastCandle.OpenTime.Add(TimeFrame);
		}
	}
}
