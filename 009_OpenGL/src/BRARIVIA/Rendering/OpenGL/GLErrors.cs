using OpenTK.Graphics.OpenGL;

namespace BRARIVIA.Rendering.OpenGL;

/// <summary>
/// Checks the GL error flag after a run of GL calls: any error other than the expected one
/// throws.
/// </summary>
internal static class GLErrors
{
    public static void Check(ErrorCode expected)
    {
        ErrorCode error = GL.GetError();
        if (error != expected)
            throw new RenderException($"OpenGL error {error}, expected {expected}.");
    }
}

internal static class GLX
{
    public static void AssertThrow(ErrorCode expected) => GLErrors.Check(expected);
}

internal static class GLHelper
{
    public static void CheckError(ErrorCode expected) => GLErrors.Check(expected);
}

internal static class GLUtils
{
    public static void CheckError() => GLErrors.Check(ErrorCode.NoError);
}
