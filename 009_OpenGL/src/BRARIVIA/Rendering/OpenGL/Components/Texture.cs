/*
 * Owns a single GL 2D texture: it loads RGBA8 pixels either from an image file through
 * StbImageSharp or from a System.Drawing image. Each loading constructor first binds the new
 * texture, then sets clamp-to-edge wrapping and linear filtering, and only then uploads the pixel
 * data, because these calls act on the bound texture. The same GL texture can also be wrapped as a
 * SkiaSharp image without copying the pixels. Subclasses use the protected constructor and set the
 * handle, size and formats themselves.
 */
using System.Drawing;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using SkiaSharp;
using StbImageSharp;

namespace BRARIVIA.Rendering.OpenGL.Components;

public class Texture : IDisposable {
    private TextureHandle _handle;
    public TextureHandle Handle { get => _handle; set => _handle = value; }

    private Size _size;
    public Size Size { get => _size; protected set => _size = value; }
    
    private InternalFormat _internalFormat;
    public InternalFormat InternalFormat { get => _internalFormat; set => _internalFormat = value; }

    private PixelFormat _pixelFormat;
    public PixelFormat PixelFormat { get => _pixelFormat; set => _pixelFormat = value; }

    private PixelType _pixelType;
    public PixelType PixelType { get => _pixelType; set => _pixelType = value; }

    /// <summary>
    /// The vertical-flip flag is a global StbImage setting, so it also applies to every later
    /// StbImage load. The image is forced to four channels, so a 640x480 file yields 640*480*4 =
    /// 1,228,800 bytes whatever its source format.
    /// </summary>
    public Texture(string path) {
        StbImage.stbi_set_flip_vertically_on_load(1);
        using var stream = File.OpenRead(path);
        ImageResult img = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);

        Size = new Size(img.Width, img.Height);
        Handle = GL.GenTexture();
            
        InternalFormat = InternalFormat.Rgba;
        PixelFormat = PixelFormat.Rgba;
        PixelType = PixelType.UnsignedByte;
        
        // Use binds the texture so that the parameter and upload calls that follow target it. The
        // texture stays bound after the constructor returns.
        Use();
        LoadParameters();
        
        GL.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat, img.Width, img.Height, 0, PixelFormat, PixelType, img.Data);

        GLX.AssertThrow(ErrorCode.NoError);
    }

    /// <summary>
    /// Format32bppArgb stores each pixel in memory as the bytes B, G, R, A, which is why the upload
    /// declares Bgra data into an Rgba texture. Scan0 stays valid only while the bits are locked,
    /// so UnlockBits must come after TexImage2D.
    /// </summary>
    public Texture(Image image) {
        Size = image.Size;

        var bitmap = new Bitmap(image);
        var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), 
            System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        
        InternalFormat = InternalFormat.Rgba;
        PixelFormat = PixelFormat.Bgra;
        PixelType = PixelType.UnsignedByte;

        Handle = GL.GenTexture();
        
        Use();
        LoadParameters();
        
        GL.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat, image.Width, image.Height, 0, PixelFormat, PixelType, data.Scan0);

        bitmap.UnlockBits(data);

        GLX.AssertThrow(ErrorCode.NoError);
    }

    protected Texture() {
    }

    /// <summary>
    /// Only level 0 is ever uploaded and no mipmaps are built, so the min filter must stay a
    /// non-mipmap mode such as Linear. A mipmap mode would leave the texture incomplete.
    /// </summary>
    private static void LoadParameters() {
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
        GL.TexParameteri(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
    }
        
    public void Use() {
        GL.BindTexture(TextureTarget.Texture2D, Handle);
    }
        
    public void StopUse() {
        GL.BindTexture(TextureTarget.Texture2D, TextureHandle.Zero);
    }
        
    /// <summary>
    /// Wraps the existing GL texture by its id. A BottomLeft origin matches GL's bottom-up row
    /// order. Throws InvalidOperationException if Skia rejects the backend description.
    /// </summary>
    public SKImage CreateSkiaImage(GRContext context) {
        var backendTexture = new GRBackendTexture(Size.Width, Size.Height, false,
            new GRGlTextureInfo {
                Id = (uint)Handle.Handle,
                Target = (uint)TextureTarget.Texture2D,
                Format = (uint)InternalFormat.Rgba8
            }
        );

        if (!backendTexture.IsValid) {
            throw new InvalidOperationException("Invalid backend texture.");
        }

        var skiaImage = SKImage.FromTexture(context, backendTexture, GRSurfaceOrigin.BottomLeft,
            SKColorType.Rgba8888, SKAlphaType.Unpremul);

        return skiaImage;
    }

    /// <summary>
    /// Resetting Handle to Zero makes a second Dispose call return early instead of deleting the
    /// texture twice.
    /// </summary>
    public virtual void Dispose() {
        if (Handle == TextureHandle.Zero) {
            return;
        }
            
        GL.DeleteTexture(Handle);
        Handle = TextureHandle.Zero;
    }
}
