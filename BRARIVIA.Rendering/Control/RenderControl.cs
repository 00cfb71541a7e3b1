using System;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Threading;
using BRARIVIA.Rendering.Context;
using Cursors = System.Windows.Forms.Cursors;

namespace BRARIVIA.Rendering.Control
{
    /// <summary>
    /// A WPF control that draws through a render surface of the back-end it is made for, by
    /// default <see cref="DefaultRenderContextType"/>. The surface draws into a Windows Forms control
    /// hosted as the content; its mouse events are passed on as render control events. A frame is
    /// drawn on the UI thread after <see cref="InvalidateAsync"/> asks for one: by a derived control
    /// in <see cref="OnRender(RenderContext)"/>, and by the <see cref="Render"/> handlers.
    /// </summary>
    public class RenderControl : System.Windows.Controls.ContentControl
    {
        private readonly RenderContextType renderContextType;
        private IRenderSurface surface;
        private System.Windows.Forms.Control hostControl;
        private bool frameRequested;

        public RenderControl() : this(DefaultRenderContextType)
        {
        }

        /// <param name="renderContextType">The back-end this control draws through.</param>
        public RenderControl(RenderContextType renderContextType)
        {
            this.renderContextType = renderContextType;
            Focusable = true;
            Loaded += (_, _) => InitializeSurface();
        }

        /// <summary>
        /// The back-end that render controls draw through, when it has added its factory.
        /// </summary>
        public static RenderContextType DefaultRenderContextType { get; set; } = RenderContextType.Default;

        /// <summary>
        /// Text smaller than this, in pixels, is drawn without antialiasing.
        /// </summary>
        public static float DefaultFontAntiAliasingMinSize { get; set; }

        public event RenderControlMouseEventHandler RenderControlMouseDown;
        public event RenderControlMouseEventHandler RenderControlMouseUp;
        public event RenderControlMouseEventHandler RenderControlMouseMove;
        public event RenderControlMouseEventHandler RenderControlMouseClick;
        public event RenderControlMouseEventHandler RenderControlMouseDoubleClick;
        public event RenderControlMouseEventHandler RenderControlMouseWheel;

        /// <summary>
        /// Raised when the right button is released over the control, where a context menu opens.
        /// </summary>
        public event RenderControlMouseEventHandler RenderControlShowContextMenu;

        /// <summary>
        /// Raised for each frame, after <see cref="OnRender(RenderContext)"/>, with the context to
        /// draw through.
        /// </summary>
        public event Action<RenderContext> Render;
        public event EventHandler RenderControlMouseEnter;
        public event EventHandler RenderControlMouseLeave;
        public event EventHandler RenderControlResize;
        public event EventHandler<RenderControlMouseCaptureEventArgs> RenderControlMouseCaptureChanged;

        /// <summary>
        /// Where errors met while drawing a frame go.
        /// </summary>
        public ExceptionCollector ErrorCollector { get; set; } = new ExceptionCollector();

        /// <summary>
        /// The size, in pixels, that frames are drawn at.
        /// </summary>
        public int CanvasWidth => hostControl?.ClientSize.Width ?? 0;

        public int CanvasHeight => hostControl?.ClientSize.Height ?? 0;

        /// <summary>
        /// Asks for a frame, drawn on the UI thread when it gets to rendering; requests made before
        /// it is drawn make one frame.
        /// </summary>
        public void InvalidateAsync()
        {
            if (frameRequested)
                return;
            frameRequested = true;
            Dispatcher.BeginInvoke(new Action(DrawFrame), DispatcherPriority.Render);
        }

        /// <summary>
        /// Draws a frame: the surface gives a context, <see cref="OnRender(RenderContext)"/> and
        /// then the <see cref="Render"/> handlers draw through it, and the surface shows it.
        /// </summary>
        private void DrawFrame()
        {
            frameRequested = false;
            if (surface == null || CanvasWidth <= 0 || CanvasHeight <= 0)
                return;

            RenderContext context = surface.BeginRender(CanvasWidth, CanvasHeight);
            try
            {
                OnRender(context);
                Render?.Invoke(context);
            }
            catch (Exception ex)
            {
                // A frame that fails to draw is shown as far as it got; the error is kept for the
                // owner to report.
                ErrorCollector?.Add(ex);
            }
            finally
            {
                surface.EndRender(context);
            }
        }

        protected virtual void OnRender(RenderContext renderContext)
        {
        }

