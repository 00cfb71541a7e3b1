using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;

namespace BRARIVIA.Rendering.SharpDX
{
    /// <summary>
    /// A factory class for creating <see cref="Direct2DRenderSurfaceWinForms"/>
    /// </summary>
    public sealed class RenderSurfaceDirect2DFactory : RenderSurfaceFactory
    {
        private readonly bool useWritableBitmap;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderSurfaceDirect2DFactory"/> class.
        /// </summary>
        private RenderSurfaceDirect2DFactory(bool useWritableBitmap) => this.useWritableBitmap = useWritableBitmap;

        /// <summary>
        /// The method for adding this factory to the base factories collection.
        /// </summary>
        public static void AddToFactoriesCollection(bool useWritableBitmap = true)
        {
            // Registration happens only once per context type, so repeated calls are harmless. A
            // later call with a different useWritableBitmap value leaves the first registered
            // factory in place.
            if (!Factories.ContainsKey(RenderContextType.Direct2D1))
            {
                // The constructor is private, so this is the only place an instance of this
                // factory is created.
                Factories.Add(RenderContextType.Direct2D1, new RenderSurfaceDirect2DFactory(useWritableBitmap));
            }
        }

        /// <inheritdoc/>
        protected override IRenderSurface CreateRenderSurface(Profiler profiler = null) =>
            new Direct2DRenderSurfaceWinForms((s, c, rs) => new Direct2DRenderContext(s, c, rs));
    }
}
