using System.Drawing;

namespace OBVENO.Indicators.Drawing
{
    /// <summary>
    /// A level drawn from its bar to the right until a later bar's range touches its price, or,
    /// with a length, for at most that many bars.
    /// </summary>
    public class LineTillTouch : TrendLine
    {
        private readonly int _lineLength;

        public LineTillTouch(int bar, decimal price, Pen pen, int lineLength = 0)
            : base(bar, price, bar, price, pen)
        {
            _lineLength = lineLength;
        }

        public bool Finished { get; private set; }

        /// <summary>
        /// Draws the line on to the bar, ending it there if the bar's range holds its price.
        /// </summary>
        public void Extend(int bar, decimal high, decimal low)
        {
            if (Finished || bar <= FirstBar)
                return;

            SecondBar = bar;
            Finished = (low <= FirstPrice && FirstPrice <= high)
                || (_lineLength > 0 && bar - FirstBar >= _lineLength);
        }
    }
}
