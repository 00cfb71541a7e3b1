namespace SyveFen
{
    /// <summary>
    /// A settings colour as the WPF colour its editor shows, and back.
    /// </summary>
    public static class ColorExtensions
    {
        public static System.Windows.Media.Color To(this System.Drawing.Color color)
            => System.Windows.Media.Imaging.CommonExtensions.To(color);

        public static System.Drawing.Color To(this System.Windows.Media.Color color)
            => System.Windows.Media.Imaging.CommonExtensions.To(color);

        public static System.Drawing.Color GetGradientBrush(this System.Drawing.Color color1, System.Drawing.Color color2, double rate)
            => System.Windows.Media.Imaging.CommonExtensions.GetGradientBrush(color1, color2, rate);

        public static System.Drawing.Color GetGradientBrush(this System.Windows.Media.Color color1, System.Windows.Media.Color color2, double rate)
            => System.Windows.Media.Imaging.CommonExtensions.GetGradientBrush(color1, color2, rate);
    }
}
