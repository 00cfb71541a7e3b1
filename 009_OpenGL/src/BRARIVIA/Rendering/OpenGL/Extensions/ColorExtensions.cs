using OpenTK.Mathematics;
using Color = System.Drawing.Color;

namespace BRARIVIA.Rendering.OpenGL.Extensions;

public static class ColorExtensions
{
    /// <summary>
    /// The colour as the shaders take it: red, green, blue and alpha from 0 to 1.
    /// </summary>
    public static Vector4 ToVector4(this Color color) => new Vector4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
}
