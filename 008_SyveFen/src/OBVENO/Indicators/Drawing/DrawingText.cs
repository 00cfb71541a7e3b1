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
    }
}
