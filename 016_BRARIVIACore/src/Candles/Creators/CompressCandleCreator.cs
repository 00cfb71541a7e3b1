/*
 * Merges incoming candles into larger candles of TimeFrame length, built on ScaleCandleCreator.
 */
using System;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
    public sealed class CompressCandleCreator : ScaleCandleCreator
    {
        private readonly TimeSpan _timeFrame;

        public CompressCandleCreator(Contract contract, TimeSpan timeFrame)
            : base(contract)
        {
            _timeFrame = timeFrame;
        }

        public TimeSpan TimeFrame => _timeFrame;

        /// <summary>
        /// The merged candle opens at the TimeFrame boundary that
        /// CandleExtensions.GetCandleOpenTime computes for the source's open time, at the source's
        /// open price.
        /// </summary>
        protected override VolumeCandle CreateCandle(VolumeCandle candle)
        {
            var openTime = CandleExtensions.GetCandleOpenTime(Exchange, candle.OpenTime, TimeFrame);
            return CreateCandle(openTime, candle.OpenPrice);
        }

        /// <summary>
        /// A zero TimeFrame never splits. One day and seven days follow the exchange's session and
        /// week rules. Other lengths split once the open time reaches TimeFrame past the last one:
        /// with 5 minutes, a candle opened at 10:00 splits at 10:05.
        /// </summary>
        protected override bool GetIsNewSession(VolumeCandle lastCandle, VolumeCandle candle)
        {
            if (TimeFrame == TimeSpan.Zero)
                return false;

            if (TimeFrame == TimeSpan.FromDays(1))
                return IsNewSession(lastCandle.OpenTime, candle.OpenTime);

            if (TimeFrame == TimeSpan.FromDays(7))
                return IsNewWeek(lastCandle.OpenTime, candle.OpenTime);

            return candle.OpenTime >= lastCandle.OpenTime.Add(TimeFrame);
        }
    }
}
