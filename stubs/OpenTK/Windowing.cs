// Stand-in for OpenTK 4 (OpenTK.Windowing.Common, .Desktop, .GraphicsLibraryFramework): only the
// members that the code calls. There is no GLFW library behind it: GLFW.Init reports failure, and
// the contexts it hands out make nothing current.
using System;
using OpenTK.Mathematics;

namespace OpenTK.Windowing.Common
{
    [Flags]
    public enum ContextFlags
    {
        Offscreen = 8,
    }

    public interface IGraphicsContext
    {
        void MakeCurrent();
        void MakeNoneCurrent();
        void SwapBuffers();
    }
}

namespace OpenTK.Windowing.Desktop
{
    using OpenTK.Windowing.Common;

    public interface IGLFWGraphicsContext : IGraphicsContext
    {
    }

    public class NativeWindowSettings
    {
        public ContextFlags Flags { get; set; }
        public IGLFWGraphicsContext SharedContext { get; set; }
        public bool StartVisible { get; set; } = true;
        public Vector2i Size { get; set; }
        public Version APIVersion { get; set; }
    }

    public class NativeWindow : IDisposable
    {
        public NativeWindow(NativeWindowSettings settings)
        {
            Context = new StandInContext();
        }

        public IGLFWGraphicsContext Context { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A context with no driver behind it.
    /// </summary>
    internal sealed class StandInContext : IGLFWGraphicsContext
    {
        public void MakeCurrent() { }
        public void MakeNoneCurrent() { }
        public void SwapBuffers() { }
    }
}

namespace OpenTK.Windowing.GraphicsLibraryFramework
{
    public enum WindowHintBool { Visible = 0x00020004 }
    public enum WindowHintInt { ContextVersionMajor = 0x00022002, ContextVersionMinor = 0x00022003 }

    public struct Window { }
    public struct Monitor { }

    public static unsafe class GLFW
    {
        /// <summary>
        /// No GLFW library is here, so initialisation fails.
        /// </summary>
        public static bool Init() => false;
        public static void WindowHint(WindowHintBool hint, bool value) { }
        public static void WindowHint(WindowHintInt hint, int value) { }
        public static Window* CreateWindow(int width, int height, string title, Monitor* monitor, Window* share) => null;
        public static void DestroyWindow(Window* window) { }
    }
}

namespace OpenTK.WinForms
{
    using OpenTK.Windowing.Common;

    public class GLControl : System.Windows.Forms.Control
    {
        public Version APIVersion { get; set; }

        public IGraphicsContext Context { get; } = new OpenTK.Windowing.Desktop.StandInContext();

        public void SwapBuffers() => Context.SwapBuffers();
    }
}
