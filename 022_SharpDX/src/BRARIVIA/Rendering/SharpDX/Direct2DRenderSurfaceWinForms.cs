/*
 * Binds a Direct2D render target to a Windows Forms window handle through a Direct3D 11 swap
 * chain, and hands out render contexts for drawing frames on it. Initialize stores the DPI scales,
 * releases any previous device objects under renderTargetsLock and calls
 * EnsureResourcesInitialized. BeginRender takes renderTargetsLock and keeps holding it after it
 * returns. It sizes the swap chain, back buffer and Direct2D target to the requested size, with a
 * minimum of 10 per side, and returns a context built by the injected factory. EndRender must
 * follow on the same thread with that context: it ends the context, presents, trims layout
 * resources and releases the lock. A failed Present releases all device objects through
 * InternalDispose.
 */
using System;
using System.IO;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Context.Direct2D;
using SharpDX;
using SharpDX.Direct2D1;
using Device = SharpDX.Direct3D11.Device;
using Bitmap = SharpDX.WIC.Bitmap;
using PixelFormat = SharpDX.WIC.PixelFormat;
using ImagingFactory = SharpDX.WIC.ImagingFactory;
using Size = System.Drawing.Size;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Utils.Common.Logging;
using System.Diagnostics;

namespace BRARIVIA.Rendering.SharpDX
{
    using FeatureLevel = global::SharpDX.Direct2D1.FeatureLevel;
    using AlphaMode = global::SharpDX.Direct2D1.AlphaMode;

    /// <summary>
    /// Direct2D surfaces of the videocard, associated with Windows Forms
    /// controls.
    /// </summary>
    public partial class Direct2DRenderSurfaceWinForms : IDirect2DRenderSurface
    {
        /// <summary>
        /// Backing field of the static PreferredVideoAdapterId; being static, one value is shared
        /// by every surface instance.
        /// </summary>
        private static int preferredVideoAdapterId;

        /// <summary>
        /// Target window; while it is zero, ReCreateRenderTargets stores the size but creates no
        /// swap chain or render target.
        /// </summary>
        private nint windowsFormsHandle;
        /// <summary>
        /// Back buffer of the swap chain; it is replaced on each ReCreateRenderTargets and released
        /// in InternalDispose.
        /// </summary>
        private Texture2D backBufferTexture;
        /// <summary>
        /// Non-null only between BeginRender and EndRender, and is used to reject a second
        /// BeginRender while a frame is open.
        /// </summary>
        private RenderContext renderContext;
        private global::SharpDX.DXGI.Factory1 dxgiFactory;
        private Device device;
        private SwapChain swapChain;
        private RenderTargetView renderTargetView;
        /// <summary>
        /// Last size requested through UpdateSurfaceSize, after clamping to at least 10; it is
        /// compared against new requests to decide whether the targets must be rebuilt.
        /// </summary>
        private int renderTargetHeight;
        private int renderTargetWidth;
        private double dpiXScale, dpiYScale;
        private Direct2DResourcesCache resources;
        private RenderTarget renderTarget;
        private readonly Direct2DLayoutResourceManager layoutResources = new Direct2DLayoutResourceManager();
        /// <summary>
        /// Held by BeginRender until the matching EndRender, so Initialize, InternalDispose and
        /// other BeginRender calls from other threads wait for an open frame. Monitor is reentrant,
        /// so the nested lock in InternalDispose works on the owning thread.
        /// </summary>
        private readonly object renderTargetsLock = new();
        private readonly Func<RenderTarget, Direct2DResourcesCache, IDirect2DRenderSurface, Direct2DRenderContext> contextCreationFactory;
        private ITextRenderer textRenderer;
        private ExceptionCollector errorCollector;
        private Size surfaceSize;

        /// <summary>
        /// The factory is required because BeginRender builds every render context through it.
        /// </summary>
        internal Direct2DRenderSurfaceWinForms(Func<RenderTarget, Direct2DResourcesCache, IDirect2DRenderSurface, Direct2DRenderContext> contextSourceFactory)
        {
            if (contextSourceFactory == null) throw new ArgumentNullException(nameof(contextSourceFactory));

            // This is a process-wide SharpDX setting, so it changes finalizer behaviour for all
            // SharpDX COM objects, not only those of this surface.
            Configuration.EnableReleaseOnFinalizer = true;
            this.contextCreationFactory = contextSourceFactory;
        }

