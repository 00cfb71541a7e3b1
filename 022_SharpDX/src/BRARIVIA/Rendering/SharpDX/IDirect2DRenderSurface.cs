using BRARIVIA.Rendering.Control;
using System;

namespace BRARIVIA.Rendering.SharpDX
{
    /// <summary>
    /// The interface for a rendering surface that displays a Direct2D context.
    /// </summary>
    public interface IDirect2DRenderSurface : IRenderSurface
    {
        /// <summary>
        /// Gets the resource manager responsible for resource allocation and layout switching.
        /// </summary>
        Direct2DLayoutResourceManager LayoutResourceManager { get; }

        /// <summary>
        /// Gets the direct2D resource cache.
        /// </summary>
        Direct2DResourcesCache ResourcesCache { get; }

        /// <summary>
        /// Gets the function for rendering context creation.
        /// </summary>
        public Func<global::SharpDX.Direct2D1.RenderTarget, Direct2DResourcesCache, IDirect2DRenderSurface, Direct2DRenderContext> CreateContextFactory { get; }
    }
}
