/*
 * Keeps per-layout RenderFrame entries for one OpenGL/Skia surface, tagging each entry with a
 * generation number next to the cache's current generation counter.
 */
using System.Collections.Generic;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.OpenGL;

internal sealed partial class RenderCache
{
    private readonly OpenGLSkiaRenderSurface surface;
    private long generation;
    private readonly Dictionary<DrawingLayout, (RenderFrame Frame, long Generation)> layouts = new Dictionary<DrawingLayout, (RenderFrame Frame, long Generation)>();

    public RenderCache(OpenGLSkiaRenderSurface surface)
    {
        this.surface = surface;
    }
}
