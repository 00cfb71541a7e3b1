/*
 * Base renderer whose Render does nothing unless a subclass overrides it.
 */
using BRARIVIA.Rendering.Context;

public class RenderingBase {
    public virtual void Render(RenderContext context, bool isUserChat) {}
}
