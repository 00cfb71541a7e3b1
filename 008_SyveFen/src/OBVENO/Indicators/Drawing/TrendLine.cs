using System.Drawing;

namespace OBVENO.Indicators.Drawing
{
    /// <summary>
    /// A straight line an indicator draws from one bar and price to another.
    /// </summary>
    public class TrendLine
    {
        public TrendLine(int firstBar, decimal firstPrice, int secondBar, decimal secondPrice, Pen pen)
        {
            FirstBar = firstBar;
            FirstPrice = firstPrice;
            SecondBar = secondBar;
            SecondPrice = secondPrice;
            Pen = pen;
        }

        public int FirstBar { get; set; }

        public decimal FirstPrice { get; set; }

        public int SecondBar { get; set; }

        public decimal SecondPrice { get; set; }

        public Pen Pen { get; set; }

        /// <summary>
        /// The line runs on past the second point to the edge of the chart.
        /// </summary>
        public bool IsRay { get; set; }
    }
}