        /// <summary>
        /// Frees the surface; a later load makes a new one.
        /// </summary>
        public void DeInit()
        {
            surface?.DeInit();
            surface = null;
        }

        public void SetCursor(StdCursor cursor)
        {
            if (hostControl == null)
                return;
            hostControl.Cursor = cursor switch
            {
                StdCursor.Cross or StdCursor.CrossCursor or StdCursor.DRAW or StdCursor.Crapplet => Cursors.Cross,
                StdCursor.Hand or StdCursor.Pin => Cursors.Hand,
                StdCursor.IBeam => Cursors.IBeam,
                StdCursor.SizeAll or StdCursor.MoveAll => Cursors.SizeAll,
                StdCursor.SizeNS or StdCursor.HLineCursor or StdCursor.HLineMovingCursor => Cursors.SizeNS,
                StdCursor.SizeWE or StdCursor.VLineCur or StdCursor.MoveHorizontal => Cursors.SizeWE,
                StdCursor.SizeNESW => Cursors.SizeNESW,
                StdCursor.HSplit => Cursors.HSplit,
                StdCursor.NoMove2D => Cursors.NoMove2D,
                StdCursor.PanWest => Cursors.PanWest,
                StdCursor.Defer => Cursors.WaitCursor,
                _ => Cursors.Default
            };
        }

        public void SetFocus()
        {
            Focus();
            hostControl?.Focus();
        }

        public bool TryCaptureMouse()
        {
            if (hostControl == null)
                return false;
            hostControl.Capture = true;
            return hostControl.Capture;
        }

        public void TryReleaseCaptureMouse()
        {
            if (hostControl != null)
                hostControl.Capture = false;
        }

        protected override void OnGotMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            base.OnGotMouseCapture(e);
            RenderControlMouseCaptureChanged?.Invoke(this, new RenderControlMouseCaptureEventArgs(true, false));
        }

        protected override void OnLostMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            RenderControlMouseCaptureChanged?.Invoke(this, new RenderControlMouseCaptureEventArgs(false, false));
        }

        /// <summary>
        /// Makes the surface once the control is loaded: the back-end's own control, or a plain one,
        /// is hosted as the content and the surface bound to its window.
        /// </summary>
        private void InitializeSurface()
        {
            if (surface != null)
                return;
            surface = RenderSurfaceFactory.Create(renderContextType, RenderContext.UseTestFramework ? new Profiler() : null);
            if (surface == null)
                return;

            surface.ErrorCollector = ErrorCollector;
            hostControl = surface.CreateCustomControl() ?? new System.Windows.Forms.Control();
            Content = new WindowsFormsHost { Child = hostControl };

            hostControl.MouseDown += (_, e) => RenderControlMouseDown?.Invoke(this, ToRender(e));
            hostControl.MouseUp += (_, e) =>
            {
                RenderControlMouseUp?.Invoke(this, ToRender(e));
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    RenderControlShowContextMenu?.Invoke(this, ToRender(e));
            };
            hostControl.MouseMove += (_, e) => RenderControlMouseMove?.Invoke(this, ToRender(e));
            hostControl.MouseClick += (_, e) => RenderControlMouseClick?.Invoke(this, ToRender(e));
            hostControl.MouseDoubleClick += (_, e) => RenderControlMouseDoubleClick?.Invoke(this, ToRender(e));
            hostControl.MouseWheel += (_, e) => RenderControlMouseWheel?.Invoke(this, ToRender(e));
            hostControl.MouseEnter += (_, e) => RenderControlMouseEnter?.Invoke(this, e);
            hostControl.MouseLeave += (_, e) => RenderControlMouseLeave?.Invoke(this, e);
            hostControl.MouseCaptureChanged += (_, _) => RenderControlMouseCaptureChanged?.Invoke(this, new RenderControlMouseCaptureEventArgs(hostControl.Capture, true));
            hostControl.Resize += (_, e) =>
            {
                RenderControlResize?.Invoke(this, e);
                InvalidateAsync();
            };

            surface.SetWindowsFormsHandle(hostControl.Handle);
            System.Windows.DpiScale dpi = VisualTreeHelper.GetDpi(this);
            surface.Initialize(this, dpi.DpiScaleX, dpi.DpiScaleY);
            InvalidateAsync();
        }

        private static RenderControlMouseEventArgs ToRender(System.Windows.Forms.MouseEventArgs e) =>
            new RenderControlMouseEventArgs(e.Button, e.Button, e.Clicks, e.X, e.Y, e.Delta);
    }
}
