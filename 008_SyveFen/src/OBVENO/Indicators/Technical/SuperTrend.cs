namespace OBVENO.Indicators.Technical
{
    /// <summary>
    /// SuperTrend: bands Multiplier ATRs above and below the bar's middle, (high + low) / 2. The
    /// lower band may only rise and the upper band only fall while the trend lasts; a close beyond
    /// the band turns the trend. The up trend's line (the lower band) is in DataSeries[0], the down
    /// trend's (the upper band) in DataSeries[1]; the other series is 0 on that bar.
    /// </summary>
    public class SuperTrend : Indicator
    {
        private readonly ATR _atr = new ATR();
        private readonly ValueDataSeries _downSeries = new ValueDataSeries("Down");
        private decimal _multiplier = 3;
        // The bands and the trend (1 up, -1 down) by bar, so a bar computed again starts from
        // the bar before it.
        private readonly ValueDataSeries _upper = new ValueDataSeries("Upper");
        private readonly ValueDataSeries _lower = new ValueDataSeries("Lower");
        private readonly ValueDataSeries _trend = new ValueDataSeries("Trend");

        public SuperTrend()
            : base(true)
        {
            DataSeries.Add(_downSeries);
            Add(_atr);
        }

        public int Period
        {
            get => _atr.Period;
            set
            {
                _atr.Period = value;
                RecalculateValues();
            }
        }

        public decimal Multiplier
        {
            get => _multiplier;
            set
            {
                _multiplier = value;
                RecalculateValues();
            }
        }

        protected override void OnCalculate(int bar, decimal value)
        {
            var candle = GetCandle(bar);
            var middle = (candle.High + candle.Low) / 2;
            var upper = middle + _multiplier * _atr[bar];
            var lower = middle - _multiplier * _atr[bar];

            var upTrend = true;

            if (bar > 0)
            {
                var prevClose = GetCandle(bar - 1).Close;
                if (lower < _lower[bar - 1] && prevClose > _lower[bar - 1])
                    lower = _lower[bar - 1];
                if (upper > _upper[bar - 1] && prevClose < _upper[bar - 1])
                    upper = _upper[bar - 1];

                upTrend = _trend[bar - 1] > 0;
                if (upTrend && candle.Close < lower)
                    upTrend = false;
                else if (!upTrend && candle.Close > upper)
                    upTrend = true;
            }

            _upper[bar] = upper;
            _lower[bar] = lower;
            _trend[bar] = upTrend ? 1 : -1;
            this[bar] = upTrend ? lower : 0;
            _downSeries[bar] = upTrend ? 0 : upper;
        }
    }
}
