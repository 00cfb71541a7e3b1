using BRARIVIA.Rendering.Tools;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A price range an indicator marks on one bar: the band's colour over the cluster cells, and
    /// the marker drawn at its middle.
    /// </summary>
    public class PriceSelectionValue
    {
        private System.Drawing.Color _priceSelectionColor = System.Drawing.Color.Transparent;
        private System.Drawing.Color _objectColor = System.Drawing.Color.Transparent;
        private System.Drawing.Color _objectsBorderColor = System.Drawing.Color.Transparent;

        public decimal MinimumPrice { get; set; }

        public decimal MaximumPrice { get; set; }

        public SelectionType SelectionSide { get; set; } = SelectionType.Detect;

        public ObjectType VisualObject { get; set; } = ObjectType.Rectangle;

        public int Size { get; set; } = 5;

        /// <summary>
        /// Percent of the row height the band takes; 0 and 100 both mean the full row.
        /// </summary>
        public decimal HeightFactor { get; set; }

        public System.Windows.Media.Color PriceSelectionColor
        {
            get => System.Windows.Media.Color.FromArgb(_priceSelectionColor.A, _priceSelectionColor.R, _priceSelectionColor.G, _priceSelectionColor.B);
            set => _priceSelectionColor = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }

        public System.Windows.Media.Color ObjectColor
        {
            get => System.Windows.Media.Color.FromArgb(_objectColor.A, _objectColor.R, _objectColor.G, _objectColor.B);
            set => _objectColor = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }

        public System.Windows.Media.Color ObjectsBorderColor
        {
            get => System.Windows.Media.Color.FromArgb(_objectsBorderColor.A, _objectsBorderColor.R, _objectsBorderColor.G, _objectsBorderColor.B);
            set => _objectsBorderColor = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }

        public System.Drawing.Color GetPriceSelectionColor() => _priceSelectionColor;

        public System.Drawing.Color GetObjectsColor() => _objectColor;

        public RenderPen GetBorderPen() => new RenderPen(_objectsBorderColor);
    }
}
