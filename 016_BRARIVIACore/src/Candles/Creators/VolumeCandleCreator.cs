using System;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
    /// <summary>
    /// Candles of a fixed traded volume: a new candle starts once the last one has reached
    /// <see cref="Volume"/>, or at a new session.
    /// </summary>
    public sealed class VolumeCandleCreator : TradesCandleCreator
    {
        private readonly decimal _volume;

        public VolumeCandleCreator(Contract contract, decimal volume)
            : base(contract)
        {
            _volume = volume;
        }

        public decimal Volume => _volume;

        protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
        {
            if (IsNewSession(lastCandle.OpenTime, trade.Time))
                return true;

            return lastCandle.AskVolume + lastCandle.BidVolume + lastCandle.BetweenVolume >= Volume;
        }
    }
}
