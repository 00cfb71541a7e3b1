/*
 * Candle creator for BigTrade input that holds a minimum and a maximum volume, fixed at
 * construction and exposed as read-only properties.
 */
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
    public sealed class CumulativeTradesCandleCreator : CandleCreator, ICandleCreator<BigTrade>, ICandleCreator
    {
        private readonly decimal _minVolume;
        private readonly decimal _maxVolume;

        public CumulativeTradesCandleCreator(Contract contract, decimal minVolume, decimal maxVolume)
            : base(contract)
        {
            _minVolume = minVolume;
            _maxVolume = maxVolume;
        }

        public decimal MinVolume => _minVolume;

        public decimal MaxVolume => _maxVolume;

        public void Process(BigTrade trade)
        {
        }
    }
}