        /// <summary>
        /// Gets or sets id of the preffered videoadapter. -1 is default
        /// behavior (get most power adapter).
        /// </summary>
        public static int PreferredVideoAdapterId { get => preferredVideoAdapterId; set => preferredVideoAdapterId = value; }

        /// <summary>
        /// Gets the <see cref="Direct2DResourcesCache"/>.
        /// </summary>
        public Direct2DResourcesCache ResourcesCache => this.resources;

        private void SetResources(Direct2DResourcesCache value) => this.resources = value;

        internal RenderTarget GetRenderTarget() { return this.renderTarget; }

        private void SetRenderTargetInternal(RenderTarget value)
        {
            this.renderTarget = value;
        }

        /// <summary>
        /// Manager of resources for layout.
        /// </summary>
        public Direct2DLayoutResourceManager LayoutResourceManager
        {
            get { return this.layoutResources; }
        }

        /// <summary>
        /// Gets factory for creation of <see cref="Direct2DRenderContext"/>.
        /// </summary>
        public Func<RenderTarget, Direct2DResourcesCache, IDirect2DRenderSurface, Direct2DRenderContext> CreateContextFactory => contextCreationFactory;

        /// <summary>
        /// Gets name of surface.
        /// </summary>
        public string Name
        {
            get { return "Direct2DWinForms"; }
        }

        /// <summary>
        /// Gets renderer for text.
        /// </summary>
        public ITextRenderer TextRenderer
        {
            get { return this.textRenderer; }
        }

        /// <summary>
        /// Sets renderer for text.
        /// </summary>
        /// <param name="value">Renderer for text.</param>
        private void SetTextRenderer(ITextRenderer value)
        {
            this.textRenderer = value;
        }

        /// <summary>
        /// Gets or sets collector for exceptions.
        /// </summary>
        public ExceptionCollector ErrorCollector { get => this.errorCollector; set => this.errorCollector = value; }

        /// <summary>
        /// Gets or sets value that indicates that need use vertical synchronizatio when perform swapping of surface. Default is true.
        /// </summary>
        public bool VerticalSynchronization { get; set; } = true;

        /// <summary>
        /// Gets or sets id of the prefered videoadapter. -1 is default behavior (get most power adapter).
        /// </summary>
        public int VideoAdapterId { get; set; } = -1;

        /// <summary>
        /// Gets size of surface.
        /// </summary>
        public Size Size => this.surfaceSize;

        private void SetSize(Size value)
        {
            this.surfaceSize = value;
        }

        /// <summary>
        /// Determines, is matched sizes and surface no need recreate.
        /// </summary>
        /// <param name="width">Required width.</param>
        /// <param name="height">Required height.</param>
        /// <returns>Is need recreate surface.</returns>
        public bool IsNeedToRedraw(int width, int height)
        {
            // Sizes are clamped the same way as in UpdateSurfaceSize. For example,
            // IsNeedToRedraw(0, 300) is compared as 10 x 300, so a surface built for 10 x 300
            // returns false.
            width = Math.Max(10, width);
            height = Math.Max(10, height);

            // A missing or disposed target also forces true, which is the state after
            // InternalDispose or while no window handle is set.
            if (this.renderTargetWidth != width || this.renderTargetHeight != height || this.GetRenderTarget() == null || this.GetRenderTarget().IsDisposed) return true;

            return false;
        }

        /// <summary>
        /// Sets Windows Forms control for surface binding.
        /// </summary>
        /// <param name="controlHandle">Handle to control.</param>
        public void SetWindowsFormsHandle(nint controlHandle)
        {
            this.windowsFormsHandle = controlHandle;
        }

        /// <summary>
        /// Initialize surface.
        /// </summary>
        /// <param name="parent">Parent Windows Forms control.</param>
        /// <param name="dpiXScale">Horizontal DPI scale.</param>
        /// <param name="dpiYScale">Vertical DPI scale.</param>
        public void Initialize(RenderControl parent, double dpiXScale, double dpiYScale)
        {
            if (parent == null) throw new ArgumentNullException(nameof(parent));

            lock (this.renderTargetsLock)
            {
                this.dpiXScale = dpiXScale;
                this.dpiYScale = dpiYScale;

                // Anything from a previous initialization is released before new resources are set
                // up. The nested lock in InternalDispose re-enters the monitor that is already
                // held.
                this.InternalDispose();
                this.EnsureResourcesInitialized();
            }
        }

