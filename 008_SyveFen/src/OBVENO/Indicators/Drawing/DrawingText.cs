using System.Drawing;

namespace OBVENO.Indicators.Drawing
{
    /// <summary>
    /// A text an indicator puts on its panel at a bar and a price.
    /// </summary>
    public class DrawingText
    {
        public enum TextAlign
        {
            Left,
            Right,
            Center,
        }

        public DrawingText(string text, int bar, decimal textPrice, decimal tickSize, bool isAbovePrice,
            Color textcolor, Color fillColor, int fontSize, TextAlign align)
        {
            Text = text;
            Bar = bar;
            TextPrice = textPrice;
            TickSize = tickSize;
            IsAbovePrice = isAbovePrice;
            Textcolor = textcolor;
            FillColor = fillColor;
            FontSize = fontSize;
            Align = align;
        }

        public string Text { get; }

        public int Bar { get; }

        public decimal TextPrice { get; }

        public decimal TickSize { get; }

        public bool IsAbovePrice { get; }

        public Color Textcolor { get; }

        public Color FillColor { get; }

        public int FontSize { get; }

        public TextAlign Align { get; }

        /// <summary>
        /// An auto-sized label takes the cluster font at the row height instead of its own font.
        /// </summary>
        public bool AutoSize { get; set; }

        /// <summary>
        /// The label's own font: the default family at the label's font size.
        /// </summary>
        public Font TextFont => new Font(FontFamily.GenericSansSerif, FontSize);

        /// <summary>
        /// Pixels the box is moved right and down from where the bar and price place it.
        /// </summary>
        public int XOffset { get; set; }

        public int YOffset { get; set; }

        /// <summary>
        /// The box's border: the fill colour unless set.
        /// </summary>
        public Color Outlinecolor
        {
            get => outlineColor ?? FillColor;
            set => outlineColor = value;
        }

        private Color? outlineColor;
    }
}
