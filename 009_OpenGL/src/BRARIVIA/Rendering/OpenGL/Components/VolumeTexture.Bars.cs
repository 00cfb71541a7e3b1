using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.OpenGL.Heatmap;
using OpenTK.Graphics.OpenGL;

namespace BRARIVIA.Rendering.OpenGL.Components;

public partial class VolumeTexture
{
    /// <summary>
    /// One chunk of a heatmap: 128 bars across, 128 price steps up.
    /// </summary>
    public VolumeTexture(SkiaHeatmapRenderer renderer) : this(128)
    {
    }

    /// <summary>
    /// Writes the column of bar <paramref name="x"/> anew from the levels, one texel per price
    /// step: bids positive, asks negative, steps with no level zero.
    /// </summary>
    public void AddBar(int x, decimal priceStep, Span<HeatmapLevel> levels)
    {
        int height = Size.Height;
        Span<float> column = new float[height];
        foreach (HeatmapLevel level in levels)
        {
            int y = (int)(Math.Floor(level.Price / priceStep) % height);
            if (y < 0)
                y += height;
            column[y] = (float)(level.IsAsk ? -level.Volume : level.Volume);
        }

        Use();
        GL.TexSubImage2D(TextureTarget.Texture2D, 0, x, 0, 1, height, PixelFormat, PixelType, (ReadOnlySpan<float>)column);
        GLX.AssertThrow(ErrorCode.NoError);
        StopUse();
    }
}
