/*
 * Draws SkiaSharp content into the OpenGL context of a WinForms GLControl, and renders heatmaps in
 * a hidden GLFW window whose context is shared with the control. CreateCustomControl must run
 * before Initialize. Initialize builds the Skia surface at a placeholder size and creates the
 * offscreen window. Each frame, BeginRender makes the control's context current and rebuilds the
 * Skia surface when the size changes. EndRender flushes, swaps buffers and releases the context.
 * For heatmaps, PrepareHeatmap switches to the GLFW context and renders each HeatmapControl into
 * its own offscreen texture. DrawCachedHeatmap then wraps that texture as a Skia image in the
 * control's context. DeInit tears down the GL objects in the reverse order.
 */
using OpenTK.Mathematics;
using OpenTK.Windowing.Common;
using OpenTK.Windowing.Desktop;
using OpenTK.Windowing.GraphicsLibraryFramework;
using System.Collections.Concurrent;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Context.Painter.GDIPlus;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.OpenGL.Components;
using BRARIVIA.Rendering.OpenGL.Heatmap;
using SkiaSharp;
using System.Diagnostics;
using System.Drawing;
using OpenTK.WinForms;
using Buffer = System.Buffer;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Version = System.Version;

namespace BRARIVIA.Rendering.OpenGL;

/// <summary>
/// This render surface must be created and used in the same thread!
/// </summary>
public partial class OpenGLSkiaRenderSurface : IRenderSurface
{
    private readonly TextRendererAdapter _textRenderer;
    private readonly SkiaImagePainter _imagePainter;

    public OpenGLSkiaRenderSurface()
    {
        _textRenderer = new TextRendererAdapter(this);
        _imagePainter = new SkiaImagePainter(this);
        ResourceCache = new SkiaResourceCache(this);
    }

    /// <summary>
    /// Set in Initialize from the vertical DPI scale only.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double DpiScale { get; private set; }

