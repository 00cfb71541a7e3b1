using System.Collections.Generic;
using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Rendering.Control
{
    /// <summary>
    /// Makes render surfaces of one back-end. Each back-end adds its factory to
    /// <see cref="Factories"/> under its context type.
    /// </summary>
    public abstract class RenderSurfaceFactory
    {
        protected static Dictionary<RenderContextType, RenderSurfaceFactory> Factories { get; } = new Dictionary<RenderContextType, RenderSurfaceFactory>();

        protected abstract IRenderSurface CreateRenderSurface(Profiler profiler = null);

        /// <summary>
        /// A new surface of the back-end that <paramref name="type"/> names, or null when that
        /// back-end has added no factory. The settings' names map onto the back-ends: DirectX 11
        /// onto Direct2D, the DX12/OpenGL choice and the Skia layouts onto OpenGL with Skia; the
        /// default takes Direct2D, else OpenGL.
        /// </summary>
        public static IRenderSurface Create(RenderContextType type, Profiler profiler = null)
        {
            RenderContextType[] candidates = type switch
            {
                RenderContextType.DXv11 or RenderContextType.Direct2D => new[] { RenderContextType.Direct2D1 },
                RenderContextType.DXv12OpenGLv11 or RenderContextType.OpenGLSkia or RenderContextType.SkiaSharpDrawingLayout => new[] { RenderContextType.SkiaSharp },
                RenderContextType.Default => new[] { RenderContextType.Direct2D1, RenderContextType.SkiaSharp },
                _ => new[] { type }
            };

            foreach (RenderContextType candidate in candidates)
            {
                if (Factories.TryGetValue(candidate, out var factory))
                    return factory.CreateRenderSurface(profiler);
            }

            return null;
        }
    }
}
