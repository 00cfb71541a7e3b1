/*
 * Wraps a 2D texture attached as color attachment 0 of its own framebuffer, so drawing can target
 * the texture instead of the default framebuffer. EnsureCreated must run before Bind or
 * RenderToTexture. It allocates or resizes the texture storage, creates the framebuffer once, and
 * checks that the framebuffer is complete. Bind records the target it used so that Unbind returns
 * that same target to the default framebuffer. RenderToTexture sets the viewport to the texture
 * size and clears color before running the callback, and it leaves that viewport in place
 * afterwards.
 */
using System;
using System.Drawing;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace BRARIVIA.Rendering.OpenGL.Components;

public class OffscreenTexture : Texture
{
    /// <summary>
    /// Zero until the first EnsureCreated; the same framebuffer is then reused across resizes.
    /// </summary>
    private FramebufferHandle frameBufferHandle;
    private TextureMagFilter magFilter;
    /// <summary>
    /// Target from the last Bind call; Unbind resets exactly this target.
    /// </summary>
    private FramebufferTarget boundTarget;

    /// <summary>
    /// Only stores formats for EnsureCreated; no GL objects are created here.
    /// </summary>
    public OffscreenTexture(InternalFormat internalFormat = InternalFormat.Rgba,
        PixelFormat pixelFormat = PixelFormat.Rgba,
        PixelType pixelType = PixelType.UnsignedByte,
        TextureMagFilter magFilter = TextureMagFilter.Linear)
    {
        this.magFilter = magFilter;
        InternalFormat = internalFormat;
        PixelFormat = pixelFormat;
        PixelType = pixelType;
    }

    public FramebufferHandle FrameBufferHandle => frameBufferHandle;

    public void EnsureCreated(Size size)
    {
        if (size.Width <= 0 || size.Height <= 0)
            throw new ArgumentOutOfRangeException($"Invalid offscreen texture size: {size}");

        // A new size or a missing texture triggers allocation; for example, going from 800x600 to
        // 1024x768 keeps the existing handle while TexImage2D replaces its storage.
        if (Size != size || Handle == TextureHandle.Zero)
        {
            TextureHandle handle = Handle == TextureHandle.Zero ? GL.GenTexture() : Handle;
            GL.BindTexture(TextureTarget.Texture2d, handle);
            // Zero data pointer allocates storage only; contents are undefined until something
            // renders into it.
            GL.TexImage2D(TextureTarget.Texture2d, 0, InternalFormat, size.Width, size.Height, 0, PixelFormat, PixelType, IntPtr.Zero);
            GL.TexParameteri(TextureTarget.Texture2d, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameteri(TextureTarget.Texture2d, TextureParameterName.TextureMagFilter, (int)magFilter);
            GL.TexParameteri(TextureTarget.Texture2d, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameteri(TextureTarget.Texture2d, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            // Unbinding leaves no texture bound on the caller's unit after setup.
            GL.BindTexture(TextureTarget.Texture2d, TextureHandle.Zero);
            Size = new Size(size.Width, size.Height);
            Handle = handle;
        }

        if (frameBufferHandle == FramebufferHandle.Zero)
            frameBufferHandle = GL.GenFramebuffer();

        // Bind performs the attachment, so this check also confirms that a newly allocated or
        // resized texture is attached.
        BindAndCheckFramebufferStatus(FramebufferTarget.Framebuffer);
        Unbind();
        GLErrors.Check(ErrorCode.NoError);
    }

    public void BindAndCheckFramebufferStatus(FramebufferTarget target = FramebufferTarget.Framebuffer)
    {
        Bind(target);
        FramebufferStatus status = GL.CheckFramebufferStatus(target);
        if (status != FramebufferStatus.FramebufferComplete)
            throw new RenderException($"Framebuffer is not complete: {status}");
    }

    public void Bind(FramebufferTarget framebufferTarget = FramebufferTarget.Framebuffer)
    {
        boundTarget = framebufferTarget;
        GL.BindFramebuffer(framebufferTarget, frameBufferHandle);
        GL.FramebufferTexture2D(framebufferTarget, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2d, Handle, 0);
    }

    public void Unbind()
    {
        GL.BindFramebuffer(boundTarget, FramebufferHandle.Zero);
    }

    public void RenderToTexture(Action render)
    {
        Bind(FramebufferTarget.Framebuffer);
        GL.BindFramebuffer(FramebufferTarget.Framebuffer, frameBufferHandle);
        GL.Viewport(0, 0, Size.Width, Size.Height);
        GL.Clear(ClearBufferMask.ColorBufferBit);
        render?.Invoke();
        Unbind();
    }

    /// <summary>
    /// The framebuffer is unbound before deletion, and the texture is released by the base class.
    /// </summary>
    public override void Dispose()
    {
        if (frameBufferHandle != FramebufferHandle.Zero)
        {
            Unbind();
            GL.DeleteFramebuffer(ref frameBufferHandle);
        }

        base.Dispose();
    }
}