    private void SetDPIScale(double value)
    {
        DpiScale = value;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SkiaResourceCache ResourceCache { get; }

    public string Name
    {
        get
        {
            return "SkiaSharpGIS";
        }
    }

    internal SkiaImagePainter SkiaImagePainter()
    {
        return _imagePainter;
    }

    public ITextRenderer TextRenderer => _textRenderer;

    /// <summary>
    /// Wraps framebuffer 0 of the control's context and is rebuilt by InvokeResize whenever the
    /// size changes.
    /// </summary>
    internal SKSurface? _skSurface;

    /// <summary>
    /// Created lazily in InvokeResize from the control's context. DrawCachedHeatmap also uses it to
    /// wrap offscreen textures.
    /// </summary>
    private GRContext? _grContext;
    private GLControl? _glControl;

    private Size _size;
    public Size Size
    {
        get => _size;

        private set => _size = value;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ExceptionCollector? ErrorCollector { get; set; }

    public bool VerticalSynchronization
    {
        get => _verticalSynchronization;
        set => _verticalSynchronization = value;
    }

    /// <summary>
    /// Returns true when the size differs or no GRContext exists yet. Before Initialize runs, this
    /// is always true.
    /// </summary>
    public bool IsNeedToRedraw(int width, int height)
    {
        var newSize = new Size(width, height);

        var resizeRequired = Size != newSize || _grContext == null;

        return resizeRequired;
    }

    /// <summary>
    /// A hidden window that exists for its GL context, which is shared with the control's context.
    /// </summary>
    NativeWindow? _nativeWindow;
    IGLFWGraphicsContext? _glfwContext;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _verticalSynchronization;
    /// <summary>
    /// Holds one renderer and offscreen texture per HeatmapControl, created on that control's first
    /// PrepareHeatmap. Their GL objects live in the GLFW context, which is why teardown makes that
    /// context current.
    /// </summary>
    private readonly ConcurrentDictionary<HeatmapControl, (SkiaHeatmapRenderer heatmapRenderer, OffscreenTexture offscreenTexture)> heatmapRenderers = new ();
    /// <summary>
    /// Color textures cached per heatmap type. They are created while the GLFW context is current.
    /// </summary>
    private readonly Dictionary<HeatmapTypes, Texture> heatmapTextures = new();

    /// <summary>
    /// Only releases the control's context; the handle is not used.
    /// </summary>
    public void SetWindowsFormsHandle(IntPtr controlHandle)
    {
        ResetCurrentContext();
    }

    public void Initialize(RenderControl parent, double dpiXScale, double dpiYScale)
    {
        SetDPIScale(dpiYScale);

        MakeCurrentContext();

        // Size starts at (0,0), so 10x10 always forces creation of the GRContext and Skia surface
        // in the control's context before the offscreen window exists.
        InvokeResize(10, 10);

        ResetCurrentContext();

        // Needs _glControl from CreateCustomControl, and its context must be a GLFW context for
        // this cast to succeed.
        _nativeWindow = new NativeWindow(new NativeWindowSettings
        {
            Flags = ContextFlags.Offscreen,
            SharedContext = (IGLFWGraphicsContext)_glControl!.Context, // Shared context might allow access to existing textures
            StartVisible = false,
            Size = new Vector2i(64, 64), // Dummy size; won't impact offscreen rendering
            APIVersion = new Version(4, 3) // Matches your GL version
        });
        _glfwContext = _nativeWindow.Context;
        // Initialize ends with no context current. BeginRender makes the control's context current
        // again.
        MakeGLFWMContextCurrent();

        MakeGLFWContextNoneCurrent();
    }

    /// <summary>
    /// Callers must pair this with EndRender, which swaps buffers and releases the context. The
    /// returned context draws on the control's default framebuffer.
    /// </summary>
    public RenderContext BeginRender(int width, int height)
    {
        if (_glControl == null)
        {
            throw new InvalidOperationException($"Cannot begin render since {nameof(_glControl)} is null.");
        }

        MakeCurrentContext();

        InvokeResize(width, height);

        // Guards the case where InvokeResize returned with no surface or GRContext in place.
        if (_grContext == null || _skSurface == null)
        {
            throw new RenderException("Cannot begin render, _skSurface is not initialized.");
        }

        ResourceCache.OnBeginRender();

        RenderContext renderContext = new SkiaRenderContext(_skSurface.Canvas, this);
        return renderContext;
    }

    /// <summary>
    /// Returns 0 after flushing, swapping and releasing the context, or -1 when there is no surface
    /// or control.
    /// </summary>
    public int EndRender(RenderContext renderContext)
    {
        int result;

        if (_skSurface == null || _glControl == null)
        {
            result = -1;
        }
        else
        {
            // Flushing first sends Skia's queued GL commands to the back buffer before the swap.
            _skSurface.Flush();

            _glControl.SwapBuffers();

            ResetCurrentContext();

            ResourceCache.OnEndRender();

            result = 0;
        }

        return result;
    }

    private void MakeCurrentContext()
    {
        _glControl?.Context.MakeCurrent();
    }

    private void ResetCurrentContext()
    {
        _glControl?.Context.MakeNoneCurrent();
    }

    private void MakeGLFWMContextCurrent()
    {
        _glfwContext!.MakeCurrent();
    }

    private void MakeGLFWContextNoneCurrent()
    {
        _glfwContext!.MakeNoneCurrent();
    }

    /// <summary>
    /// Returns at once when the size is unchanged, so most frames skip rebuilding.
    /// </summary>
    private void InvokeResize(int width, int height)
    {
        Size newSize = new Size(width, height);

        if (Size == newSize)
        {
            return;
        }

        _grContext ??= GRContext.CreateGl();

        if (_grContext == null)
        {
            throw new RenderException("Cannot create _grContext.");
        }

        // Framebuffer 0 is the current context's default framebuffer, with an RGBA8 format.
        GRGlFramebufferInfo glFramebufferInfo = new GRGlFramebufferInfo(0, (uint)SKColorType.Rgba8888.ToGlSizedFormat());

        SKColorType colorType = SKColorType.Rgba8888;
        // The two zeros are the sample count and the stencil bits.
        GRBackendRenderTarget glRenderTarget2 = new GRBackendRenderTarget(width, height, 0, 0, glFramebufferInfo);

        _skSurface?.Dispose();
        // A BottomLeft origin matches GL's framebuffer, whose y axis points up.
        _skSurface = SKSurface.Create(_grContext, glRenderTarget2, GRSurfaceOrigin.BottomLeft, colorType);

        _imagePainter.Reset();

        // Size is updated only after success, so a throw above leaves the old size and the next
        // call retries.
        Size = newSize;
    }

    public void WpfOnRender(System.Windows.Controls.Image image, System.Windows.Size renderScale)
    {
    }

    /// <summary>
    /// Heatmap objects are released first because that needs the GLFW context, and the native
    /// window is disposed right after. The surface is disposed before the GRContext it was made
    /// from.
    /// </summary>
    public void DeInit()
    {
        DeInitHeatmapTextures();

        _nativeWindow?.Dispose();
        _nativeWindow = null;
        _glfwContext = null;

        _imagePainter.Reset();

        ResourceCache.Reset();

        _skSurface?.Dispose();
        _skSurface = null;

        _grContext?.Dispose();
        _grContext = null;
    }

    public void Reset()
    {
        _imagePainter.Reset();
    }

    public System.Windows.Forms.Control CreateCustomControl()
    {
        _glControl = new GLControl()
        {
            APIVersion = new Version(4, 3),
        };
        // Creating the control here makes its Context available before Initialize uses it.
        _glControl.CreateControl();

        return _glControl;
    }

    public void DrawHeatmap(SKCanvas skSurfaceCanvas, HeatmapControl heatmapControl, Rectangle dest)
    {
        PrepareHeatmap(skSurfaceCanvas, heatmapControl, dest);

        DrawCachedHeatmap(skSurfaceCanvas, heatmapControl, dest);
    }

    /// <summary>
    /// The first request for a type builds a texture from type.TryGetImage(), and later requests
    /// reuse it.
    /// </summary>
    private Texture GetHeatmapTexture(HeatmapTypes type)
    {
        Texture texture;
        if (heatmapTextures.TryGetValue(type, out texture))
        {
            return texture;
        }

        var image = type.TryGetImage();
        texture = new Texture(image);
        heatmapTextures[type] = texture;

        return texture;
    }

    /// <summary>
    /// Disposes each HeatmapControl key as well as its renderer and texture, and ends with the
    /// control's context current.
    /// </summary>
    private void DeInitHeatmapTextures()
    {
        MakeGLFWMContextCurrent();

        foreach (var (key, (renderer, offscreenTexture)) in heatmapRenderers)
        {
            key.Dispose();
            renderer.Dispose();
            offscreenTexture.Dispose();
        }
        heatmapRenderers.Clear();

        MakeCurrentContext();
    }

    public void PrepareHeatmap(SKCanvas skSurfaceCanvas, HeatmapControl heatmapControl, Rectangle dest)
    {
        // Switches this thread from the control's context to the offscreen one; the finally block
        // switches back.
        ResetCurrentContext();
        MakeGLFWMContextCurrent();
        
        // The static factory reads PriceStep only when a control is first seen, so a later
        // PriceStep change keeps the existing renderer.
        var tuple = heatmapRenderers.GetOrAdd(heatmapControl, static kv =>
        {
            return (new SkiaHeatmapRenderer(kv.PriceStep), new OffscreenTexture());
        });
        SkiaHeatmapRenderer skiaHeatmapRenderer = tuple.heatmapRenderer;
        OffscreenTexture offscreenTexture = tuple.offscreenTexture;

        try
        {
            var size = heatmapControl.Region.Size;

            skiaHeatmapRenderer.EnsureShadersLoaded();

            // Drains every queued update. An entry with no current level adds a whole bar, and any
            // other entry updates one level.
            while (heatmapControl.HeatmapLevelsQueue.TryDequeue(out var item))
            {
                var (bar, levels, currentLevel, mergeMode) = item;
                if (currentLevel is null)
                {
                    skiaHeatmapRenderer.AddBar(bar, levels, mergeMode);
                }
                else
                {
                    skiaHeatmapRenderer.AddOrUpdateLevel(bar, currentLevel.Value, mergeMode);
                }
            }

            // A blur of 0 or -1 is reset to the default value, while 2.5 is kept.
            if (heatmapControl.VerticalBlurValue is {} verticalBlur and <= 0.0f)
            {
                heatmapControl.VerticalBlurValue = default;
            }

            skiaHeatmapRenderer.UpdateProperties(heatmapControl);
            skiaHeatmapRenderer.ColorTexture = GetHeatmapTexture(heatmapControl.HeatmapTypes);
            
            // A one-shot request: it is applied once, then cleared to null.
            if (heatmapControl.RemoveBarsUntil is { } removeBarsUntil)
            {
                skiaHeatmapRenderer.RemoveAllBarsUntil(removeBarsUntil);
                heatmapControl.RemoveBarsUntil = null;
            }

            // The viewport and texture follow the control's Region size, not dest, which only
            // affects where the image is drawn.
            skiaHeatmapRenderer.ResizeViewport(new Vector2i(size.Width, size.Height));
            skiaHeatmapRenderer.Prepare();
            heatmapControl.MinVisibleVolume = skiaHeatmapRenderer.VisibleMinVolume;
            heatmapControl.MaxVisibleVolume = skiaHeatmapRenderer.VisibleMaxVolume;

            offscreenTexture.EnsureCreated(size);
            offscreenTexture.RenderToTexture(() =>
            {
                skiaHeatmapRenderer.Render();
            });
        }
        finally
        {
            // Restores the control's context even when rendering throws, so Skia drawing can
            // continue.
            MakeGLFWContextNoneCurrent();
            MakeCurrentContext();
        }
    }

    /// <summary>
    /// Draws nothing until PrepareHeatmap has run for this control. The image made from the shared
    /// texture is scaled into dest and disposed after each draw.
    /// </summary>
    public void DrawCachedHeatmap(SKCanvas skSurfaceCanvas, HeatmapControl heatmapControl, Rectangle dest)
    {
        if (!heatmapRenderers.TryGetValue(heatmapControl, out var tuple))
        {
            return;
        }

        var offscreenTexture = tuple.offscreenTexture;

        var skHeatmapImage = offscreenTexture.CreateSkiaImage(_grContext);
        if (skHeatmapImage is not null)
        {
            skSurfaceCanvas.DrawImage(skHeatmapImage, RenderHelpers.Convert(dest));
            skHeatmapImage.Dispose();
        }
    }
}
