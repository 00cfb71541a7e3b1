using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Rendering.Control
{
    public static class RenderSurfaceExtensions
    {
        /// <summary>
        /// A frame starts with no clip.
        /// </summary>
        public static void RenderContextBeginRender(this IRenderSurface surface, RenderContext context)
        {
            context.OnBeginRender();
            context.ResetClip();
        }

        /// <summary>
        /// A clip left set by the frame is dropped before the surface shows it.
        /// </summary>
        public static void RenderContextEndRender(this IRenderSurface surface, RenderContext context)
        {
            context.ResetClip();
            context.OnEndRender();
        }
    }
}
