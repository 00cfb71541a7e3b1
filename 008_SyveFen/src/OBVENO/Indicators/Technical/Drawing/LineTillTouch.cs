using System.Drawing;

namespace OBVENO.Indicators.Technical.Drawing
{
    /// <summary>
    /// The level drawn until touched, under the name the technical indicators give it
    /// (Drawing.LineTillTouch, where System.Windows.Media is in use): the same line.
    /// </summary>
    public class LineTillTouch : OBVENO.Indicators.Drawing.LineTillTouch
    {
        public LineTillTouch(int bar, decimal price, Pen pen, int lineLength = 0)
            : base(bar, price, pen, lineLength)
        {
        }
    }
}
