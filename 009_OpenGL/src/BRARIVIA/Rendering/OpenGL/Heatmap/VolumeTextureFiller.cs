/*
 * Turns a list of price levels into one column of signed volumes, uploads it into a volume
 * texture, and draws that texture over a full-screen quad. LoadShaders must run first: it creates
 * the shader, the quad's vertex array and buffer, and the VolumeTexture. UpdateSliceTexture and
 * RenderSliceTexture both depend on those objects, and Dispose releases them. Each level's slot in
 * the column is its price offset from lowPrice divided by priceStep. Asks are stored as negative
 * values, and other levels keep their sign.
 */
using System;
using System.Buffers;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.OpenGL.Components;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace BRARIVIA.Rendering.OpenGL.Heatmap;

public class VolumeTextureFiller
{
    public void LoadShaders()
    {
        _shader = new Shader("Shaders/VolumeTextureFiller/vertex-shader.glsl",
            "Shaders/VolumeTextureFiller/fragment-shader.glsl");

        // Vertices for full-screen quad in normalized device coordinates
        float[] vertices =
        {
            -1.0f, 1.0f, 0.0f, 0.0f, 1.0f,
            -1.0f, -1.0f, 0.0f, 0.0f, 0.0f,
            1.0f, -1.0f, 0.0f, 1.0f, 0.0f,
            1.0f, 1.0f, 0.0f, 1.0f, 1.0f
        };

        // Each vertex is five floats: an xyz position followed by a uv texture coordinate.
        _fullscreenQuadVao = GL.GenVertexArray();
        _fullscreenQuadVbo = GL.GenBuffer();

        GL.BindVertexArray(_fullscreenQuadVao);

        GL.BindBuffer(BufferTargetARB.ArrayBuffer, _fullscreenQuadVbo);
        GL.BufferData(BufferTargetARB.ArrayBuffer, vertices, BufferUsageARB.StaticDraw);
        // Attribute 0 is the position: 3 floats, a 20-byte stride and offset 0.
        GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 5 * sizeof(float), 0);
        GL.EnableVertexAttribArray(0);

        // Attribute 1 is the uv coordinate: 2 floats starting at byte 12 of each vertex.
        GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 5 * sizeof(float), 3 * sizeof(float));
        GL.EnableVertexAttribArray(1);

        // The attribute pointers have already stored this buffer in the vertex array, so unbinding
        // the buffer keeps the layout intact.
        GL.BindBuffer(BufferTargetARB.ArrayBuffer, BufferHandle.Zero);
        GL.BindVertexArray(VertexArrayHandle.Zero);

        _volumeTexture = new VolumeTexture();
    }

    /// <summary>
    /// The pool is static, so all instances share it, and Rent may return an array longer than
    /// requested.
    /// </summary>
    static ArrayPool<float> _pool = ArrayPool<float>.Create();
    public void UpdateSliceTexture(Span<HeatmapLevel> levels, decimal lowPrice, decimal highPrice,
        decimal priceStep)
    {
        // The division truncates: low 100, high 101.1 and step 0.25 give 4.4, so the depth is 4. A
        // zero step throws DivideByZeroException, and a negative depth makes Rent throw.
        var newDepth = (int)((highPrice - lowPrice) / priceStep);

        var data = _pool.Rent(newDepth);

        // The span limits writes to newDepth slots. Every array is returned with clearing, so
        // slots that no level fills stay 0.
        var span = new Span<float>(data, 0, newDepth);

        foreach (var level in levels)
        {
            // The loop stops at the first level below lowPrice, so it expects levels sorted by
            // descending price.
            if (level.Price < lowPrice) break;

            // highPrice is exclusive.
            if (level.Price >= highPrice) continue;

            // With low 100 and step 0.25, a price of 100.6 gives 2.4, which truncates to slot 2.
            var zIndex = (int)((level.Price - lowPrice) / priceStep);
            // A level in a partial top step past the truncated depth has no slot.
            if (zIndex >= newDepth) continue;
            var volume = level.IsAsk ? -level.Volume : level.Volume;

            // When two levels map to the same slot, the later one overwrites the earlier.
            span[zIndex] = (float)volume;
        }

        // The upload must happen before the array is returned, because the span points into the
        // rented array.
        _volumeTexture.UpdateSliceBar(span);

        _pool.Return(data, true);

        GLUtils.CheckError();
    }

    public void RenderSliceTexture(int startBarX)
    {
        // This throws if LoadShaders has not run.
        if (_shader is null) throw new InvalidOperationException("Shader is null.");

        _shader.Use();

        _shader.SetUniform("u_startBarX", startBarX);

        // Unit 4 must be active before the texture is bound, so the sampler uniform set to 4 reads
        // that texture.
        GL.ActiveTexture(TextureUnit.Texture4);
        _volumeTexture.Use();
        _shader.SetUniform("u_textureSampler", 4);

        GL.BindVertexArray(_fullscreenQuadVao);
        // Four vertices drawn as a triangle fan cover the quad with two triangles.
        GL.DrawArrays(PrimitiveType.TriangleFan, 0, 4);
        GL.BindVertexArray(VertexArrayHandle.Zero);

        GL.UseProgram(ProgramHandle.Zero);

        _volumeTexture.StopUse();
        GLUtils.CheckError();
    }

    public void Dispose()
    {
        _shader?.Dispose();

        // The handles are reset to Zero, so a second call skips the deletes.
        if (_fullscreenQuadVao != VertexArrayHandle.Zero) GL.DeleteVertexArray(ref _fullscreenQuadVao);

        _fullscreenQuadVao = VertexArrayHandle.Zero;

        if (_fullscreenQuadVbo != BufferHandle.Zero) GL.DeleteBuffer(ref _fullscreenQuadVbo);

        _fullscreenQuadVbo = BufferHandle.Zero;

        _volumeTexture.Dispose();
    }

    private Shader? _shader;
    private VertexArrayHandle _fullscreenQuadVao;
    private BufferHandle _fullscreenQuadVbo;
    /// <summary>
    /// Created in LoadShaders, filled by UpdateSliceTexture and bound by RenderSliceTexture.
    /// </summary>
    private VolumeTexture _volumeTexture;
}
