/*
 * Trade candles that close on imbalance: a new candle starts at a session change, or once the last
 * candle's absolute ask-minus-bid volume reaches Delta.
 */
using System;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
    public sealed class DeltaCandleCreator : TradesCandleCreator
    {
        private readonly decimal _delta;

        public DeltaCandleCreator(Contract contract, decimal delta)
            : base(contract)
        {
            _delta = delta;
        }

        public decimal Delta => _delta;

        protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
        {
            if (IsNewSession(lastCandle.OpenTime, trade.Time))
                return true;

            // Example: with Delta 500, ask 1200 and bid 650 give 550, so this returns true.
            if (Math.Abs(lastCandle.AskVolume - lastCandle.BidVolume) >= Delta)
                return true;

            return false;
        }
    }
}
