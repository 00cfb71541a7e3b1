/*
 * Registers one factory under RenderContextType.SkiaSharp that creates OpenGLSkiaRenderSurface
 * instances. It also probes whether GLFW can create a hidden window with an OpenGL 4.3 context.
 */
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using OpenTK.Windowing.GraphicsLibraryFramework;
using System;

namespace BRARIVIA.Rendering.OpenGL;

/// <summary>
/// Factory that produces OpenGL rendering surfaces.
/// </summary>
public sealed class RenderSurfaceOpenGLFactory : RenderSurfaceFactory
{
    /// <summary>
    /// Instances come only from AddToFactoriesCollection.
    /// </summary>
    private RenderSurfaceOpenGLFactory()
    {
    }

    /// <summary>
    /// Repeated calls, or an entry already registered under SkiaSharp, leave the collection
    /// unchanged.
    /// </summary>
    public static void AddToFactoriesCollection()
    {
        if (!Factories.ContainsKey(RenderContextType.SkiaSharp))
        {
            Factories.Add(RenderContextType.SkiaSharp, new RenderSurfaceOpenGLFactory());
        }
    }

    /// <summary>
    /// The profiler argument is not used.
    /// </summary>
    protected override IRenderSurface CreateRenderSurface(Profiler? profiler = null)
    {
        IRenderSurface surface = new OpenGLSkiaRenderSurface();

        return surface;
    }

    /// <summary>
    /// Returns true only when GLFW initializes and the hidden test window is created. Any exception
    /// yields false.
    /// </summary>
    public static unsafe bool CheckIfOpenGLIsSupported()
    {
        bool result = false;

        try
        {
            var initResult = GLFW.Init();
            if (initResult)
            {
                GLFW.WindowHint(WindowHintBool.Visible, false);
                GLFW.WindowHint(WindowHintInt.ContextVersionMajor, 4);
                GLFW.WindowHint(WindowHintInt.ContextVersionMinor, 3);
                var window = GLFW.CreateWindow(128, 128, "Test", null, null);
                // GLFW returns null when it cannot create the window or its 4.3 context.
                result = window != null;

                if (result)
                {
                    GLFW.DestroyWindow(window);
                }

                // Restores the Visible hint to GLFW's default for windows created later.
                GLFW.WindowHint(WindowHintBool.Visible, true);
            }
        }
        catch (System.Exception)
        {
        }
        
        return result;
    }
}
