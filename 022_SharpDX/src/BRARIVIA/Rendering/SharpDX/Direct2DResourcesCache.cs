/*
 * Caches Direct2D brushes, stroke styles and bitmaps for one render target, and passes text
 * measuring and drawing to a DirectWrite text renderer. Solid brushes are keyed by ARGB value and
 * custom dash styles by their pattern. Each holder marks itself touched when it is read. When its
 * timer allows, CleanUnusedResources disposes entries not touched since the previous sweep and
 * clears the mark on the rest. Brushes and bitmaps are created on the stored render target, so
 * ResetRenderTarget supplies that target; changing targets disposes the brushes, bitmaps and base
 * line style. Dispose resets to a null target, then releases the text renderer and the custom
 * styles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using Bitmap = SharpDX.Direct2D1.Bitmap;
using Brush = SharpDX.Direct2D1.Brush;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using Image = System.Drawing.Image;
using LinearGradientBrush = SharpDX.Direct2D1.LinearGradientBrush;
using LineJoin = SharpDX.Direct2D1.LineJoin;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Rectangle = System.Drawing.Rectangle;

namespace BRARIVIA.Rendering.SharpDX
{
    public sealed partial class Direct2DResourcesCache : IDisposable
    {
        #region Fields

        /// <summary>
        /// Solid brushes keyed by Color.ToArgb(). An entry may hold a disposed brush, which
        /// GetBrush replaces the next time that color is asked for.
        /// </summary>
        private readonly Dictionary<Int32, BrushHolder> _brushesHolders = new Dictionary<Int32, BrushHolder>();
        /// <summary>
        /// Stroke styles built for DashStyle.Custom pens, searched linearly by dash pattern.
        /// </summary>
        private readonly List<StrokeStyleHolder> _customStrokeStyleHolders = new List<StrokeStyleHolder>();
        /// <summary>
        /// Bitmaps converted from GDI+ images, keyed by the Image reference and trimmed to 20
        /// entries in GetD2DBitmap.
        /// </summary>
        private readonly Dictionary<Image, Bitmap> _imagesRepository = new Dictionary<Image, Bitmap>();
        private readonly DirectWriteTextRenderer _stringCache;
        /// <summary>
        /// Gates CleanUnusedResources, so a sweep runs only when IsTimeOver reports true.
        /// </summary>
        private readonly IntervalTimer _timer = new IntervalTimer(10000, true);
        private readonly Boolean _userD2DFactory;
        /// <summary>
        /// Dispose releases the DirectWrite factory only when this flag is false, that is, when the
        /// constructor created it.
        /// </summary>
        private readonly Boolean _userDwFactory;
        /// <summary>
        /// ARGB of the last color served by GetBrush; with _currentBrushHolder it forms a one-entry
        /// shortcut ahead of the dictionary. The reset value 0 can never match, because an ARGB of
        /// 0 has alpha 0 and GetBrush returns null before comparing.
        /// </summary>
        private Int32 _brushArgbMatchId;
        private BrushHolder _currentBrushHolder;
        /// <summary>
        /// Last pen that passed the reuse check in GetBrush(RenderPen). Its dash style and pattern
        /// decide whether _currentStrokeStyleHolder can be handed out again.
        /// </summary>
        private RenderPen _currentPen;
        private StrokeStyleHolder _currentStrokeStyleHolder;
        /// <summary>
        /// Preset stroke styles for the GDI+ dash styles, created on first use and kept across
        /// sweeps and target changes.
        /// </summary>
        private StrokeStyleHolder _dashDot;
        private StrokeStyleHolder _dashDotDot;
        private StrokeStyleHolder _dash;
        private StrokeStyleHolder _dot;
        /// <summary>
        /// Base style with bevel joins, used for solid or transparent pens and as the fallback;
        /// ResetRenderTarget disposes it and GetBrush(RenderPen) rebuilds it.
        /// </summary>
        private StrokeStyleHolder _lineStyle;
        private RenderTarget _renderTarget;

        #endregion
        #region Constructor

        /// <summary>
        /// Factories passed in are used as given, and missing ones are created here. The flags
        /// record which case applied, and the text renderer is built on the DirectWrite factory
        /// with the DPI scales.
        /// </summary>
        public Direct2DResourcesCache(Double dpiXScale, Double dpiYScale, Factory d2dFactory = null, global::SharpDX.DirectWrite.Factory dwtFactory = null)
        {
            DpiYScale = dpiYScale;
            DpiXScale = dpiXScale;
            D2DFactory = d2dFactory ?? new Factory();
            _userD2DFactory = d2dFactory != null;
            DwFactory = dwtFactory ?? new global::SharpDX.DirectWrite.Factory();
            _userDwFactory = dwtFactory != null;
            _stringCache = new DirectWriteTextRenderer(DwFactory, dpiXScale, dpiYScale);
        }

        #endregion
        #region Properties

        public Double DpiXScale { get; }

        public Double DpiYScale { get; }

        public Factory D2DFactory { get; private set; }

        public global::SharpDX.DirectWrite.Factory DwFactory { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// A fully transparent color returns null. Otherwise the last color is checked first, then
        /// the dictionary, and a cached brush that has been disposed is rebuilt and replaces its
        /// entry. Each read through GetBrush2 marks the holder for the next sweep.
        /// </summary>
        public Brush GetBrush(Color color)
        {
            if (color.A == 0)
                return null;
            var colorArgb = color.ToArgb();
            if (colorArgb == _brushArgbMatchId && _currentBrushHolder != null && !_currentBrushHolder.GetBrush2().IsDisposed)
                return _currentBrushHolder.GetBrush2();
            // TryGetValue writes into _currentBrushHolder, so after a miss it is null and is set
            // to the new holder here.
            if (!_brushesHolders.TryGetValue(colorArgb, out _currentBrushHolder))
            {
                _currentBrushHolder = new BrushHolder(new SolidColorBrush(_renderTarget, Direct2DRenderContext.ToRawColor4(color)));
                _brushesHolders.Add(colorArgb, _currentBrushHolder);
            }
            else if (_currentBrushHolder != null && _currentBrushHolder.GetBrush2().IsDisposed)
            {
                _currentBrushHolder = new BrushHolder(new SolidColorBrush(_renderTarget, Direct2DRenderContext.ToRawColor4(color)));
                _brushesHolders[colorArgb] = _currentBrushHolder;
            }

            // Two calls in a row with the same color both return one brush; the second takes the
            // ARGB shortcut without a lookup.
            _brushArgbMatchId = colorArgb;
            return _currentBrushHolder.GetBrush2();
        }

        /// <summary>
        /// Builds a new two-stop gradient brush on every call and does not cache it, so disposing
        /// it falls to the caller. A fully transparent color at either end gives null.
        /// </summary>
        public Brush GetBrush(Color color1, Color color2, Rectangle rect, Boolean vertical)
        {
            if (color1.A == 0 || color2.A == 0)
                return null;
            // Vertical runs from rect.Y to rect.Bottom at x 0, and horizontal from rect.X to
            // rect.Right at y 0. For example, rect (10, 20, 100, 50) vertical gives start (0, 20)
            // and end (0, 70).
            var gradBrushProperties = vertical
                ? new LinearGradientBrushProperties()
                {
                    StartPoint = new RawVector2(0, rect.Y),
                    EndPoint = new RawVector2(0, rect.Bottom)
                }
                : new LinearGradientBrushProperties()
                {
                    StartPoint = new RawVector2(rect.X, 0),
                    EndPoint = new RawVector2(rect.Right, 0)
                };
            var gradientStops = new[]
            {
                new GradientStop
                {
                    Position = 0f,
                    Color = Direct2DRenderContext.ToRawColor4(color1)
                },

                new GradientStop
                {
                    Position = 1f,
                    Color = Direct2DRenderContext.ToRawColor4(color2)
                }
            };
            // The brush keeps its own reference to the stops, so the local collection can be
            // disposed once the brush exists.
            using (var gradientStopCollection = new GradientStopCollection(_renderTarget, gradientStops))
                return new LinearGradientBrush(_renderTarget, gradBrushProperties, gradientStopCollection);
        }

        /// <summary>
        /// Returns the solid brush for the pen color and, through strokeStyle, a style for its dash
        /// style. A null pen throws, and a transparent pen color gives a null brush with the base
        /// line style.
        /// </summary>
        public Brush GetBrush(RenderPen pen, out StrokeStyle strokeStyle)
        {
            if (pen == null)
                throw new ArgumentNullException(nameof(pen));
            var brush = GetBrush(pen.Color);
            _lineStyle = _lineStyle ?? new StrokeStyleHolder(new StrokeStyle(D2DFactory, new StrokeStyleProperties()
            {
                LineJoin = LineJoin.Bevel
            }));
            // IsPenNone is true for solid pens, so solid and transparent pens get the base style
            // and leave the pen shortcut unchanged.
            if (brush == null || IsPenNone(pen))
            {
                strokeStyle = _lineStyle.GetStrokeStyle();
                return brush;
            }

            // Reuses the style chosen for the previous pen when the dash style and pattern match
            // and that style is not disposed.
            if (_currentPen != null && _currentPen.DashStyle == pen.DashStyle && _currentPen.DashPattern.Compare(pen.DashPattern)
                && (_currentStrokeStyleHolder == null || !_currentStrokeStyleHolder.GetStrokeStyle().IsDisposed))
            {
                strokeStyle = _currentStrokeStyleHolder?.GetStrokeStyle();
                return brush;
            }

            // Dash uses Direct2D's built-in dash. The others use custom patterns measured in
            // stroke widths, so Dot {1, 2} draws one width on and two widths off.
            _currentPen = pen;
            switch (pen.DashStyle)
            {
                case DashStyle.Solid:
                    _currentStrokeStyleHolder = null;
                    break;
                case DashStyle.Dash:
                    _currentStrokeStyleHolder = _dash = _dash ?? new StrokeStyleHolder(new StrokeStyle(D2DFactory, new StrokeStyleProperties()
                    {
                        DashStyle = global::SharpDX.Direct2D1.DashStyle.Dash,
                        LineJoin = LineJoin.Bevel
                    }));
                    break;
                case DashStyle.Dot:
                    _currentStrokeStyleHolder = _dot = _dot ?? new StrokeStyleHolder(new StrokeStyle(D2DFactory, new StrokeStyleProperties()
                    {
                        DashStyle = global::SharpDX.Direct2D1.DashStyle.Custom,
                        LineJoin = LineJoin.Bevel
                    }, new[] { 1f, 2f }));
                    break;
                case DashStyle.DashDot:
                    _currentStrokeStyleHolder = _dashDot = _dashDot ?? new StrokeStyleHolder(new StrokeStyle(D2DFactory, new StrokeStyleProperties()
                    {
                        DashStyle = global::SharpDX.Direct2D1.DashStyle.Custom,
                        LineJoin = LineJoin.Bevel
                    }, new[] { 2f, 2f, 1f, 2f }));
                    break;
                case DashStyle.DashDotDot:
                    _currentStrokeStyleHolder = _dashDotDot = _dashDotDot ?? new StrokeStyleHolder(new StrokeStyle(D2DFactory, new StrokeStyleProperties()
                    {
                        DashStyle = global::SharpDX.Direct2D1.DashStyle.Custom,
                        LineJoin = LineJoin.Bevel
                    }, new[] { 2f, 2f, 1f, 2f, 1f, 2f }));
                    break;
                case DashStyle.Custom:
                    // The pen's pattern is matched against earlier custom patterns, and a new
                    // style is built only when none match.
                    var dashPattern = pen.DashPattern;
                    _currentStrokeStyleHolder = null;
                    foreach (var strokeStyleHolder in _customStrokeStyleHolders)
                        if (strokeStyleHolder.MatchesDashPattern(dashPattern))
                        {
                            _currentStrokeStyleHolder = strokeStyleHolder;
                            break;
                        }

                    if (_currentStrokeStyleHolder == null)
                    {
                        var strokeStyleProperties = new StrokeStyleProperties()
                        {
                            DashStyle = global::SharpDX.Direct2D1.DashStyle.Custom,
                            LineJoin = LineJoin.Bevel
                        };
                        // The clone keeps later changes to the pen's array from altering the
                        // stored pattern used for matching.
                        var customStyle = pen.DashPattern.Clone() as float[];
                        strokeStyle = new StrokeStyle(D2DFactory, strokeStyleProperties, customStyle);
                        _customStrokeStyleHolders.Add(_currentStrokeStyleHolder = new StrokeStyleHolder(strokeStyle, customStyle));
                    }

                    break;
                default:
                    break;
            }

            // When no holder is set, the base style is used instead, so this path hands back a
            // style from a holder and marks that holder touched.
            strokeStyle = _currentStrokeStyleHolder?.GetStrokeStyle() ?? _lineStyle.GetStrokeStyle();
            return brush;
        }

        /// <summary>
        /// Returns the cached Direct2D bitmap for the image and rebuilds it if it was disposed.
        /// Only System.Drawing.Bitmap instances convert; any other image yields null, which is
        /// stored, then removed and retried on the next call.
        /// </summary>
        public Bitmap GetD2DBitmap(Image image)
        {
            if (image == null)
                return null;
            if (_imagesRepository.TryGetValue(image, out var d2DBitmap))
                if (d2DBitmap != null && !d2DBitmap.IsDisposed)
                    return d2DBitmap;
                else
                    _imagesRepository.Remove(image);
            d2DBitmap = GetD2DBitmap(_renderTarget, image as System.Drawing.Bitmap);
            _imagesRepository.Add(image, d2DBitmap);
            // Once the count passes 20, the surplus entries other than the image just added are
            // disposed and removed, in dictionary enumeration order; for example, 21 entries lose
            // one.
            var maxCount = 20;
            if (_imagesRepository.Count > maxCount)
                foreach (var removeKey in _imagesRepository.Keys.Where(k => k != image).Take(_imagesRepository.Count - maxCount).ToList())
                {
                    _imagesRepository[removeKey]?.Dispose();
                    _imagesRepository.Remove(removeKey);
                }

            return d2DBitmap;
        }

        /// <summary>
        /// The brush and pen shortcuts are cleared first so they cannot hand out a brush or style
        /// disposed below. An entry read since the last sweep loses its mark and stays; one not
        /// read since then is disposed and removed.
        /// </summary>
        public void CleanUnusedResources()
        {
            if (!_timer.IsTimeOver)
                return;
            _brushArgbMatchId = 0;
            _currentBrushHolder = null;
            // Keys are gathered during the loop and removed afterwards, because a Dictionary
            // cannot be changed while it is being enumerated.
            var keysToRemove = new List<Int32>();
            foreach (var brushesHolder in _brushesHolders)
            {
                if (!brushesHolder.Value.Touched)
                {
                    if (!brushesHolder.Value.GetBrush2().IsDisposed)
                        brushesHolder.Value.GetBrush2().Dispose();
                    keysToRemove.Add(brushesHolder.Key);
                }
                else
                    brushesHolder.Value.UnTouch();
            }

            foreach (var removeKey in keysToRemove)
                _brushesHolders.Remove(removeKey);
            _currentPen = null;
            _currentStrokeStyleHolder = null;
            var removeDashPatterns = new List<StrokeStyleHolder>();
            foreach (var strokeStyleHolder in _customStrokeStyleHolders)
            {
                if (!strokeStyleHolder.Touched)
                {
                    if (!strokeStyleHolder.GetStrokeStyle().IsDisposed)
                        strokeStyleHolder.GetStrokeStyle().Dispose();
                    removeDashPatterns.Add(strokeStyleHolder);
                }
                else
                    strokeStyleHolder.UnTouch();
            }

            foreach (var removeDashPattern in removeDashPatterns)
                _customStrokeStyleHolders.Remove(removeDashPattern);
            removeDashPatterns.Clear();
        }

        /// <summary>
        /// Passing the current target again does nothing. Brushes and bitmaps belong to a render
        /// target, so they are disposed and dropped here, while the preset and custom stroke
        /// styles, made from the factory, are kept. The text renderer moves to the new target,
        /// which may be null.
        /// </summary>
        public void ResetRenderTarget(RenderTarget renderTarget)
        {
            if (_renderTarget == renderTarget)
                return;
            _brushArgbMatchId = 0;
            _currentBrushHolder = null;
            foreach (var brushHolder in _brushesHolders.Values)
                if (!brushHolder.GetBrush2().IsDisposed)
                    brushHolder.GetBrush2().Dispose();
            _brushesHolders.Clear();
            foreach (var d2DBitmap in _imagesRepository.Values)
                if (d2DBitmap != null && !d2DBitmap.IsDisposed)
                    d2DBitmap.Dispose();
            _imagesRepository.Clear();
            _lineStyle?.GetStrokeStyle().Dispose();
            _lineStyle = null;
            _stringCache.UpdateRenderTarget(renderTarget);
            _renderTarget = renderTarget;
        }

        /// <summary>
        /// Passing null to ResetRenderTarget disposes everything tied to the target before the text
        /// renderer and custom styles are released. Both factory references are then dropped.
        /// </summary>
        public void Dispose()
        {
            ResetRenderTarget(null);
            _stringCache.Dispose();
            foreach (var strokeStyleHolder in _customStrokeStyleHolders)
            {
                if (strokeStyleHolder.GetStrokeStyle().IsDisposed)
                    continue;
                strokeStyleHolder.GetStrokeStyle().Dispose();
            }

            _customStrokeStyleHolders.Clear();
            if (!_userDwFactory)
                DwFactory?.Dispose();
            _renderTarget = null;
            D2DFactory = null;
            DwFactory = null;

        }

        /// <summary>
        /// Each text method applies the hint to the render target first, then delegates to the
        /// DirectWrite renderer.
        /// </summary>
        public Size MeasureString(RenderTextRenderingHint textRenderingHint, String s, RenderFont renderFont)
        {
            SetTextRenderingHint(textRenderingHint);
            return _stringCache.MeasureString(textRenderingHint, s, renderFont);
        }

        public Rectangle MeasureStringWithOverhang(RenderTextRenderingHint textRenderingHint, String s, RenderFont renderFont)
        {
            SetTextRenderingHint(textRenderingHint);
            return _stringCache.MeasureStringWithOverhang(textRenderingHint, s, renderFont);
        }

        /// <summary>
        /// Draws with the cached solid brush for the color; a transparent color passes a null
        /// brush.
        /// </summary>
        public bool DrawString(RenderContext renderContext, RenderTextRenderingHint textRenderingHint, String s, RenderFont font, Color color, Int32 x, Int32 y)
        {
            SetTextRenderingHint(textRenderingHint);
            return _stringCache.DrawString(s, font, GetBrush(color), x, y, null);
        }

        public bool DrawString(RenderContext renderContext, RenderTextRenderingHint textRenderingHint, String s, RenderFont font, Color color, Int32 x, Int32 y, RenderStringFormat format)
        {
            SetTextRenderingHint(textRenderingHint);
            return _stringCache.DrawString(s, font, GetBrush(color), x, y, format);
        }

        public bool DrawString(RenderContext renderContext, RenderTextRenderingHint textRenderingHint, String s, RenderFont font, Color color, Rectangle layoutRectangle)
        {
            SetTextRenderingHint(textRenderingHint);
            return _stringCache.DrawString(s, font, GetBrush(color), layoutRectangle, null);
        }

        public bool DrawString(RenderContext renderContext, RenderTextRenderingHint textRenderingHint, String s, RenderFont font, Color color, Rectangle layoutRectangle, RenderStringFormat format)
        {
            SetTextRenderingHint(textRenderingHint);
            return _stringCache.DrawString(s, font, GetBrush(color), layoutRectangle, format);
        }

        /// <summary>
        /// Only Aliased and AntiAlias change TextAntialiasMode, with AntiAlias mapped to Grayscale.
        /// Other hints leave the previous mode, and a render target must already be set.
        /// </summary>
        private void SetTextRenderingHint(RenderTextRenderingHint textRenderingHint)
        {
            switch (textRenderingHint)
            {
                case RenderTextRenderingHint.Aliased:
                    _renderTarget.TextAntialiasMode = TextAntialiasMode.Aliased;
                    break;
                case RenderTextRenderingHint.AntiAlias:
                    _renderTarget.TextAntialiasMode = TextAntialiasMode.Grayscale;
                    break;
            }
        }

        /// <summary>
        /// Returns true for solid pens, which GetBrush(RenderPen) serves with the base line style.
        /// </summary>
        private Boolean IsPenNone(RenderPen pen)
        {
            return pen.DashStyle == DashStyle.Solid;
        }

        /// <summary>
        /// Locks the pixels as 32bpp premultiplied ARGB, which GDI+ converts to if needed, and
        /// copies them into a B8G8R8A8 premultiplied Direct2D bitmap; on little-endian memory both
        /// layouts have the same byte order. The stream covers Stride × Height bytes, so 100×50
        /// with stride 400 gives 20000 bytes.
        /// </summary>
        private static Bitmap GetD2DBitmap(RenderTarget renderTarget, System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
            try
            {
                using (var stream = new global::SharpDX.DataStream(data.Scan0, data.Stride * data.Height, true, false))
                {
                    var bitmapProperties = new BitmapProperties
                    {
                        PixelFormat = new global::SharpDX.Direct2D1.PixelFormat(global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Premultiplied)
                    };
                    return new Bitmap(renderTarget, new global::SharpDX.Size2(bitmap.Width, bitmap.Height), stream, data.Stride, bitmapProperties);
                }
            }
            finally
            {
                // Unlocking in finally releases the GDI+ lock even if bitmap creation throws; by
                // this point Direct2D has copied the pixels.
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// Wraps a brush so each read marks it as used for CleanUnusedResources.
        /// </summary>
        private sealed class BrushHolder : TouchHolder
        {
            private readonly Brush _brush;

            public BrushHolder(Brush brush)
            {
                _brush = brush;
            }

            public Brush GetBrush2()
            {
                Touch();
                return _brush;
            }
        }

        /// <summary>
        /// Wraps a stroke style and, for custom dashes, the pattern it was built from; the preset
        /// and base styles store no pattern.
        /// </summary>
        private sealed class StrokeStyleHolder : TouchHolder
        {
            private readonly float[] _dashPattern;
            private readonly StrokeStyle _strokeStyle;

            public StrokeStyleHolder(StrokeStyle strokeStyle)
            {
                _strokeStyle = strokeStyle;
            }

            public StrokeStyleHolder(StrokeStyle strokeStyle, float[] dashPattern)
            {
                _strokeStyle = strokeStyle;
                _dashPattern = dashPattern;
            }

            public StrokeStyle GetStrokeStyle()
            {
                Touch();
                return _strokeStyle;
            }

            /// <summary>
            /// Compares the stored pattern with the given one through the Compare extension; it is
            /// called only on holders from the custom list.
            /// </summary>
            public bool MatchesDashPattern(float[] pattern)
            {
                return _dashPattern.Compare(pattern);
            }
        }
        #endregion
    }
}
