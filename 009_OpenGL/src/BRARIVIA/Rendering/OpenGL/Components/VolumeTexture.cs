/*
 * Specialises Texture into a single-channel 32-bit float texture with nearest filtering, so that
 * sampling returns stored values exactly rather than blended ones. It can start as a zero-filled
 * square or with no storage at all. UpdateSliceBar reshapes it into a 1-pixel-wide column holding
 * one float per row and uploads a span into it.
 */
using System.Drawing;
using OpenTK.Graphics.OpenGL;

namespace BRARIVIA.Rendering.OpenGL.Components;

public partial class VolumeTexture : Texture {
    /// <summary>
    /// For example, chunkSize 64 allocates 64x64 R32f texels. ClearTexImage then sets every texel
    /// to 0 through the float mask.
    /// </summary>
    public VolumeTexture(int chunkSize) {
        Size = new Size(chunkSize, chunkSize);
        Handle = GL.GenTexture();

        LoadData();
        
        GL.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat, chunkSize, chunkSize, 0, PixelFormat, PixelType, IntPtr.Zero);

        float mask = 0;
        GL.ClearTexImage(Handle, 0, PixelFormat.Red, PixelType.Float, ref mask);
        StopUse();
    }

    /// <summary>
    /// No storage is allocated here, and Size keeps its default 0x0, so the first UpdateSliceBar
    /// call always allocates.
    /// </summary>
    public VolumeTexture() {
        Handle = GL.GenTexture();
        LoadData();
        StopUse();
    }

    /// <summary>
    /// Besides choosing the R32f/Red/Float formats, this binds the texture and leaves it bound. The
    /// constructors' uploads and StopUse rely on that.
    /// </summary>
    void LoadData() {
        InternalFormat = InternalFormat.R32f;
        PixelFormat = PixelFormat.Red;
        PixelType = PixelType.Float;

        Use();
        
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
    }

    /// <summary>
    /// For example, a 256-float span makes Size 1x256. Storage is reallocated only when the length
    /// changes, so later calls with 256 values just overwrite the existing column.
    /// </summary>
    public void UpdateSliceBar(ReadOnlySpan<float> sliceSpan) {
        var newSize = Size with {Width = 1, Height = sliceSpan.Length };

        Use();
        
        if (Size != newSize) {
            Size = newSize;
            
            GL.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat, newSize.Width, newSize.Height, 0, PixelFormat, PixelType, IntPtr.Zero);
            
            GLX.AssertThrow(ErrorCode.NoError);
        }

        GL.PixelStorei(PixelStoreParameter.PackRowLength, Size.Width);
        GL.PixelStorei(PixelStoreParameter.PackSkipRows, 0);
        GL.PixelStorei(PixelStoreParameter.PackAlignment, 1);

        GL.TexSubImage2D(TextureTarget.Texture2D, 0, 0, 0, 1, Size.Height, PixelFormat, PixelType, sliceSpan);
        
        GLX.AssertThrow(ErrorCode.NoError);

        // Puts the pack row length, skip rows and alignment back to the GL defaults of 0, 0 and 4
        // before unbinding.
        GL.PixelStorei(PixelStoreParameter.PackRowLength, 0);
        GL.PixelStorei(PixelStoreParameter.PackSkipRows, 0);
        GL.PixelStorei(PixelStoreParameter.PackAlignment, 4);
        
        StopUse();
    }
}
