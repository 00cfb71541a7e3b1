namespace OBVENO.Indicators.Technical
{
    /// <summary>
    /// Exponential moving average: each value moves 2 / (Period + 1) of the way from the last
    /// value towards the new one; the first bar starts at its own value.
    /// </summary>
    public class EMA : Indicator
    {
        private int _period = 10;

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
            if (bar == 0)
            {
                this[bar] = value;
                return;
            }

            var k = 2m / (_period + 1);
            this[bar] = value * k + this[bar - 1] * (1 - k);
        }
    }
}
