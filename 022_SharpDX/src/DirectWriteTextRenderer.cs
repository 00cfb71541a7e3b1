/*
 * Measures and draws strings through DirectWrite onto a Direct2D render target that is supplied
 * from outside. Each measure or draw call builds a new TextFormat and TextLayout from the
 * requested font. It then applies bold, italic, underline, strikeout, alignment and trimming to
 * the layout, and disposes both objects once the result is read. Resolved fonts and font families
 * are cached per renderer and disposed whenever a different render target is set or the renderer
 * is disposed, so UpdateRenderTarget must be given a target before any DrawString call. The system
 * font collection and the DPI values are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Tools;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Brush = SharpDX.Direct2D1.Brush;
using Factory = SharpDX.DirectWrite.Factory;
using FontFamily = SharpDX.DirectWrite.FontFamily;
using FontStyle = SharpDX.DirectWrite.FontStyle;

internal sealed class DirectWriteTextRenderer : IDisposable, IDirect2DTextRenderer, ITextRenderer
{
    private readonly Factory _factory;
    private readonly FontCollection _fontCollection;

    /// <summary>
    /// Keyed by the family index that FindFamilyName returns, so two requested names that both fall
    /// back to the same family share one entry.
    /// </summary>
    private readonly Dictionary<int, FontFamily> _fontFamilyCache = new Dictionary<int, FontFamily>();
    /// <summary>
    /// Keyed by the requested family name as passed in, not by the resolved family; a name that
    /// fell back to Arial is cached under its own name.
    /// </summary>
    private readonly Dictionary<string, SharpDX.DirectWrite.Font> _fontCache = new Dictionary<string, SharpDX.DirectWrite.Font>();

    /// <summary>
    /// A 10000 by 10000 layout box used for measuring and for point draws without a format, so text
    /// wraps or clips only past that extent.
    /// </summary>
    private readonly Size _maximumWordSize = new Size(10000, 10000);
    private readonly double _dpix;
    private readonly double _dpiy;
    /// <summary>
    /// Null until UpdateRenderTarget is called, and null again after Dispose; DrawString requires
    /// it to be set.
    /// </summary>
    private RenderTarget _renderTarget;

    public DirectWriteTextRenderer(Factory factory, double dpix, double dpiy)
    {
        if (factory == null)
        {
            throw new ArgumentNullException("factory");
        }

        _dpiy = dpiy;
        _dpix = dpix;

        _factory = factory;

        // Passing false asks DirectWrite not to check for newly installed fonts, so the collection
        // reflects the fonts present at construction.
        _fontCollection = _factory.GetSystemFontCollection(false);
    }

    public double GetDpiX() => _dpix;

    public double GetDpiY() => _dpiy;

    public RenderTarget GetRenderTarget() => _renderTarget;

    private void SetCurrentRenderTarget(RenderTarget renderTarget)
    {
        _renderTarget = renderTarget;
    }

    public void UpdateRenderTarget(RenderTarget renderTarget)
    {
        // This is a reference comparison. Setting the same target again keeps the cached fonts,
        // while any change, including to null, disposes and clears them before the new target is
        // stored.
        if (GetRenderTarget() != renderTarget)
        {
            CleanupCache();
        }

        SetCurrentRenderTarget(renderTarget);
    }

    public void Dispose()
    {
        // Passing null disposes all cached fonts and families and drops the render target; the
        // factory and the font collection are not disposed here.
        UpdateRenderTarget(null);
    }

    public Size MeasureString(RenderTextRenderingHint hint, string text, RenderFont font)
    {
        // A null text returns an empty size and never reaches the layout code, which reads
        // text.Length.
        if (text == null)
        {
            return Size.Empty;
        }

        var (textFormat, textLayout) = GetTextFormatAndLayout(font, text, _maximumWordSize, null);

        using (textFormat)
        using (textLayout)
        {
            return GetSize(textLayout);
        }
    }

    public Rectangle MeasureStringWithOverhang(RenderTextRenderingHint hint, string text, RenderFont font)
    {
        var (textFormat, textLayout) = GetTextFormatAndLayout(font, text, _maximumWordSize, null);

        using (textFormat)
        using (textLayout)
        {
            // The overhang gives how far the ink extends past each edge of the layout box;
            // negative values mean the ink stays inside.
            var overflowBound = textLayout.OverhangMetrics;

            // Example: a layout width of 100 with a left overhang of 2 and a right overhang of 3
            // gives X = -2 and a width of 105, which covers the ink relative to the layout origin.
            return new Rectangle(
                (int)-overflowBound.Left,
                (int)-overflowBound.Top,
                (int)(textLayout.Metrics.LayoutWidth + overflowBound.Right + overflowBound.Left),
                (int)(textLayout.Metrics.LayoutHeight + overflowBound.Bottom + overflowBound.Top));
        }
    }

    public bool DrawString(string text, RenderFont font, Brush foregroundBrush, System.Drawing.Rectangle destination, RenderStringFormat format = null)
    {
        var (textFormat, textLayout) = GetTextFormatAndLayout(font, text, destination.Size, format);

        using (textFormat)
        using (textLayout)
        {
            // The Clip option keeps glyphs inside the destination rectangle, and the layout origin
            // is that rectangle's top-left corner.
            GetRenderTarget().DrawTextLayout(new SharpDX.Mathematics.Interop.RawVector2(destination.X, destination.Y), textLayout, foregroundBrush, DrawTextOptions.Clip);
        }

        // Always reports success; failures surface only as exceptions.
        return true;
    }

    public bool DrawString(string s, RenderFont font, Brush brush, int x, int y, RenderStringFormat format)
    {
        // Without a format, the point is the top-left corner and the large box leaves the text
        // unconstrained.
        var destination = new System.Drawing.Rectangle(new Point(x, y), _maximumWordSize);

        if (format != null)
        {
            // MeasureString ignores its hint argument, so the value passed here does not change
            // the result.
            var msize = MeasureString(RenderTextRenderingHint.ClearTypeGridFit, s, font);
            destination = new System.Drawing.Rectangle(new Point(x, y), msize);

            // Moves the point from an anchor to the top-left corner: with a measured width of 80,
            // Center shifts x left by 40 and Far shifts it by 80, while Near leaves it unchanged.
            switch (format.Alignment)
            {
                case StringAlignment.Center:
                    x -= destination.Width / 2;
                    break;
                case StringAlignment.Far:
                    x -= destination.Width;
                    break;
            }
            switch (format.LineAlignment)
            {
                case StringAlignment.Center:
                    y -= destination.Height / 2;
                    break;
                case StringAlignment.Far:
                    y -= destination.Height;
                    break;
            }

            // The box is exactly the measured size, so the alignment that GetTextFormatAndLayout
            // applies again has no slack to move the text any further.
            destination.X = x;
            destination.Y = y;
        }

        return DrawString(s, font, brush, destination, format);
    }

    private void CleanupCache()
    {
        // Fonts are released before the families they were obtained from.
        foreach (var (_, fontItem) in _fontCache)
        {
            fontItem.Dispose();
        }
        _fontCache.Clear();

        foreach (var (_, fontFamily) in _fontFamilyCache)
        {
            fontFamily.Dispose();
        }
        _fontFamilyCache.Clear();
    }

    private SharpDX.DirectWrite.Font GetOrCreateFontItem(string fontName)
    {
        if (_fontCache.TryGetValue(fontName, out var fontItem))
        {
            return fontItem;
        }

        // If the requested family is missing, Arial is tried, and the lookup throws only when both
        // are absent.
        if (!_fontCollection.FindFamilyName(fontName, out var fontFamilyNamePosition) &&
            !_fontCollection.FindFamilyName("Arial", out fontFamilyNamePosition))
        {
            throw new RenderException("Font " + fontName + " and backup font were not found in font collection.");
        }

        if (!_fontFamilyCache.TryGetValue(fontFamilyNamePosition, out var fontFamily))
        {
            fontFamily = _fontCollection.GetFontFamily(fontFamilyNamePosition);
            _fontFamilyCache.Add(fontFamilyNamePosition, fontFamily);
        }

        // Always requests the normal face; the bold and italic that RenderFont asks for are
        // applied later on the layout.
        var weight = FontWeight.Normal;
        var stretch = FontStretch.Normal;
        var style = FontStyle.Normal;

        fontItem = fontFamily.GetFirstMatchingFont(weight, stretch, style);
        if (fontItem == null)
        {
            throw new RenderException($"Font with weight {weight}, stretch {stretch} and style {style} was not found in font collection.");
        }

        _fontCache.Add(fontName, fontItem);

        return fontItem;
    }

    private float DPIToEMConvert(float fontSize)
    {
        // Converts points to pixels at 96 per inch, scaled by the vertical DPI value: size 12 with
        // a DPI value of 1 gives 12 / 72 * 96 = 16.
        return (float)(fontSize / 72f * 96f * GetDpiY());
    }

    private (TextFormat textFormat, TextLayout textLayout) GetTextFormatAndLayout(RenderFont font, string text, Size wordDestination, RenderStringFormat format)
    {
        // Only the resolved face's weight, style and stretch are used here; the TextFormat is
        // still created with the requested family name.
        var fontItem = GetOrCreateFontItem(font.FontFamily);
        var fontWeight = fontItem.Weight;
        var fontStyle = fontItem.Style;
        var fontStretch = fontItem.Stretch;
        var fontSize = DPIToEMConvert(font.Size);

        // A null collection argument makes DirectWrite use the system font collection.
        var textFormat = new TextFormat(_factory, font.FontFamily, null, fontWeight, fontStyle, fontStretch, fontSize); //custom fonts not needed https://docs.microsoft.com/en-us/windows/win32/directwrite/custom-font-collections

        // The box sets the wrap and clip area, 1f is the pixels-per-DIP factor, and true selects
        // GDI natural measuring.
        var textLayout = new TextLayout(_factory, text, textFormat, wordDestination.Width, wordDestination.Height, 1f, true);

        // Each style flag is applied to the whole string, from index 0 for text.Length characters.
        if ((font.Style & GraphicsFontStyle.Bold) == GraphicsFontStyle.Bold)
        {
            textLayout.SetFontWeight(FontWeight.Bold, new SharpDX.DirectWrite.TextRange(0, text.Length));
        }
        if ((font.Style & GraphicsFontStyle.Italic) == GraphicsFontStyle.Italic)
        {
            textLayout.SetFontStyle(FontStyle.Italic, new SharpDX.DirectWrite.TextRange(0, text.Length));
        }
        if ((font.Style & GraphicsFontStyle.Underline) == GraphicsFontStyle.Underline)
        {
            textLayout.SetUnderline(true, new SharpDX.DirectWrite.TextRange(0, text.Length));
        }
        if ((font.Style & GraphicsFontStyle.Strikeout) == GraphicsFontStyle.Strikeout)
        {
            textLayout.SetStrikethrough(true, new SharpDX.DirectWrite.TextRange(0, text.Length));
        }

        if (format != null)
        {
            // Near alignment is left at DirectWrite's default leading and near settings.
            switch (format.Alignment)
            {
                case StringAlignment.Center:
                    textLayout.TextAlignment = TextAlignment.Center;
                    break;
                case StringAlignment.Far:
                    textLayout.TextAlignment = TextAlignment.Trailing;
                    break;
            }
            switch (format.LineAlignment)
            {
                case StringAlignment.Center:
                    textLayout.ParagraphAlignment = ParagraphAlignment.Center;
                    break;
                case StringAlignment.Far:
                    textLayout.ParagraphAlignment = ParagraphAlignment.Far;
                    break;
            }
            // The Ellipsis variants map to the same granularity as the plain ones, and with a null
            // sign they trim without an ellipsis glyph.
            if (format.Trimming != StringTrimming.None)
            {
                Trimming trimming = default;
                switch (format.Trimming)
                {
                    case StringTrimming.Character:
                    case StringTrimming.EllipsisCharacter:
                        trimming.Granularity = TrimmingGranularity.Character;
                        break;

                    case StringTrimming.EllipsisWord:
                    case StringTrimming.Word:
                        trimming.Granularity = TrimmingGranularity.Word;
                        break;
                }

                textLayout.SetTrimming(trimming, null);
            }
        }

        // The caller owns both objects and must dispose them; every caller here wraps them in
        // using blocks.
        return (textFormat, textLayout);
    }

    private static Size GetSize(TextLayout textLayout)
    {
        // Rounds up so the integer size never cuts off a fractional pixel: 80.2 by 15.6 becomes 81
        // by 16.
        return new Size((int)Math.Ceiling(textLayout.Metrics.Width), (int)Math.Ceiling(textLayout.Metrics.Height));
    }

    /// <summary>
    /// A value key bundling the text, box size, style, em size, font and format; equality compares
    /// all six fields.
    /// </summary>
    private struct TextMeasureKey
    {
        private readonly string _text;
        private readonly System.Drawing.Size _size;
        private readonly System.Drawing.FontStyle _style;
        private readonly float _emSize;
        private readonly SharpDX.DirectWrite.Font _font;
        private readonly RenderStringFormat _format;

        public TextMeasureKey(string text, System.Drawing.Size size, System.Drawing.FontStyle style, float emSize, SharpDX.DirectWrite.Font font, RenderStringFormat format)
        {
            _text = text;
            _size = size;
            _style = style;
            _emSize = emSize;
            _font = font;
            _format = format;
        }

        public readonly string Text() => _text;

        public readonly System.Drawing.Size Size() => _size;

        public readonly System.Drawing.FontStyle Style() => _style;

        public readonly float EmSize() => _emSize;

        public readonly SharpDX.DirectWrite.Font Font() => _font;

        public readonly RenderStringFormat Format() => _format;

        public bool Matches(TextMeasureKey other)
        {
            // Font and format are compared with object Equals, so they match by reference unless
            // those types override equality.
            return Text() == other.Text()
                && Size().Equals(other.Size())
                && Style() == other.Style()
                && EmSize().Equals(other.EmSize())
                && Equals(Font(), other.Font())
                && Equals(Format(), other.Format());
        }

        public override bool Equals(object obj)
        {
            return obj is TextMeasureKey other && Matches(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null text and null references hash as 0, which agrees with Matches treating two
                // nulls as equal; each field is mixed in by multiplying by 397 and XORing, and
                // unchecked lets the products wrap on overflow.
                var hashCode = Text() != null ? Text().GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Size().GetHashCode();
                hashCode = (hashCode * 397) ^ (int)Style();
                hashCode = (hashCode * 397) ^ EmSize().GetHashCode();
                hashCode = (hashCode * 397) ^ (Font() != null ? Font().GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Format() != null ? Format().GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