        /// <summary>
        /// Activates surface for rendering.
        /// </summary>
        /// <param name="width">Desired width of surface.</param>
        /// <param name="height">Desired height of surface.</param>
        /// <returns>Context through which perform rendering.</returns>
        public RenderContext BeginRender(int width, int height)
        {
            // The monitor is entered without a matching Exit on the success path. The lock is
            // released only by EndRender or by the catch below when setup fails.
            System.Threading.Monitor.Enter(this.renderTargetsLock);

            try
            {
                // If a context is still active, this throws; the catch below releases the lock
                // before rethrowing.
                if (this.renderContext != null)
                {
                    throw new RenderException("BeginRender() call alredy is active. End it before ctart new render.");
                } 
                
                this.EnsureResourcesInitialized();
                this.UpdateSurfaceSize(width, height);
                // The surface passes null for the resources-cache argument and passes itself as
                // the surface argument.
                this.renderContext = this.CreateContextFactory(this.GetRenderTarget(), null, this);
                this.renderContext.SetInterpolationMode(RenderInterpolationModes.HighQualityCubic);
                RenderSurfaceExtensions.RenderContextBeginRender(this, this.renderContext);
                return this.renderContext;
            }
            catch
            {
                System.Threading.Monitor.Exit(this.renderTargetsLock);
                throw;
            }
        }

        /// <summary>
        /// Ends rendering.
        /// </summary>
        /// <param name="renderContext">Contet, used while render.</param>
        /// <returns>0 if performed without errors.</returns>
        public int EndRender(RenderContext renderContext)
        {
            try
            {
                // A context other than the open one throws RenderException. The finally block
                // still clears the open context and releases the lock, and the exception then
                // propagates.
                if (this.renderContext != renderContext)
                {
                    throw new RenderException("Attempt to end render from context, different with rendering perfermed context.");
                }

                if (this.renderContext != null)
                {
                    RenderSurfaceExtensions.RenderContextEndRender(this, this.renderContext);
                    this.renderContext = null;
                }

                // A sync interval of 1 waits for one vertical blank before showing the frame; 0
                // presents immediately.
                this.swapChain.Present(VerticalSynchronization ? 1 : 0, PresentFlags.None);
                this.LayoutResourceManager.ReleaseUnusedResources();
            }
            catch (SharpDXException ex)
            {
                // A SharpDX failure in ending or presenting is logged and not rethrown. After the
                // device objects are released, the method still returns 0.
                LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "Error is occur while Present. Surface is broken.", ex, true);

                this.InternalDispose();
            }
            finally
            {
                this.renderContext = null;
                // Monitor.Exit requires the calling thread to own the lock, so EndRender must run
                // on the thread that called BeginRender.
                System.Threading.Monitor.Exit(this.renderTargetsLock);
            }

            return 0;
        }

        /// <summary>
        /// Actions while rendering when windows render element.
        /// </summary>
        /// <param name="image">WPF element, while rendering.</param>
        /// <param name="renderScale">Rendering scale.</param>
        public void WpfOnRender(System.Windows.Controls.Image image, System.Windows.Size renderScale) { }

        /// <summary>
        /// Release resources, allocated by surface.
        /// </summary>
        public void DeInit()
        {
            this.InternalDispose();
        }

        /// <summary>
        /// Creates new surface with equeals properties and disposes old surface.
        /// </summary>
        public void Reset()
        {
            // Only releases the device objects; nothing is recreated within this method.
            this.InternalDispose();
        }

        /// <summary>
        /// Creates custom control.
        /// </summary>
        /// <returns></returns>
        public System.Windows.Forms.Control CreateCustomControl() { return null; }

        /// <summary>
        /// Size is updated on every call, even when the existing targets are kept. For example, a
        /// request for 5 x 5 records 10 x 10.
        /// </summary>
        private void UpdateSurfaceSize(int width, int height)
        {
            width = Math.Max(10, width);
            height = Math.Max(10, height);

            this.SetSize(new Size(width, height));

            if (this.renderTargetWidth == width && this.renderTargetHeight == height && this.GetRenderTarget() != null && !this.GetRenderTarget().IsDisposed)
            {
                return;
            }

            this.ReCreateRenderTargets(width, height);
        }

