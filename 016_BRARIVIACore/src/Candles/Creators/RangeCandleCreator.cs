/*
 * Trade candles capped at a fixed price range: a new candle starts at a session change, or when a
 * trade lands more than Range above the candle's low or below its high.
 */
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
    public sealed class RangeCandleCreator : TradesCandleCreator
    {
        private readonly decimal _range;

        public RangeCandleCreator(Contract contract, int period)
            : base(contract)
        {
            // Range is measured in ticks: TickSize 0.25 and period 8 give 2.0.
            _range = contract.TickSize * period;
        }

        public decimal Range => _range;

        protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
        {
            if (IsNewSession(lastCandle.OpenTime, trade.Time))
                return true;

            // With LowPrice 100 and Range 2, a trade at 102 stays in the candle and one at 102.25
            // breaks it.
            if (trade.Price > lastCandle.LowPrice + Range)
                return true;

            if (trade.Price < lastCandle.HighPrice - Range)
                return true;

            return false;
        }
    }
}
