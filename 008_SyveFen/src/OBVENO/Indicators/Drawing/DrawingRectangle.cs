/*
 * Holds a rectangle's two corners as bar index and price, with a pen for its outline and a brush
 * for its fill, all changeable after construction.
 */
using System.Drawing;

namespace OBVENO.Indicators.Drawing
{
    /// <summary>
    /// A filled rectangle an indicator draws between two bar and price corners.
    /// </summary>
    public class DrawingRectangle
    {
        /// <summary>
        /// The corners are stored as given, with no ordering of first against second.
        /// </summary>
        public DrawingRectangle(int firstBar, decimal firstPrice, int secondBar, decimal secondPrice, Pen pen, Brush brush)
        {
            FirstBar = firstBar;
            FirstPrice = firstPrice;
            SecondBar = secondBar;
            SecondPrice = secondPrice;
            Pen = pen;
            Brush = brush;
        }

        public int FirstBar { get; set; }

        public decimal FirstPrice { get; set; }

        public int SecondBar { get; set; }

        public decimal SecondPrice { get; set; }

        public Pen Pen { get; set; }

        public Brush Brush { get; set; }
    }
}
