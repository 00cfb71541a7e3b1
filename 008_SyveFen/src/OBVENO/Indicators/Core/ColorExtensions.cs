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

        /// <summary>
        /// The colour made see-through by the share given (0: opaque, 0.8: alpha 51, 1: invisible).
        /// </summary>
        public static System.Drawing.Color SetTransparency(this System.Drawing.Color color, decimal transparency)
            => System.Drawing.Color.FromArgb((int)(255 * (1 - System.Math.Clamp(transparency, 0m, 1m))), color.R, color.G, color.B);
    }
}
