/*
 * Draws one line of text into a WriteableBitmap by rendering each character once to its own bitmap
 * and then copying those bitmaps side by side. DrawText finds a glyph bitmap through nested
 * dictionaries keyed by font size, boldness, font family and a character-plus-color key. On a miss
 * it builds a TextBlock, has element_cache rasterize it, and stores the wrapped result. Characters
 * are taken left to right until the next one would overflow the target width, then the fitted run
 * is aligned inside the target rectangle and copied pixel for pixel. element_cache keeps a byte-
 * and count-limited eviction queue over three kinds of cached image, and Duspose empties both
 * caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging
{
    public class TextDrawer
    {
        /// <summary>
        /// Glyph cache, nested as font size, then bold flag, then font family, then character/color
        /// key. Entries are only added here and only Duspose removes them. The wrapped bitmaps stay
        /// referenced even after element_cache evicts its own copy.
        /// </summary>
        private readonly Dictionary<float, Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>>> x_cachedText = new Dictionary<float, Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>>>();

        /// <summary>
        /// Rasterizes elements and tracks their memory cost. Its eviction affects only its own
        /// dictionaries, not x_cachedText.
        /// </summary>
        private TextDrawer.element_cache m_textElementCache = new TextDrawer.element_cache();

        public TextDrawer()
        {
        }

        /// <summary>
        /// Renders text as a single unwrapped line clipped to the width of dstBoundingRect, and
        /// positions it using only the Alignment and LineAlignment of stringFormat.
        /// </summary>
        public void DrawText(Rect dstBoundingRect, Color foreColor, float fontSize, string text, WriteableBitmap wb, FontFamily family, bool isBold, global::System.Drawing.StringFormat stringFormat)
        {
            // Null, empty or whitespace-only text draws nothing and adds no cache entries.
            if (string.IsNullOrWhiteSpace(text))
                return;
            Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>> byWeight;
            // Each level is created on first use, so a new size, weight or family only costs empty
            // dictionaries until a character is rendered under it.
            if (!this.x_cachedText.TryGetValue(fontSize, out byWeight))
            {
                byWeight = new Dictionary<bool, Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>>();
                this.x_cachedText.Add(fontSize, byWeight);
            }
            Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>> byFamily;
            if (!byWeight.TryGetValue(isBold, out byFamily))
            {
                byFamily = new Dictionary<FontFamily, Dictionary<char_brush, CachedItemIdentifiable>>();
                byWeight.Add(isBold, byFamily);
            }
            Dictionary<char_brush, CachedItemIdentifiable> glyphsByKey;
            if (!byFamily.TryGetValue(family, out glyphsByKey))
            {
                glyphsByKey = new Dictionary<char_brush, CachedItemIdentifiable>();
                byFamily.Add(family, glyphsByKey);
            }
            List<CachedItemIdentifiable> fittingGlyphs = new List<CachedItemIdentifiable>();
            float runningWidth = 0.0f;
            foreach (char character in text)
            {
                // A fresh key per character. Keys are mutable, so a key must not be changed after
                // it is added to glyphsByKey, or its hash would no longer match its bucket.
                char_brush glyphKey = new char_brush();
                glyphKey.set_char(character);
                glyphKey.set_color(foreColor);
                CachedItemIdentifiable glyph;
                if (!glyphsByKey.TryGetValue(glyphKey, out glyph))
                {
                    // The TextBlock carries the same size, weight, family and color as the key
                    // path, so the stored bitmap matches where it is filed.
                    TextBlock root = new TextBlock()
                    {
                        Text = character.ToString(),
                        FontFamily = family,
                        FontWeight = isBold ? FontWeights.Bold : FontWeights.Normal,
                        Foreground = new SolidColorBrush(foreColor),
                        FontSize = fontSize,
                        Margin = new Thickness(0.0)
                    };
                    // Requests display-mode text formatting and grayscale rather than ClearType
                    // anti-aliasing for the rasterized glyph.
                    TextOptions.SetTextFormattingMode(root, TextFormattingMode.Display);
                    TextOptions.SetTextRenderingMode(root, TextRenderingMode.Grayscale);
                    // element_cache keys on this new TextBlock instance, and WPF elements compare
                    // by reference, so reuse across calls comes from glyphsByKey, not from
                    // element_cache.
                    glyph = this.create_identifiable_from_visual(root);
                    glyphsByKey.Add(glyphKey, glyph);
                }
                // Stops at the first character that would overflow, even if later ones are
                // narrower. Example: width 100 and glyph widths 30, 30, 30, 30 keep three glyphs
                // (90), because the fourth would reach 120.
                if (runningWidth + glyph.get_x() > dstBoundingRect.Width)
                    break;
                fittingGlyphs.Add(glyph);
                runningWidth += glyph.get_x();
            }
            // Nothing fits when the first character alone is wider than the rectangle.
            if (fittingGlyphs.Count == 0)
                return;
            // Equal to runningWidth at this point.
            float textWidth = fittingGlyphs.Sum(a => a.get_x());
            // The tallest glyph sets the line height used for vertical placement.
            float tallestGlyphHeight = fittingGlyphs.Max(a => a.get_y());
            double x = dstBoundingRect.X;
            double y = dstBoundingRect.Y;
            // The fitted run is never wider than the rectangle, so Far and Center never move x
            // left of dstBoundingRect.X. Example: X = 10, Width = 100, textWidth = 40 gives 70 for
            // Far and 40 for Center. Near keeps 10.
            if (stringFormat.Alignment == System.Drawing.StringAlignment.Far)
                x = dstBoundingRect.X + dstBoundingRect.Width - textWidth;
            else if (stringFormat.Alignment == System.Drawing.StringAlignment.Center)
                x += (dstBoundingRect.Width - textWidth) / 2.0;
            // Example: Y = 0, Height = 50, tallest 20 gives y = 30 for Far and y = 15 for Center.
            if (stringFormat.LineAlignment == System.Drawing.StringAlignment.Far)
                y = dstBoundingRect.Y + dstBoundingRect.Height - tallestGlyphHeight;
            else if (stringFormat.LineAlignment == System.Drawing.StringAlignment.Center)
                y += (dstBoundingRect.Height - tallestGlyphHeight) / 2.0;
            foreach (CachedItemIdentifiable fittingGlyph in fittingGlyphs)
            {
                // Shifting each glyph down by the difference from the tallest aligns every bottom
                // edge. With y = 5 and tallest 20, a 16-pixel glyph is drawn at 9 and ends at 25,
                // like the tallest.
                this.draw_cached_image_element(fittingGlyph, new Rect(0.0, 0.0, fittingGlyph.get_x(), fittingGlyph.get_y()), new Point(x, y - fittingGlyph.get_y() + tallestGlyphHeight), wb);
                x += fittingGlyph.get_x();
            }
        }

        /// <summary>
        /// Rasterizes the element through the shared cache and records the bitmap's pixel width and
        /// height.
        /// </summary>
        private CachedItemIdentifiable create_identifiable_from_visual(FrameworkElement element)
        {
            return new CachedItemIdentifiable(this.m_textElementCache.get_cached_visual_image(element));
        }

        /// <summary>
        /// The destination and source rectangles have the glyph's own size, so the copy is one to
        /// one with no scaling.
        /// </summary>
        private void draw_cached_image_element(CachedItemIdentifiable glyph, Rect sourceRect, Point destination, WriteableBitmap bitmap)
        {
            WriteableBitmapExtensions.Blit(bitmap, new Rect(destination.X, destination.Y, glyph.get_x(), glyph.get_y()), glyph.get_cached_bitmap_image(), sourceRect);
        }

        /// <summary>
        /// Clears both caches. The drawer stays usable because DrawText rebuilds the dictionaries
        /// on demand.
        /// </summary>
        public void Duspose()
        {
            this.x_cachedText.Clear();
            this.m_textElementCache.clear();
        }

        /// <summary>
        /// Cache key that compares either by a framework element or by a size plus a brush,
        /// depending on which constructor built it.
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

            /// <summary>
            /// Built from the same fields Equals compares, so keys that are equal by content hash
            /// alike.
            /// </summary>
            public override int GetHashCode()
            {
                if (this.m_framework_element != null)
                    return this.m_framework_element.GetHashCode();
                Size size = this.m_size;
                int widthHash = size.Width.GetHashCode();
                size = this.m_size;
                int heightHash = size.Height.GetHashCode();
                int hash = widthHash ^ heightHash;
                // Linear gradient brushes hash by content (stops, start and end points), so
                // separately created but identical gradients share a hash.
                if (this.m_brush is LinearGradientBrush)
                {
                    foreach (GradientStop gradientStop in ((LinearGradientBrush)this.m_brush).GradientStops)
                    {
                        int hashWithColor = hash ^ gradientStop.Color.GetHashCode();
                        double offset = gradientStop.Offset;
                        int offsetHash = offset.GetHashCode();
                        hash = hashWithColor ^ offsetHash;
                    }
                    Point point = ((LinearGradientBrush)this.m_brush).StartPoint;
                    int startPointHash = point.GetHashCode();
                    int hashWithStartPoint = hash ^ startPointHash;
                    point = ((LinearGradientBrush)this.m_brush).EndPoint;
                    int endPointHash = point.GetHashCode();
                    hash = hashWithStartPoint ^ endPointHash;
                }
                else
                    hash ^= this.m_brush.GetHashCode();
                return hash;
            }

            /// <summary>
            /// Element keys delegate to the element. Otherwise width and height must match exactly
            /// before the brushes are compared.
            /// </summary>
            public override bool Equals(object obj)
            {
                TextDrawer.brush_or_framework_element other = obj as TextDrawer.brush_or_framework_element;
                if (other == null)
                    return false;
                if (this.m_framework_element != null)
                    return this.m_framework_element.Equals(other.m_framework_element);
                Size size = other.m_size;
                double otherWidth = size.Width;
                size = this.m_size;
                double width = size.Width;
                if (otherWidth != width)
                    return false;
                size = other.m_size;
                double otherHeight = size.Height;
                size = this.m_size;
                double height = size.Height;
                if (otherHeight != height)
                    return false;
                // Other brushes fall back on the brush's own Equals.
                if (!(this.m_brush is LinearGradientBrush))
                    return this.m_brush.Equals(other.m_brush);
                // Linear gradients are equal only if start point, end point, stop count and every
                // stop's color and offset match.
                if (!(other.m_brush is LinearGradientBrush) || ((LinearGradientBrush)this.m_brush).StartPoint != ((LinearGradientBrush)other.m_brush).StartPoint || ((LinearGradientBrush)this.m_brush).EndPoint != ((LinearGradientBrush)other.m_brush).EndPoint)
                    return false;
                GradientStopCollection stops = ((LinearGradientBrush)this.m_brush).GradientStops;
                GradientStopCollection otherStops = ((LinearGradientBrush)other.m_brush).GradientStops;
                if (stops.Count != otherStops.Count)
                    return false;
                // Stops are compared by position, so the same stops in a different order are not
                // equal.
                for (int index = 0; index < stops.Count; ++index)
                {
                    GradientStop stop = stops[index];
                    GradientStop otherStop = otherStops[index];
                    if (stop.Color != otherStop.Color)
                        return false;
                    double offset = stop.Offset;
                    double otherOffset = otherStop.Offset;
                    if (offset != otherOffset)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Holds one rendered bitmap with its pixel width in x and pixel height in y. Both are
        /// fixed at construction because the setters are private.
        /// </summary>
        internal sealed class CachedItemIdentifiable
        {
            private readonly WriteableBitmap m_cached_bitmap_image;
            private float m_x;
            private float m_y;

            public CachedItemIdentifiable(WriteableBitmap bitmap)
            {
                this.m_cached_bitmap_image = bitmap;
                this.set_x(this.m_cached_bitmap_image.PixelWidth);
                this.set_y(this.m_cached_bitmap_image.PixelHeight);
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
        /// Dictionary key for a glyph: a character paired with its foreground color.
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

            /// <summary>
            /// Uses the same two fields as Equals, so equal keys hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return this.get_color().GetHashCode() ^ this.get_char().GetHashCode();
            }

            public override bool Equals(object obj)
            {
                TextDrawer.char_brush other = obj as TextDrawer.char_brush;
                if (other == null)
                    return false;
                return other.get_char() == this.get_char() && other.get_color() == this.get_color();
            }
        }

        /// <summary>
        /// Memory-bounded cache for raw byte images, int-pixel rotated images and rasterized
        /// elements. One queue orders evictions across all three.
        /// </summary>
        private sealed class element_cache
        {
            /// <summary>
            /// Running estimate in bytes of all cached image data.
            /// </summary>
            private int c_size;
            /// <summary>
            /// Entries are kept in insertion order. Lookups and replacements do not move them, so
            /// eviction removes the oldest inserted first.
            /// </summary>
            private readonly LinkedList<Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>> m_lru_queue = new LinkedList<Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>>();
            private readonly Dictionary<TextDrawer.brush_or_framework_element, byte[]> m_element_bitmap_cache = new Dictionary<TextDrawer.brush_or_framework_element, byte[]>();
            private readonly Dictionary<TextDrawer.brush_or_framework_element, WriteableBitmap> m_element_visual_cache = new Dictionary<TextDrawer.brush_or_framework_element, WriteableBitmap>();
            private readonly Dictionary<TextDrawer.brush_or_framework_element, int[]> m_element_rotated_bitmap_cache = new Dictionary<TextDrawer.brush_or_framework_element, int[]>();
            /// <summary>
            /// Byte budget (32 × 1024 × 1024) and entry limit. Both are mutable statics, and a
            /// change takes effect at the next eviction pass.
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

            /// <summary>
            /// Evicts from the front of the queue until both limits hold again, subtracting each
            /// evicted item's size from c_size.
            /// </summary>
            private void remove_last()
            {
                while (this.c_size > element_cache.MAX_CACHE_SIZE || this.m_lru_queue.Count > element_cache.MAX_CACHE_ITEMS_COUNT)
                {
                    Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type> entry = this.m_lru_queue.First.Value;
                    this.m_lru_queue.RemoveFirst();
                    switch (entry.Item2)
                    {
                        case TextDrawer.element_cache.cache_type.cached_bitmap_image:
                            this.c_size -= this.m_element_bitmap_cache[entry.Item1].Length;
                            this.m_element_bitmap_cache.Remove(entry.Item1);
                            continue;
                        case TextDrawer.element_cache.cache_type.cached_rotated_bitmap_image:
                            // Each int is one 4-byte pixel.
                            this.c_size -= this.m_element_rotated_bitmap_cache[entry.Item1].Length * 4;
                            this.m_element_rotated_bitmap_cache.Remove(entry.Item1);
                            continue;
                        case TextDrawer.element_cache.cache_type.cached_visual_image:
                            WriteableBitmap bitmap = this.m_element_visual_cache[entry.Item1];
                            // Pbgra32 visuals use 4 bytes per pixel.
                            this.c_size -= bitmap.PixelHeight * bitmap.PixelWidth * 4;
                            this.m_element_visual_cache.Remove(entry.Item1);
                            continue;
                        default:
                            throw new Exception(global::al.hf(2067418175));
                    }
                }
            }

            /// <summary>
            /// Replacing an existing key only adjusts c_size (old 100 bytes out, new 120 in gives
            /// +20). It adds no queue entry and runs no eviction.
            /// </summary>
            public void add_cached_bitmap_image(Size size, Brush brush, byte[] bytes)
            {
                TextDrawer.brush_or_framework_element key = new TextDrawer.brush_or_framework_element(size, brush);
                if (this.m_element_bitmap_cache.ContainsKey(key))
                {
                    this.c_size -= this.m_element_bitmap_cache[key].Length;
                    this.m_element_bitmap_cache[key] = bytes;
                    this.c_size += bytes.Length;
                }
                else
                {
                    this.m_element_bitmap_cache.Add(key, bytes);
                    this.c_size += bytes.Length;
                    this.m_lru_queue.AddLast(new Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>(key, TextDrawer.element_cache.cache_type.cached_bitmap_image));
                    this.remove_last();
                }
            }

            /// <summary>
            /// Returns null on a miss.
            /// </summary>
            public byte[] try_get_cached_bitmap_image(Size size, Brush brush)
            {
                byte[] bytes;
                return this.m_element_bitmap_cache.TryGetValue(new TextDrawer.brush_or_framework_element(size, brush), out bytes) ? bytes : null;
            }

            /// <summary>
            /// Rasterizes only on a miss and charges width × height × 4 bytes. Eviction runs on
            /// hits too, so limits lowered since the last call are enforced here.
            /// </summary>
            public WriteableBitmap get_cached_visual_image(FrameworkElement element)
            {
                TextDrawer.brush_or_framework_element key = new TextDrawer.brush_or_framework_element(element);
                WriteableBitmap cachedVisualImage;
                if (!this.m_element_visual_cache.TryGetValue(key, out cachedVisualImage))
                {
                    cachedVisualImage = element_cache.create_bitmap_visual(element);
                    this.m_element_visual_cache.Add(key, cachedVisualImage);
                    this.c_size += cachedVisualImage.PixelWidth * cachedVisualImage.PixelHeight * 4;
                    this.m_lru_queue.AddLast(new Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>(key, TextDrawer.element_cache.cache_type.cached_visual_image));
                }
                // Even if the new bitmap is evicted here, the caller still gets the returned
                // reference.
                this.remove_last();
                return cachedVisualImage;
            }

            /// <summary>
            /// Lays out the element at its natural size and renders it to a new bitmap.
            /// </summary>
            private static WriteableBitmap create_bitmap_visual(FrameworkElement element)
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                element.Arrange(new Rect(new Point(0.0, 0.0), element.DesiredSize));
                Size desiredSize = element.DesiredSize;
                // Truncates to whole pixels and keeps at least 1, so 7.6 × 15.96 becomes 7 × 15
                // and a zero-size element still yields a 1 × 1 bitmap.
                int width = Math.Max(1, (int)desiredSize.Width);
                desiredSize = element.DesiredSize;
                int height = Math.Max(1, (int)desiredSize.Height);
                // At 96 DPI one device-independent unit maps to one pixel.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(element);
                return new WriteableBitmap(renderTargetBitmap);
            }

            /// <summary>
            /// Same replacement and insertion rules as add_cached_bitmap_image, with sizes counted
            /// as 4 bytes per int.
            /// </summary>
            public void add_cached_rotated_bitmap_image(Size size, Brush brush, int[] pixels)
            {
                TextDrawer.brush_or_framework_element key = new TextDrawer.brush_or_framework_element(size, brush);
                if (this.m_element_rotated_bitmap_cache.ContainsKey(key))
                {
                    this.c_size -= this.m_element_rotated_bitmap_cache[key].Length * 4;
                    this.m_element_rotated_bitmap_cache[key] = pixels;
                    this.c_size += pixels.Length * 4;
                }
                else
                {
                    this.m_element_rotated_bitmap_cache.Add(key, pixels);
                    this.c_size += pixels.Length * 4;
                    this.m_lru_queue.AddLast(new Tuple<TextDrawer.brush_or_framework_element, TextDrawer.element_cache.cache_type>(key, TextDrawer.element_cache.cache_type.cached_rotated_bitmap_image));
                    this.remove_last();
                }
            }

            public int[] try_get_cached_rotated_bitmap_image(Size size, Brush brush)
            {
                int[] pixels;
                return this.m_element_rotated_bitmap_cache.TryGetValue(new TextDrawer.brush_or_framework_element(size, brush), out pixels) ? pixels : null;
            }

            /// <summary>
            /// Empties the queue and all three dictionaries together and resets the byte count, so
            /// the size accounting stays consistent.
            /// </summary>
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
