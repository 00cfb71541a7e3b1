using System;

namespace OBVENO.Indicators.Technical
{
    /// <summary>
    /// Average true range: the true range is the widest of high - low and the gaps from the previous
    /// close; until Period bars exist it is their plain average, then Wilder's smoothing,
    /// (previous * (Period - 1) + true range) / Period.
    /// </summary>
    public class ATR : Indicator
    {
        private int _period = 14;

        public ATR()
            : base(true)
        {
        }

        public int Period
        {
            get => _period;
            set
            {
                if (value <= 0)
                    return;
                _period = value;
                RecalculateValues();
            }
        }

        protected override void OnCalculate(int bar, decimal value)
        {
            var candle = GetCandle(bar);
            var trueRange = candle.High - candle.Low;
            if (bar > 0)
            {
                var prevClose = GetCandle(bar - 1).Close;
                trueRange = Math.Max(trueRange, Math.Max(Math.Abs(candle.High - prevClose), Math.Abs(candle.Low - prevClose)));
            }

            var count = Math.Min(bar + 1, _period);
            this[bar] = bar == 0 ? trueRange : (this[bar - 1] * (count - 1) + trueRange) / count;
        }
    }
}
