namespace BRARIVIA.Rendering.OpenGL.Renderers;

/// <summary>
/// Draws into the GL context current on the calling thread.
/// </summary>
public interface IRenderer
{
    void Draw();
}
