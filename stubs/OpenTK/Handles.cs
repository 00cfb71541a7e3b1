// Stand-in for OpenTK 4 (OpenTK.Graphics): the typed GL object names that the code uses.
namespace OpenTK.Graphics
{
    public readonly record struct BufferHandle(int Handle) { public static readonly BufferHandle Zero = default; }
    public readonly record struct TextureHandle(int Handle) { public static readonly TextureHandle Zero = default; }
    public readonly record struct FramebufferHandle(int Handle) { public static readonly FramebufferHandle Zero = default; }
    public readonly record struct VertexArrayHandle(int Handle) { public static readonly VertexArrayHandle Zero = default; }
    public readonly record struct ProgramHandle(int Handle) { public static readonly ProgramHandle Zero = default; }
    public readonly record struct ShaderHandle(int Handle) { public static readonly ShaderHandle Zero = default; }
}
