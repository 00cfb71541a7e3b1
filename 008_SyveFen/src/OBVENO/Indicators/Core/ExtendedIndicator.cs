using System.Collections.Generic;
using OBVENO.Indicators.Drawing;

namespace OBVENO.Indicators
{
    /// <summary>
    /// Base of the indicators the chart's indicator list creates by type.
    /// </summary>
    public abstract class ExtendedIndicator : Indicator
    {
        protected ExtendedIndicator()
        {
        }

        protected ExtendedIndicator(bool useCandles)
            : base(useCandles)
        {
        }

        /// <summary>
        /// Lines and rectangles the indicator draws on its panel.
        /// </summary>
        public List<TrendLine> TrendLines { get; } = new List<TrendLine>();

        public List<DrawingRectangle> Rectangles { get; } = new List<DrawingRectangle>();

        /// <summary>
        /// The indicator is drawn over the price bars rather than under them.
        /// </summary>
        public bool DrawAbovePrice { get; set; }
    }
}
