using System;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A candle as indicators see it: prices in price units (steps times the tick size). It reads
    /// through to the candle it was made from, so it follows that candle's later ticks.
    /// </summary>
    public class IndicatorCandle
    {
        private readonly ISupportedPriceInfo _priceInfo;
        private readonly IIntCandle _candle;
        private readonly decimal _tickSize;

        public IndicatorCandle(ISupportedPriceInfo priceInfo, IIntCandle candle, decimal tickSize)
        {
            _priceInfo = priceInfo;
            _candle = candle;
            _tickSize = tickSize;
        }

        /// <summary>
        /// The candle's begin time.
        /// </summary>
        public DateTime Time => _candle.BeginTime;

        public DateTime LastTime => _candle.LastTime;

        public decimal Open => _candle.Open * _tickSize;

        public decimal High => _candle.High * _tickSize;

        public decimal Low => _candle.Low * _tickSize;

        public decimal Close => _candle.Close * _tickSize;

        public decimal Volume => _candle.Volume;

        public decimal Bid => _candle.Bid;

        public decimal Ask => _candle.Ask;

        public decimal Betweens => _candle.Betweens;

        public int Ticks => _candle.Ticks;

        public decimal Delta => _candle.Delta;

        public decimal MaxDelta => _candle.MaxDelta;

        public decimal MinDelta => _candle.MinDelta;

        public decimal OI => _candle.OI;

        public decimal MaxOI => _candle.MaxOI;

        public decimal MinOI => _candle.MinOI;

        public PriceVolumeInfo MaxVolumePriceInfo => _priceInfo.MaxVolumePriceInfo;

        public PriceVolumeInfo MaxAskPriceInfo => _priceInfo.MaxAskPriceInfo;

        public PriceVolumeInfo MaxBidPriceInfo => _priceInfo.MaxBidPriceInfo;

        public PriceVolumeInfo MaxPositiveDeltaPriceInfo => _priceInfo.MaxPositiveDeltaPriceInfo;

        public PriceVolumeInfo MaxNegativeDeltaPriceInfo => _priceInfo.MaxNegativeDeltaPriceInfo;
    }
}
