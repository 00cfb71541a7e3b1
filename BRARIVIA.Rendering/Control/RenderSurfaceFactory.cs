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
        /// A new surface of the back-end added for <paramref name="type"/>, or null when none is.
        /// </summary>
        public static IRenderSurface Create(RenderContextType type, Profiler profiler = null)
        {
            return Factories.TryGetValue(type, out var factory) ? factory.CreateRenderSurface(profiler) : null;
        }
    }
}
