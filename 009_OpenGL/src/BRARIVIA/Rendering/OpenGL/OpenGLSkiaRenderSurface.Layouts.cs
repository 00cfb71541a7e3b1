namespace BRARIVIA.Rendering.OpenGL;

public partial class OpenGLSkiaRenderSurface
{
    private RenderCache? _renderCache;

    /// <summary>
    /// The frames the surface keeps for its drawing layouts.
    /// </summary>
    internal RenderCache ProvideSkBitmapController()
    {
        return _renderCache ??= new RenderCache(this);
    }
}
