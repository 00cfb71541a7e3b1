// Stand-in for OpenTK 4 (OpenTK.Graphics.OpenGL): the GL enums and the members that the code uses,
// with the values of the OpenGL specification.
namespace OpenTK.Graphics.OpenGL
{
    /// <summary>
    /// Each enum holds only the few members the code uses, where OpenTK's enums hold many more, so
    /// a member that is missing here fails to compile.
    /// </summary>
    public enum TextureTarget { Texture2D = 0x0DE1, Texture2d = 0x0DE1 }
    public enum InternalFormat { Rgba = 0x1908, Rgba8 = 0x8058, R32f = 0x822E }
    public enum PixelFormat { Red = 0x1903, Rgba = 0x1908, Bgra = 0x80E1 }
    public enum PixelType { UnsignedByte = 0x1401, Float = 0x1406 }
    public enum TextureMagFilter { Nearest = 0x2600, Linear = 0x2601 }
    public enum TextureMinFilter { Nearest = 0x2600, Linear = 0x2601 }
    public enum TextureParameterName { TextureMagFilter = 0x2800, TextureMinFilter = 0x2801, TextureWrapS = 0x2802, TextureWrapT = 0x2803 }
    public enum TextureWrapMode { ClampToEdge = 0x812F }
    public enum FramebufferTarget { DrawFramebuffer = 0x8CA9, Framebuffer = 0x8D40 }
    public enum FramebufferAttachment { ColorAttachment0 = 0x8CE0 }
    public enum FramebufferStatus { FramebufferComplete = 0x8CD5 }
    [System.Flags] public enum ClearBufferMask { ColorBufferBit = 0x4000 }
    public enum BlitFramebufferFilter { Nearest = 0x2600 }
    public enum BufferTargetARB { ArrayBuffer = 0x8892, ElementArrayBuffer = 0x8893, AtomicCounterBuffer = 0x92C0 }
    public enum BufferUsageARB { StaticDraw = 0x88E4, DynamicDraw = 0x88E8 }
    public enum BufferAccessARB { ReadOnly = 0x88B8 }
    public enum VertexAttribPointerType { Float = 0x1406 }
    public enum GetPName { MaxTextureSize = 0x0D33 }
    public enum TextureUnit { Texture0 = 0x84C0, Texture1 = 0x84C1, Texture4 = 0x84C4 }
    [System.Flags] public enum MemoryBarrierMask { ShaderStorageBarrierBit = 0x2000 }
    public enum ErrorCode { NoError = 0 }
    public enum PrimitiveType { Triangles = 0x0004, TriangleFan = 0x0006 }
    public enum DrawElementsType { UnsignedInt = 0x1405 }
    public enum ShaderType { FragmentShader = 0x8B30, VertexShader = 0x8B31, GeometryShader = 0x8DD9, ComputeShader = 0x91B9 }
    public enum ShaderParameterName { CompileStatus = 0x8B81 }
    public enum ProgramPropertyARB { LinkStatus = 0x8B82 }
    public enum PixelStoreParameter { PackRowLength = 0x0D02, PackSkipRows = 0x0D03, PackAlignment = 0x0D05 }
}
