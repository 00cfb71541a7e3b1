using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.OpenGL.Components;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Mathematics;
using Size = System.Drawing.Size;

namespace BRARIVIA.Rendering.OpenGL.Heatmap;

public partial class SkiaHeatmapRenderer
{
    /// <summary>
    /// Takes the view and the look of the heatmap from the control.
    /// </summary>
    public void UpdateProperties(HeatmapControl control)
    {
        LowPrice = control.Low;
        HighPrice = control.High;
        StartBar = control.StartBar;
        EndBar = control.EndBar;
        TransitionSpeed = control.AnimationTime;
        UpperCutOff = control.UpperCutOff;
        // Contrast fades the low volumes out: it is the lower cut-off of the colour scale.
        LowerCutOff = control.Contrast;
        SplitMode = control.SplitMode;
        FixedMaxVolume = control.FixedMaxVolume;
        VerticalBlurValue = control.VerticalBlurValue;
        UsePowerScale = control.UsePowerScale;
        PowBase = control.PowBase;
    }

    /// <summary>
    /// Applies the queued bars, then draws the visible bars and prices of every chunk into the
    /// volume texture, one texel per bar and price step, and finds the visible volume range.
    /// </summary>
    public void Prepare()
    {
        if (disposed)
            throw new ObjectDisposedException(nameof(SkiaHeatmapRenderer));

        EnsureBarsSplit();
        ProcessRequests();

        viewport = new Size(heatmapViewportSize.X, heatmapViewportSize.Y);
        Size size = GetChunkedSize(StartBar, HighPrice, EndBar, LowPrice);
        useSplit = !IsViewportEmpty() && size.Width > 0 && size.Height > 0 && volumeShaderProgram != null;
        if (!useSplit)
            return;

        size = new Size(Math.Min(size.Width, maxTextureSize), Math.Min(size.Height, maxTextureSize));
        var target = VerticalBlurValue == null ? averageVolumeFramebufferColor : averageVolumeFramebufferColorBlurred;
        target.EnsureCreated(size);
        target.RenderToTexture(() =>
        {
            volumeShaderProgram!.Use();
            volumeShaderProgram.SetUniform("verticalBlur", VerticalBlurValue ?? 0f);
            GL.BindVertexArray(heatmapVertexArrayHandle);
            foreach (var (key, src, pos) in SplitIterator(StartBar, LowPrice, EndBar, HighPrice))
            {
                if (!mapFragments.TryGetValue(key, out VolumeTexture? volume))
                    continue;

                // The chunk's part src is drawn over pos of the volume texture.
                GL.Viewport(pos.X, pos.Y, pos.Width, pos.Height);
                GL.ActiveTexture(TextureUnit.Texture0);
                volume.Use();
                volumeShaderProgram.SetUniform("volumeTexture", 0);
                volumeShaderProgram.SetUniform("sourceRegion", new Vector4(src.X / 128f, src.Y / 128f, src.Width / 128f, src.Height / 128f));
                GL.DrawElements(PrimitiveType.Triangles, 6, DrawElementsType.UnsignedInt, 0);
                volume.StopUse();
            }

            GL.BindVertexArray(VertexArrayHandle.Zero);
            volumeShaderProgram.StopUse();
        });

        PrepareColorAlphaBuffer();
    }

    /// <summary>
    /// Draws the prepared volumes in colour into the framebuffer bound now.
    /// </summary>
    public void Render()
    {
        Draw();
    }
}
