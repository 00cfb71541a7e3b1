namespace OBVENO.Indicators
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour as a WPF colour.
        /// </summary>
        public static System.Windows.Media.Color Convert(this System.Drawing.Color color)
            => System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>
        /// The same colour as a System.Drawing colour.
        /// </summary>
        public static System.Drawing.Color Convert(this System.Windows.Media.Color color)
            => System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}
