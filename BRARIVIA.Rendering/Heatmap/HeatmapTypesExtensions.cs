using System.Drawing;

namespace BRARIVIA.Rendering.Heatmap
{
    public static class HeatmapTypesExtensions
    {
        private const int Width = 256;

        /// <summary>
        /// The colour scale of the type as a 256 by 1 image, low volume on the left. Curve runs
        /// from dark blue through green and yellow to red; the split types run from bid green on
        /// the left to ask red on the right, SplitSmooth blending through the middle, the others
        /// changing at it. Null for a value outside the enum.
        /// </summary>
        public static Image TryGetImage(this HeatmapTypes type)
        {
            Color[] stops = type switch
            {
                HeatmapTypes.Curve => new[] { Color.FromArgb(0, 0, 64), Color.Blue, Color.Lime, Color.Yellow, Color.Red },
                HeatmapTypes.SplitSmooth => new[] { Color.Lime, Color.FromArgb(32, 32, 32), Color.Red },
                HeatmapTypes.SplitBuySell or HeatmapTypes.SplitHardBorder => new[] { Color.Lime, Color.Lime, Color.Red, Color.Red },
                _ => null
            };
            if (stops == null)
                return null;

            var bitmap = new Bitmap(Width, 1);
            for (int x = 0; x < Width; x++)
            {
                float t = x / (float)(Width - 1) * (stops.Length - 1);
                int i = System.Math.Min((int)t, stops.Length - 2);
                bool hard = type != HeatmapTypes.Curve && type != HeatmapTypes.SplitSmooth;
                float f = hard ? (x < Width / 2 ? 0f : 1f) : t - i;
                Color a = hard ? stops[0] : stops[i], b = hard ? stops[stops.Length - 1] : stops[i + 1];
                bitmap.SetPixel(x, 0, Color.FromArgb(
                    (int)(a.R + (b.R - a.R) * f), (int)(a.G + (b.G - a.G) * f), (int)(a.B + (b.B - a.B) * f)));
            }

            return bitmap;
        }
    }
}
