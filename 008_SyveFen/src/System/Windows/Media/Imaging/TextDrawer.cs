using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Renders text one character at a time, caching each glyph bitmap by font size, weight,
    /// family, character and colour, then blits the cached glyphs onto the target bitmap.
    /// </summary>
    public class TextDrawer
    {
        /// <summary>
        /// Nested lookup keyed by size, bold flag, family, then character plus colour; entries here
        /// are never evicted, only cleared by Duspose, even when the element cache drops its own
        /// copy.
        /// </summary>
        private readonly Dictionary<float, Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>>> x_cachedText = new Dictionary<float, Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>>>();

        private TextDrawer.element_cache m_textElementCache = new TextDrawer.element_cache();

        public TextDrawer()
        {
        }

        /// <summary>
        /// Only StringFormat's Alignment and LineAlignment are read; other format flags have no
        /// effect.
        /// </summary>
        public void DrawText(Rect dstBoundingRect, Color foreColor, float fontSize, string text, WriteableBitmap wb, FontFamily family, bool isBold, global::System.Drawing.StringFormat stringFormat)
        {
            // Null, empty or whitespace-only text draws nothing and creates no cache entries.
            if (string.IsNullOrWhiteSpace(text))
                return;
            Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>> dictionary1;
            if (!this.x_cachedText.TryGetValue(fontSize, out dictionary1))
            {
                dictionary1 = new Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>>();
                this.x_cachedText.Add(fontSize, dictionary1);
            }
            Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>> dictionary2;
            if (!dictionary1.TryGetValue(isBold, out dictionary2))
            {
                dictionary2 = new Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>();
                dictionary1.Add(isBold, dictionary2);
            }
            Dictionary<char_brush, CachedItemIdentifiable> dictionary1_1;
            if (!dictionary2.TryGetValue(family, out dictionary1_1))
            {
                dictionary1_1 = new Dictionary<char_brush, CachedItemIdentifiable>();
                dictionary2.Add(family, dictionary1_1);
            }
            // Collects only the glyphs that fit within the box width; the first glyph that would
            // overflow stops the run, so text is truncated rather than wrapped.
            List<CachedItemIdentifiable> cachedItemIdentifiableList = new List<CachedItemIdentifiable>();
            float num1 = 0.0f;
            foreach (char key1 in text)
            {
                char_brush charBrush = new char_brush();
                charBrush.set_char(key1);
                charBrush.set_color(foreColor);
                char_brush key2 = charBrush;
                CachedItemIdentifiable cachedItemIdentifiable;
                // A glyph is rendered only on first use for this size, weight, family, character
                // and colour combination.
                if (!dictionary1_1.TryGetValue(key2, out cachedItemIdentifiable))
                {
                    TextBlock root = new TextBlock()
                    {
                        Text = key1.ToString(),
                        FontFamily = family,
                        FontWeight = isBold ? FontWeights.Bold : FontWeights.Normal,
                        Foreground = (Brush)new SolidColorBrush(foreColor),
                        FontSize = (double)fontSize,
                        Margin = new Thickness(0.0)
                    };
                    // Display formatting with grayscale rendering keeps glyph bitmaps
                    // pixel-snapped and free of coloured subpixel fringes when blitted.
                    TextOptions.SetTextFormattingMode((DependencyObject)root, TextFormattingMode.Display);
                    TextOptions.SetTextRenderingMode((DependencyObject)root, TextRenderingMode.Grayscale);
                    cachedItemIdentifiable = this.create_identifiable_from_visual((FrameworkElement)root);
                    dictionary1_1.Add(key2, cachedItemIdentifiable);
                }
                // Clip on the running width: with a 50 wide box and 12 wide glyphs, four glyphs
                // fit (48) and the fifth (60) stops the loop.
                if (num1 + cachedItemIdentifiable.get_x() > dstBoundingRect.Width)
                    break;
                cachedItemIdentifiableList.Add(cachedItemIdentifiable);
                num1 += cachedItemIdentifiable.get_x();
            }
            // Nothing fits when even the first glyph is wider than the box.
            if (cachedItemIdentifiableList.Count == 0)
                return;
            // Total width and tallest glyph height drive the alignment offsets below.
            float num2 = cachedItemIdentifiableList.Sum<CachedItemIdentifiable>((Func<CachedItemIdentifiable, float>)(a => a.get_x()));
            float num3 = cachedItemIdentifiableList.Max<CachedItemIdentifiable>((Func<CachedItemIdentifiable, float>)(a => a.get_y()));
            double x = dstBoundingRect.X;
            double y = dstBoundingRect.Y;
            // Near (or any other value) keeps the left edge; Far right-aligns; Center splits the
            // slack, e.g. width 100 and text 40 gives an offset of 30.
            if (stringFormat.Alignment == System.Drawing.StringAlignment.Far)
                x = dstBoundingRect.X + dstBoundingRect.Width - (double)num2;
            else if (stringFormat.Alignment == System.Drawing.StringAlignment.Center)
                x += (dstBoundingRect.Width - (double)num2) / 2.0;
            // Vertical alignment uses the tallest glyph, so the line is placed as one block of
            // that height.
            if (stringFormat.LineAlignment == System.Drawing.StringAlignment.Far)
                y = dstBoundingRect.Y + dstBoundingRect.Height - (double)num3;
            else if (stringFormat.LineAlignment == System.Drawing.StringAlignment.Center)
                y += (dstBoundingRect.Height - (double)num3) / 2.0;
            foreach (CachedItemIdentifiable identifiable in cachedItemIdentifiableList)
            {
                double num4 = x;
                // Each glyph is shifted down by the difference from the tallest glyph so all
                // glyphs share a bottom edge.
                this.draw_cached_image_element(identifiable, new Rect(0.0, 0.0, (double)identifiable.get_x(), (double)identifiable.get_y()), new Point(num4, y - (double)identifiable.get_y() + (double)num3), wb);
                x += (double)identifiable.get_x();
            }
        }

        private CachedItemIdentifiable create_identifiable_from_visual(FrameworkElement a)
        {
            return new CachedItemIdentifiable(this.m_textElementCache.get_cached_visual_image(a));
        }

        private void draw_cached_image_element(CachedItemIdentifiable a, Rect b, Point e, WriteableBitmap g)
        {
            // Copies the whole cached glyph to a rectangle of its own size at the target point, so
            // no scaling takes place.
            WriteableBitmapExtensions.Blit(g, new Rect(e.X, e.Y, (double)a.get_x(), (double)a.get_y()), a.get_cached_bitmap_image(), b);
        }

        public void Duspose()
        {
            // Clears both levels so the per-glyph dictionary does not keep bitmaps the element
            // cache has released.
            this.x_cachedText.Clear();
            this.m_textElementCache.clear();
        }

        /// <summary>
        /// Cache key holding either a framework element, compared by its own identity and equality,
        /// or a size plus brush, compared by value.
        /// </summary>
        private sealed class brush_or_framework_element
        {
            private readonly Brush m_brush;
            private readonly FrameworkElement m_framework_element;
            private readonly Size m_size;

            public brush_or_framework_element(Size size, Brush brush)
            {
                this.m_size = size;
                this.m_brush = brush;
            }

            public brush_or_framework_element(FrameworkElement framework_element)
            {
                this.m_framework_element = framework_element;
            }

            public override int GetHashCode()
            {
                if (this.m_framework_element != null)
                    return this.m_framework_element.GetHashCode();
                Size size = this.m_size;
                int num1 = size.Width.GetHashCode();
                size = this.m_size;
                int num2 = size.Height.GetHashCode();
                int num3 = num1 ^ num2;
                // Linear gradients hash by their stops and end points so equal-looking brushes
                // built separately map to the same key.
                if (this.m_brush is LinearGradientBrush)
                {
                    foreach (GradientStop gradientStop in ((GradientBrush)((LinearGradientBrush)this.m_brush)).GradientStops)
                    {
                        int num4 = num3 ^ gradientStop.Color.GetHashCode();
                        double offset = gradientStop.Offset;
                        int num5 = offset.GetHashCode();
                        num3 = num4 ^ num5;
                    }
                    int num6 = num3;
                    Point point = ((LinearGradientBrush)this.m_brush).StartPoint;
                    int hashCode = point.GetHashCode();
                    int num7 = num6 ^ hashCode;
                    point = ((LinearGradientBrush)this.m_brush).EndPoint;
                    int num8 = point.GetHashCode();
                    num3 = num7 ^ num8;
                }
                else
                    num3 ^= this.m_brush.GetHashCode();
                return num3;
            }

            public override bool Equals(object obj)
            {
                TextDrawer.brush_or_framework_element framework_element1 = obj as TextDrawer.brush_or_framework_element;
                if (framework_element1 == null)
                    return false;
                // Element keys compare only the element; size and brush stay unset for them.
                if (this.m_framework_element != null)
                    return this.m_framework_element.Equals((object)framework_element1.m_framework_element);
                Size size = framework_element1.m_size;
                double width1 = size.Width;
                size = this.m_size;
                double width2 = size.Width;
                if (width1 != width2)
                    return false;
                size = framework_element1.m_size;
                double height1 = size.Height;
                size = this.m_size;
                double height2 = size.Height;
                if (height1 != height2)
                    return false;
                if (!(this.m_brush is LinearGradientBrush))
                    return this.m_brush.Equals(framework_element1.m_brush);
                // A gradient brush matches only another linear gradient with the same start, end
                // and stop sequence in order.
                if (!(framework_element1.m_brush is LinearGradientBrush) || ((LinearGradientBrush)this.m_brush).StartPoint != ((LinearGradientBrush)framework_element1.m_brush).StartPoint || ((LinearGradientBrush)this.m_brush).EndPoint != ((LinearGradientBrush)framework_element1.m_brush).EndPoint)
                    return false;
                GradientStopCollection gradientStops1 = ((GradientBrush)((LinearGradientBrush)this.m_brush)).GradientStops;
                GradientStopCollection gradientStops2 = ((GradientBrush)((LinearGradientBrush)framework_element1.m_brush)).GradientStops;
                if (gradientStops1.Count != gradientStops2.Count)
                    return false;
                for (int index = 0; index < gradientStops1.Count; ++index)
                {
                    GradientStop gradientStop1 = gradientStops1[index];
                    GradientStop gradientStop2 = gradientStops2[index];
                    if (gradientStop1.Color != gradientStop2.Color)
                        return false;
                    double offset1 = gradientStop1.Offset;
                    double offset2 = gradientStop2.Offset;
                    if (offset1 != offset2)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Wraps a rendered glyph bitmap with its pixel width and height, fixed at construction.
        /// </summary>
        internal sealed class CachedItemIdentifiable
        {
            private readonly WriteableBitmap m_cached_bitmap_image;
            private float m_x;
            private float m_y;

            public CachedItemIdentifiable(WriteableBitmap a)
            {
                this.m_cached_bitmap_image = a;
                this.set_x((float)this.m_cached_bitmap_image.PixelWidth);
                this.set_y((float)this.m_cached_bitmap_image.PixelHeight);
            }

            public WriteableBitmap get_cached_bitmap_image()
            {
                return this.m_cached_bitmap_image;
            }

            public void InvalidateState()
            {
            }

            public float get_x()
            {
                return this.m_x;
            }

            private void set_x(float value)
            {
                this.m_x = value;
            }

            public float get_y()
            {
                return this.m_y;
            }

            private void set_y(float value)
            {
                this.m_y = value;
            }
        }

        /// <summary>
        /// Character plus colour key; a new instance is built per lookup, so equality and hashing
        /// must be by value.
        /// </summary>
        private sealed class char_brush
        {
            private Color m_color;
            private char m_char;

            private Color get_color()
            {
                return this.m_color;
            }

            public void set_color(Color value)
            {
                this.m_color = value;
            }

            private char get_char()
            {
                return this.m_char;
            }

            public void set_char(char value)
            {
                this.m_char = value;
            }

            public override int GetHashCode()
            {
                return this.get_color().GetHashCode() ^ this.get_char().GetHashCode();
            }

            public override bool Equals(object obj)
            {
                TextDrawer.char_brush charBrush = obj as TextDrawer.char_brush;
                if (charBrush == null)
                    return false;
                return charBrush.get_char() == this.get_char() && charBrush.get_color() == this.get_color();
            }
        }

        /// <summary>
        /// Byte-bounded, count-bounded cache evicting entries in insertion order; lookups do not
        /// move entries, so it is oldest-first rather than least-recently-used.
        /// </summary>
        private sealed class element_cache
        {
            /// <summary>
            /// Approximate bytes held: byte arrays by length, int arrays and visual bitmaps at four
            /// bytes per element or pixel.
            /// </summary>
            private int c_size;
            private readonly LinkedList<Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>> m_lru_queue = new LinkedList<Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>>();
            private readonly Dictionary<TextDrawer.brush_or_framework_element, byte[]> m_element_bitmap_cache = new Dictionary<TextDrawer.brush_or_framework_element, byte[]>();
            private readonly Dictionary<TextDrawer.brush_or_framework_element, WriteableBitmap> m_element_visual_cache = new Dictionary<TextDrawer.brush_or_framework_element, WriteableBitmap>();
            private readonly Dictionary<TextDrawer.brush_or_framework_element, int[]> m_element_rotated_bitmap_cache = new Dictionary<TextDrawer.brush_or_framework_element, int[]>();
            /// <summary>
            /// Size limit in bytes; eviction runs while either this or the item count limit is
            /// exceeded.
            /// </summary>
            public static int MAX_CACHE_SIZE = 33554432;
            public static int MAX_CACHE_ITEMS_COUNT = 2048;

            private enum cache_type
            {
                cached_bitmap_image = 0,
                cached_rotated_bitmap_image = 1,
                cached_visual_image = 2,
            }

            public int get_size()
            {
                return this.c_size;
            }

            private void remove_last()
            {
                // Removes from the front of the queue, the oldest insertion, until both limits
                // hold again.
                while (this.c_size > element_cache.MAX_CACHE_SIZE || this.m_lru_queue.Count > element_cache.MAX_CACHE_ITEMS_COUNT)
                {
                    Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type> tuple = this.m_lru_queue.First.Value;
                    this.m_lru_queue.RemoveFirst();
                    switch (tuple.Item2)
                    {
                        case TextDrawer.element_cache.cache_type.cached_bitmap_image:
                            this.c_size -= this.m_element_bitmap_cache[tuple.Item1].Length;
                            this.m_element_bitmap_cache.Remove(tuple.Item1);
                            continue;
                        case TextDrawer.element_cache.cache_type.cached_rotated_bitmap_image:
                            this.c_size -= this.m_element_rotated_bitmap_cache[tuple.Item1].Length * 4;
                            this.m_element_rotated_bitmap_cache.Remove(tuple.Item1);
                            continue;
                        case TextDrawer.element_cache.cache_type.cached_visual_image:
                            WriteableBitmap writeableBitmap = this.m_element_visual_cache[tuple.Item1];
                            this.c_size -= ((BitmapSource)writeableBitmap).PixelHeight * ((BitmapSource)writeableBitmap).PixelWidth * 4;
                            this.m_element_visual_cache.Remove(tuple.Item1);
                            continue;
                        default:
                            throw new Exception(global::al.hf(2067418175));
                    }
                }
            }

            /// <summary>
            /// Replacing an existing key adjusts the size but keeps the queue position and skips
            /// eviction, so the size may exceed the limit until the next insertion.
            /// </summary>
            public void add_cached_bitmap_image(Size a, Brush b, byte[] e)
            {
                TextDrawer.brush_or_framework_element key = new TextDrawer.brush_or_framework_element(a, b);
                if (this.m_element_bitmap_cache.ContainsKey(key))
                {
                    this.c_size -= this.m_element_bitmap_cache[key].Length;
                    this.m_element_bitmap_cache[key] = e;
                    this.c_size += e.Length;
                }
                else
                {
                    this.m_element_bitmap_cache.Add(key, e);
                    this.c_size += e.Length;
                    this.m_lru_queue.AddLast(new Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>(key, TextDrawer.element_cache.cache_type.cached_bitmap_image));
                    this.remove_last();
                }
            }

            public byte[] try_get_cached_bitmap_image(Size a, Brush b)
            {
                byte[] numArray;
                return this.m_element_bitmap_cache.TryGetValue(new TextDrawer.brush_or_framework_element(a, b), out numArray) ? numArray : (byte[])null;
            }

            /// <summary>
            /// Each call builds a new key from the element instance, so a freshly created TextBlock
            /// never matches an earlier one; this level mainly tracks size and eviction.
            /// </summary>
            public WriteableBitmap get_cached_visual_image(FrameworkElement a)
            {
                TextDrawer.brush_or_framework_element key = new TextDrawer.brush_or_framework_element(a);
                WriteableBitmap cachedVisualImage;
                if (!this.m_element_visual_cache.TryGetValue(key, out cachedVisualImage))
                {
                    // The returned bitmap stays referenced by the caller after eviction here, so
                    // eviction frees memory only once callers drop it.
                    cachedVisualImage = element_cache.create_bitmap_visual(a);
                    this.m_element_visual_cache.Add(key, cachedVisualImage);
                    this.c_size += ((BitmapSource)cachedVisualImage).PixelWidth * ((BitmapSource)cachedVisualImage).PixelHeight * 4;
                    this.m_lru_queue.AddLast(new Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>(key, TextDrawer.element_cache.cache_type.cached_visual_image));
                }
                this.remove_last();
                return cachedVisualImage;
            }

            private static WriteableBitmap create_bitmap_visual(FrameworkElement a)
            {
                // Measures with unbounded space so the element takes its natural size before being
                // arranged at the origin.
                a.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                a.Arrange(new Rect(new Point(0.0, 0.0), a.DesiredSize));
                Size desiredSize = a.DesiredSize;
                // Fractional desired sizes are truncated, which can trim up to one pixel from the
                // right or bottom edge.
                int width = Math.Max(1, (int)desiredSize.Width);
                desiredSize = a.DesiredSize;
                int height = Math.Max(1, (int)desiredSize.Height);
                // Pbgra32 at 96 DPI makes one device-independent unit one pixel, matching the four
                // bytes per pixel counted in the cache size.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Pbgra32);
                renderTargetBitmap.Render((Visual)a);
                return new WriteableBitmap((BitmapSource)renderTargetBitmap);
            }

            public void add_cached_rotated_bitmap_image(Size a, Brush b, int[] e)
            {
                TextDrawer.brush_or_framework_element key = new TextDrawer.brush_or_framework_element(a, b);
                if (this.m_element_rotated_bitmap_cache.ContainsKey(key))
                {
                    this.c_size -= this.m_element_rotated_bitmap_cache[key].Length * 4;
                    this.m_element_rotated_bitmap_cache[key] = e;
                    this.c_size += e.Length * 4;
                }
                else
                {
                    this.m_element_rotated_bitmap_cache.Add(key, e);
                    this.c_size += e.Length * 4;
                    this.m_lru_queue.AddLast(new Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>(key, TextDrawer.element_cache.cache_type.cached_rotated_bitmap_image));
                    this.remove_last();
                }
            }

            public int[] try_get_cached_rotated_bitmap_image(Size a, Brush b)
            {
                int[] numArray;
                return this.m_element_rotated_bitmap_cache.TryGetValue(new TextDrawer.brush_or_framework_element(a, b), out numArray) ? numArray : (int[])null;
            }

            public void clear()
            {
                this.m_lru_queue.Clear();
                this.m_element_bitmap_cache.Clear();
                this.m_element_visual_cache.Clear();
                this.m_element_rotated_bitmap_cache.Clear();
                this.c_size = 0;
            }
        }
    }
}
