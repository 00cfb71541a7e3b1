using System.Drawing;

namespace BRARIVIA.Rendering.Heatmap
{
    public static class HeatmapTypesExtensions
    {
        private const int Width = 256;

        /// <summary>
        /// True for the types whose scale holds both sides: asks in the lower half, bids in the
        /// upper half.
        /// </summary>
        public static bool IsCombinedHeatmap(this HeatmapTypes type)
        {
            return type is HeatmapTypes.SplitBuySell or HeatmapTypes.SplitSmooth or HeatmapTypes.SplitHardBorder;
        }

        /// <summary>
        /// The colour of the scale at <paramref name="position"/>, from 0 (low end) to 1 (high end).
        /// Curve runs from dark blue through blue, green and yellow to red. The combined types run
        /// from ask red at 0 to bid green at 1: SplitBuySell and SplitSmooth blend through dark grey
        /// in the middle; SplitHardBorder fades each side to dark at the middle, where it changes.
        /// </summary>
        public static Color ColorAt(this HeatmapTypes type, float position)
        {
            position = System.Math.Clamp(position, 0f, 1f);
            if (type == HeatmapTypes.SplitHardBorder)
            {
                return position < 0.5f
                    ? Blend(Color.Red, Color.FromArgb(64, 0, 0), position * 2)
                    : Blend(Color.FromArgb(0, 64, 0), Color.Lime, position * 2 - 1);
            }

            Color[] stops = type == HeatmapTypes.Curve
                ? new[] { Color.FromArgb(0, 0, 64), Color.Blue, Color.Lime, Color.Yellow, Color.Red }
                : new[] { Color.Red, Color.FromArgb(32, 32, 32), Color.Lime };
            float t = position * (stops.Length - 1);
            int i = System.Math.Min((int)t, stops.Length - 2);
            return Blend(stops[i], stops[i + 1], t - i);
        }

        /// <summary>
        /// The colour at <paramref name="position"/> on a 0 to 100 scale, as the chart's cluster
        /// heatmaps give it.
        /// </summary>
        public static Color GetColor(this HeatmapTypes type, int position) => type.ColorAt(position / 100f);

        /// <summary>
        /// The scale of the type as a 256 by 1 image, low end on the left; null for a value outside
        /// the enum.
        /// </summary>
        public static Image TryGetImage(this HeatmapTypes type)
        {
            if (!System.Enum.IsDefined(type))
                return null;

            var bitmap = new Bitmap(Width, 1);
            for (int x = 0; x < Width; x++)
                bitmap.SetPixel(x, 0, type.ColorAt(x / (float)(Width - 1)));
            return bitmap;
        }

        private static Color Blend(Color a, Color b, float f) =>
            Color.FromArgb((int)(a.R + (b.R - a.R) * f), (int)(a.G + (b.G - a.G) * f), (int)(a.B + (b.B - a.B) * f));
    }

    /// <summary>
    /// Picks colours from the scale of a heatmap type by position, 0 to 100.
    /// </summary>
    public readonly struct HeatmapSampler
    {
        private readonly HeatmapTypes type;

        public HeatmapSampler(HeatmapTypes type)
        {
            this.type = type;
        }

        public Color Sample(int position) => type.ColorAt(position / 100f);
    }
}
