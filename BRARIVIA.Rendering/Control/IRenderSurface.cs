using System;
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;

namespace BRARIVIA.Rendering.Control
{
    /// <summary>
    /// What a back-end draws on: it is bound to a control, and gives a <see cref="RenderContext"/>
    /// for each frame between BeginRender and EndRender.
    /// </summary>
    public interface IRenderSurface
    {
        string Name { get; }

        ITextRenderer TextRenderer { get; }

        Size Size { get; }

        ExceptionCollector ErrorCollector { get; set; }

        bool VerticalSynchronization { get; set; }

        /// <summary>
        /// True when a frame of this size needs the surface made anew.
        /// </summary>
        bool IsNeedToRedraw(int width, int height);

        void SetWindowsFormsHandle(IntPtr controlHandle);

        void Initialize(RenderControl parent, double dpiXScale, double dpiYScale);

        RenderContext BeginRender(int width, int height);

        int EndRender(RenderContext renderContext);

        void WpfOnRender(System.Windows.Controls.Image image, System.Windows.Size renderScale);

        void DeInit();

        void Reset();

        /// <summary>
        /// The control the surface draws into, where the back-end brings its own; else null.
        /// </summary>
        System.Windows.Forms.Control CreateCustomControl();
    }
}