        /// <summary>
        /// Uses this.device and ResourcesCache without null checks, so both must already be set.
        /// The stored width and height are updated before the handle check, so a zero handle leaves
        /// them recorded with no render target.
        /// </summary>
        private void ReCreateRenderTargets(int width, int height)
        {
            this.renderTargetWidth = width;
            this.renderTargetHeight = height;

            if (this.windowsFormsHandle == IntPtr.Zero) return;
            // The swap chain is windowed with a single R8G8B8A8 buffer and no multisampling, and
            // SwapEffect.Discard drops the buffer contents after each Present.
            SwapChainDescription swapChainDesc = new()
            {
                BufferCount = 1,
                Flags = SwapChainFlags.None,
                IsWindowed = true,
                ModeDescription = new ModeDescription(this.renderTargetWidth, this.renderTargetHeight, new Rational(60, 1), Format.R8G8B8A8_UNorm),
                OutputHandle = this.windowsFormsHandle,
                SampleDescription = new SampleDescription(1, 0),
                SwapEffect = SwapEffect.Discard,
                Usage = Usage.RenderTargetOutput
            };

            // The swap chain is created from the DXGI factory that owns the device's adapter,
            // reached through the Device2 interface, because DXGI requires the device and the swap
            // chain to share that factory.
            global::SharpDX.DXGI.Factory2 factory2 = this.device.QueryInterface<global::SharpDX.DXGI.Device2>().Adapter.GetParent<global::SharpDX.DXGI.Factory2>();

            // Each object is disposed and recreated in dependency order: the swap chain first,
            // then its back buffer, then the view on that buffer.
            this.swapChain?.Dispose();
            this.swapChain = new SwapChain(factory2, this.device, swapChainDesc);

            this.backBufferTexture?.Dispose();
            this.backBufferTexture = this.swapChain.GetBackBuffer<Texture2D>(0);

            this.renderTargetView?.Dispose();
            this.renderTargetView = new RenderTargetView(this.device, this.backBufferTexture);

            this.device.ImmediateContext.OutputMerger.SetRenderTargets(this.renderTargetView);
            // The back buffer is viewed as a DXGI surface so that Direct2D can draw into it.
            Surface surface = ((ComObject)this.backBufferTexture).QueryInterface<Surface>();

            // Format.Unknown lets Direct2D take the pixel format of the surface. At 96 DPI, one
            // Direct2D unit equals one pixel, whatever the stored DPI scales are.
            RenderTargetProperties rtp = new RenderTargetProperties(RenderTargetType.Default, new global::SharpDX.Direct2D1.PixelFormat(Format.Unknown, AlphaMode.Premultiplied), 96, 96, RenderTargetUsage.None, FeatureLevel.Level_DEFAULT);
            this.GetRenderTarget()?.Dispose();
            RenderTarget newRenderTarget = new RenderTarget(ResourcesCache.D2DFactory, surface, rtp);
            // The cache is moved to the new target before the field is set, so cached resources
            // follow the recreated target.
            this.ResourcesCache.ResetRenderTarget(newRenderTarget);

            this.SetRenderTargetInternal(newRenderTarget);
            // rtp is changed after the target was created with Default type, only to ask whether a
            // hardware target would be supported; the answer is logged and nothing else uses it.
            rtp.Type = RenderTargetType.Hardware;
            var isHardwareComapatible = newRenderTarget.IsSupported(ref rtp);
            LoggerHelper.LogDebug(nameof(Direct2DRenderSurfaceWinForms), "Hardware render " + (isHardwareComapatible ? "supported" : "not supported"));


            // The layout resources are rebound to the new target on every rebuild.
            this.LayoutResourceManager.SetRenderTarget(this.GetRenderTarget(), this.ResourcesCache);
        }

