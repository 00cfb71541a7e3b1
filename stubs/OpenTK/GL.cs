// Stand-in for OpenTK 4 (OpenTK.Graphics.OpenGL.GL): only the entry points that the code calls.
// There is no GL driver behind it: object names are handed out from a counter, status queries
// report success, and the calls that would draw or upload do nothing, so the callers run up to
// the point where they would draw.
using System;
using System.Threading;
using OpenTK.Mathematics;

namespace OpenTK.Graphics.OpenGL
{
    public static unsafe class GL
    {
        /// <summary>
        /// Every Gen and Create call draws from this one counter, so buffers, textures, shaders and
        /// programs share a single sequence starting at 1, where a driver picks the names for each
        /// kind of object separately.
        /// </summary>
        private static int lastName;

        private static int NextName() => Interlocked.Increment(ref lastName);

        public static ErrorCode GetError() => ErrorCode.NoError;

        public static BufferHandle GenBuffer() => new BufferHandle(NextName());
        public static TextureHandle GenTexture() => new TextureHandle(NextName());
        public static FramebufferHandle GenFramebuffer() => new FramebufferHandle(NextName());
        public static VertexArrayHandle GenVertexArray() => new VertexArrayHandle(NextName());
        public static ProgramHandle CreateProgram() => new ProgramHandle(NextName());
        public static ShaderHandle CreateShader(ShaderType type) => new ShaderHandle(NextName());

        public static void DeleteBuffer(ref BufferHandle buffer) => buffer = BufferHandle.Zero;
        public static void DeleteFramebuffer(ref FramebufferHandle framebuffer) => framebuffer = FramebufferHandle.Zero;
        public static void DeleteVertexArray(ref VertexArrayHandle array) => array = VertexArrayHandle.Zero;
        public static void DeleteTexture(TextureHandle texture) { }
        public static void DeleteProgram(ProgramHandle program) { }
        public static void DeleteShader(ShaderHandle shader) { }

        public static void BindBuffer(BufferTargetARB target, BufferHandle buffer) { }
        public static void BindBufferBase(BufferTargetARB target, uint index, BufferHandle buffer) { }
        public static void BufferData<T>(BufferTargetARB target, T[] data, BufferUsageARB usage) where T : unmanaged { }
        /// <summary>
        /// Gives null, where a driver returns a pointer to the buffer's store and gives null only
        /// on failure.
        /// </summary>
        public static void* MapBuffer(BufferTargetARB target, BufferAccessARB access) => null;
        public static bool UnmapBuffer(BufferTargetARB target) => true;

        public static void BindVertexArray(VertexArrayHandle array) { }
        public static void VertexAttribPointer(uint index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset) { }
        public static void EnableVertexAttribArray(uint index) { }

        public static void BindFramebuffer(FramebufferTarget target, FramebufferHandle framebuffer) { }
        public static FramebufferStatus CheckFramebufferStatus(FramebufferTarget target) => FramebufferStatus.FramebufferComplete;
        public static void FramebufferTexture2D(FramebufferTarget target, FramebufferAttachment attachment, TextureTarget textarget, TextureHandle texture, int level) { }
        public static void BlitFramebuffer(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, ClearBufferMask mask, BlitFramebufferFilter filter) { }

        public static void ActiveTexture(TextureUnit texture) { }
        public static void BindTexture(TextureTarget target, TextureHandle texture) { }
        public static void BindImageTexture(uint unit, TextureHandle texture, int level, bool layered, int layer, BufferAccessARB access, InternalFormat format) { }
        public static void TexParameteri(TextureTarget target, TextureParameterName pname, int param) { }
        public static void TexImage2D(TextureTarget target, int level, InternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels) { }
        public static void TexImage2D<T>(TextureTarget target, int level, InternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels) where T : unmanaged { }
        public static void TexSubImage2D<T>(TextureTarget target, int level, int xoffset, int yoffset, int width, int height, PixelFormat format, PixelType type, ReadOnlySpan<T> pixels) where T : unmanaged { }
        public static void ClearTexImage<T>(TextureHandle texture, int level, PixelFormat format, PixelType type, ref T data) where T : unmanaged { }
        public static void PixelStorei(PixelStoreParameter pname, int param) { }

        /// <summary>
        /// Leaves data as the caller set it, where GL writes the queried value, such as the largest
        /// texture size.
        /// </summary>
        public static void GetInteger(GetPName pname, ref int data) { }
        public static void Viewport(int x, int y, int width, int height) { }
        public static void Scissor(int x, int y, int width, int height) { }
        public static void Clear(ClearBufferMask mask) { }
        public static void DrawElements(PrimitiveType mode, int count, DrawElementsType type, int offset) { }
        public static void DrawArrays(PrimitiveType mode, int first, int count) { }
        public static void DispatchCompute(uint numGroupsX, uint numGroupsY, uint numGroupsZ) { }
        public static void MemoryBarrier(MemoryBarrierMask barriers) { }

        public static void ShaderSource(ShaderHandle shader, string source) { }
        public static void CompileShader(ShaderHandle shader) { }
        /// <summary>
        /// 1 is GL_TRUE, so every shader compiles and every program links, each with an empty log.
        /// </summary>
        public static void GetShaderi(ShaderHandle shader, ShaderParameterName pname, out int param) => param = 1;
        public static void GetShaderInfoLog(ShaderHandle shader, out string info) => info = string.Empty;
        public static void AttachShader(ProgramHandle program, ShaderHandle shader) { }
        public static void DetachShader(ProgramHandle program, ShaderHandle shader) { }
        public static void LinkProgram(ProgramHandle program) { }
        public static void GetProgrami(ProgramHandle program, ProgramPropertyARB pname, out int param) => param = 1;
        public static void GetProgramInfoLog(ProgramHandle program, out string info) => info = string.Empty;
        public static void UseProgram(ProgramHandle program) { }
        /// <summary>
        /// GL gives -1 only for a name that is not active; here every name gets it.
        /// </summary>
        public static int GetAttribLocation(ProgramHandle program, string name) => -1;
        public static int GetUniformLocation(ProgramHandle program, string name) => -1;
        public static void Uniform1f(int location, float v0) { }
        public static void Uniform1i(int location, int v0) { }
        public static void Uniform2i(int location, in Vector2i value) { }
        public static void Uniform4f(int location, in Vector4 value) { }
        public static void UniformMatrix4f(int location, bool transpose, in Matrix4 value) { }
    }
}
