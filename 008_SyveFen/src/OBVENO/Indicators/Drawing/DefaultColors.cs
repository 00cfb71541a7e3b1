/*
 * Gives indicators a fixed set of named starting colours; each property returns the matching
 * System.Drawing colour.
 */
using System.Drawing;

namespace OBVENO.Indicators.Drawing
{
    /// <summary>
    /// The colours indicators start with.
    /// </summary>
    public static class DefaultColors
    {
        public static Color Blue => Color.Blue;

        public static Color Gray => Color.Gray;

        public static Color Green => Color.Green;

        public static Color Navy => Color.Navy;

        public static Color Orange => Color.Orange;

        public static Color Red => Color.Red;

        public static Color Silver => Color.Silver;
    }
}