        /// <summary>
        /// Writes the texture's pixels, read through dataStream with dataBox's row pitch, to a PNG
        /// named by the current file time in the working directory. Because of the Conditional
        /// attribute, calls to it are removed from builds without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void Save(global::SharpDX.Direct3D11.Texture2D d3DTexture, DataStream dataStream, DataBox dataBox)
        {
            string fileName = $"{DateTime.Now.ToFileTime()}.png";
            using FileStream fileOutput = File.OpenWrite(fileName);

            DataRectangle rectangle = new DataRectangle
            {
                DataPointer = dataStream.DataPointer,
                Pitch = dataBox.RowPitch,
            };

            // Wic image

            ImagingFactory wicFactory = new ImagingFactory();
            // The raw data is read as 32-bit BGRA at the texture's width and height, with the row
            // pitch taken from the rectangle.
            Bitmap wicBitmap = new Bitmap(wicFactory, d3DTexture.Description.Width, d3DTexture.Description.Height, PixelFormat.Format32bppBGRA, rectangle, 0);

            // Wic position
            fileOutput.Position = 0;

            using var pngBitmapEncoder = new global::SharpDX.WIC.PngBitmapEncoder(wicFactory, fileOutput);
            using var wicBitmapFrameEncode = new global::SharpDX.WIC.BitmapFrameEncode(pngBitmapEncoder);

            wicBitmapFrameEncode.Initialize();
            wicBitmapFrameEncode.SetSize(wicBitmap.Size.Width, wicBitmap.Size.Height);
            // FormatDontCare lets the frame encoder choose the stored pixel format; SetPixelFormat
            // takes it by reference.
            var ffff = global::SharpDX.WIC.PixelFormat.FormatDontCare;
            wicBitmapFrameEncode.SetPixelFormat(ref ffff);
            wicBitmapFrameEncode.WriteSource(wicBitmap);
            wicBitmapFrameEncode.Commit();
            pngBitmapEncoder.Commit();
        }

        /// <summary>
        /// Each release step sits in its own try block and only logs failures, so one failing
        /// object does not stop the rest from being released. Because the fields are nulled at the
        /// end, repeat calls find nothing to release, except for the cache reset and the layout
        /// manager disposal, which run every time.
        /// </summary>
        private void InternalDispose()
        {
            lock (this.renderTargetsLock)
            {
                try
                {
                    // The resources cache is detached from the render target first, before the
                    // target and device go away.
                    this.ResourcesCache?.ResetRenderTarget(null);
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "Reset render target on resource cache is fatal.", e, true);
                }

                try
                {
                    // ClearState unbinds the render target view and other pipeline state from the
                    // immediate context before those objects are disposed.
                    if (this.device != null && !this.device.IsDisposed && this.device.ImmediateContext != null && !device.ImmediateContext.IsDisposed)
                        this.device?.ImmediateContext.ClearState();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On clear state", e, true);
                }

                try
                {
                    // Flush submits any commands still queued on the immediate context before the
                    // device is released.
                    if (this.device != null && !this.device.IsDisposed && this.device.ImmediateContext != null && !device.ImmediateContext.IsDisposed)
                        this.device?.ImmediateContext.Flush();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On flush", e, true);
                }

                try
                {
                    if (this.GetRenderTarget() != null && !this.GetRenderTarget().IsDisposed)
                        this.GetRenderTarget()?.Dispose();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On dispose renderTarget", e, true);
                }

                try
                {
                    if (this.device != null && !this.device.IsDisposed)
                        this.device?.Dispose();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On dispose device", e, true);
                }

                try
                {
                    // The layout manager is a readonly field and is never replaced. It is disposed
                    // here, and the next ReCreateRenderTargets hands it a new target again.
                    this.LayoutResourceManager.Dispose();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On layout resource manageng dispose", e, true);
                }

                try
                {
                    this.swapChain?.Dispose();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On dispose swapChain", e, true);
                }

                try
                {
                    this.renderTargetView?.Dispose();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On dispose renderTargetView", e, true);
                }

                try
                {
                    this.backBufferTexture?.Dispose();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On dispose backBufferTexture", e, true);
                }

                try
                {
                    this.dxgiFactory?.Dispose();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(nameof(Direct2DRenderSurfaceWinForms), "On dispose factory", e, true);
                }

                // Nulling the fields makes IsNeedToRedraw report true and makes the next
                // ReCreateRenderTargets skip disposing released objects.
                this.swapChain = null;
                this.renderTargetView = null;
                this.backBufferTexture = null;
                this.SetRenderTargetInternal(null);
                this.device = null;
                this.dxgiFactory = null;
            }
        }

        /// <summary>
        /// True only when the adapter's DeviceId equals this instance's VideoAdapterId; the static
        /// PreferredVideoAdapterId is not consulted here.
        /// </summary>
        private bool CheckAdapterIsValid(Adapter adapter) => adapter.Description.DeviceId == VideoAdapterId;
    }
}
