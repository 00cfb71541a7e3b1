using System.Drawing;
using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Rendering
{
    /// <summary>
    /// An offscreen layer: drawn between BeginRender and EndRender through a context that the
    /// frame's context makes for it, and then copied onto frames by RenderContext.DrawLayout until
    /// it needs drawing again.
    /// </summary>
    public class DrawingLayout
    {
        public Size Size { get; set; }

        public int Width => Size.Width;

        public int Height => Size.Height;

        /// <summary>
        /// True while what the layer holds is out of date and must be drawn again.
        /// </summary>
        public bool Modified { get; set; } = true;

        /// <summary>
        /// The side of the frame the layer keeps to.
        /// </summary>
        public LayoutSide RightSide { get; set; }

        /// <summary>
        /// The layer's left offset, in pixels.
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// Sizes the layer for the frame of <paramref name="context"/>; true when it must be drawn
        /// again, because the size changed or its content is out of date.
        /// </summary>
        public bool SetSizeAndCheckIsNeedToRedraw(RenderContext context, int width, int height)
        {
            var size = new Size(width, height);
            if (Size != size)
            {
                Size = size;
                Modified = true;
            }

            return Modified;
        }

        /// <summary>
        /// A context that draws into the layer, made by the frame's context; null for an empty
        /// layer.
        /// </summary>
        public RenderContext BeginRender(RenderContext context)
        {
            if (context == null || Size.Width <= 0 || Size.Height <= 0)
                return null;

            RenderContext layoutContext = context.CreateLayoutRenderContext(this);
            layoutContext?.OnBeginRender();
            return layoutContext;
        }

        /// <summary>
        /// Ends drawing into the layer; takes the null that BeginRender may have given.
        /// </summary>
        public void EndRender(RenderContext layoutContext)
        {
            if (layoutContext == null)
                return;

            layoutContext.ResetClip();
            layoutContext.OnEndRender();
            Modified = false;
        }

        /// <summary>
        /// Marks the content out of date.
        /// </summary>
        public void Clear()
        {
            Modified = true;
        }
    }

    public enum LayoutSide
    {
        Left,
        Right,
    }
}
