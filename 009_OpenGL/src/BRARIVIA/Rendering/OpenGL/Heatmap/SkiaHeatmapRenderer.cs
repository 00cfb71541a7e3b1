/*
 * Accepts order-book levels per bar, packs them into GPU textures, and draws them as a colored
 * heatmap. AddBar and AddOrUpdateLevel only enqueue work. ProcessRequests drains the queue for up
 * to 50 ms, merges updates for the same bar with the levels last stored for that bar (fifo), and
 * writes the result into VolumeTexture chunks that each cover 128 bars by 128 price steps.
 * PrepareColorAlphaBuffer runs a compute shader over the volume texture to read back minimum,
 * maximum and average volume, which become animated targets. Draw then renders a full-screen quad
 * that samples that texture and ColorTexture. LoadShaders must have run before either of these two
 * methods, and all GL work needs a current context.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.OpenGL.Components;
using BRARIVIA.Rendering.OpenGL.Extensions;
using BRARIVIA.Rendering.OpenGL.VolumeMap;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Mathematics;
using SkiaSharp;
using Utils.Common.Extensions;
using Utils.Common.Logging;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace BRARIVIA.Rendering.OpenGL.Heatmap;

public partial class SkiaHeatmapRenderer : Renderers.IRenderer, IDisposable
{
    #region Debugger Hility

    public decimal LowPrice { get; set; }
    public decimal HighPrice { get; set; }
    public int StartBar { get; set; }
    public int EndBar { get; set; }
    public int HighestBar { get; set; }
    /// <summary>
    /// Only EnsureBarsSplit moves this, raising it to the bar before which chunks were dropped.
    /// </summary>
    public int LowestBar { get; private set; }
    public decimal LowestPrice { get; set; }
    /// <summary>
    /// Only ever raised, through SetHighestPrice, while levels are written into chunks.
    /// </summary>
    public decimal HighestPrice { get; private set; }
    /// <summary>
    /// Fixed at construction and always positive; it is the height of one texel row, so a price
    /// maps to row price / PriceStep.
    /// </summary>
    public decimal PriceStep { get; }

    /// <summary>
    /// Raw bound from the last PrepareColorAlphaBuffer read-back, not the animated value that Draw
    /// sends to the shader.
    /// </summary>
    public float VisibleMinVolume => this.visualMinVolume;

    public float VisibleMaxVolume => this.visualMaxVolume;

    /// <summary>
    /// The getter reads only the minimum animation, and the setter writes both animations, so they
    /// ease at the same speed.
    /// </summary>
    public TimeSpan TransitionSpeed
    {
        get => volumeMinimumAnimation.AnimationTime;
        set
        {
            volumeMinimumAnimation.AnimationTime =
                value;
            volumeMaximumAnimation.AnimationTime =
                value;
        }
    }
    /// <summary>
    /// Sent unchanged to the color shader as the upper cut-off uniform on every Draw.
    /// </summary>
    public float UpperCutOff { get; set; }

    public float LowerCutOff { get; set; }

    /// <summary>
    /// A null step is sent as 0 in Draw.
    /// </summary>
    public int? ColorStep { get; set; }

    #region Debugger Hility

    /// <summary>
    /// Only forwarded as the "split" uniform; whether Draw renders at all depends on the private
    /// useSplit flag instead.
    /// </summary>
    public bool SplitMode { get; set; }


    /// <summary>
    /// A null value is sent to the shader as 0.
    /// </summary>
    public float? FixedMaxVolume { get; set; }

    /// <summary>
    /// Draw requires this and binds it to texture unit 1. Dispose only clears the reference and
    /// does not dispose the texture.
    /// </summary>
    public Texture? ColorTexture { get; set; }

    public bool InfiniteDomMode { get; set; }
    /// <summary>
    /// Only whether this is null is read here. It selects the blurred or the plain offscreen
    /// texture, and Draw and PrepareColorAlphaBuffer make the same choice so they read the same
    /// data.
    /// </summary>
    public float? VerticalBlurValue { get; set; }

    public bool DisplayLevelSplitter { get; set; } = false;

    public bool UsePowerScale { get; set; } = false;
    /// <summary>
    /// Exponent base sent to the shader together with UsePowerScale; it defaults to e.
    /// </summary>
    public float PowBase { get; set; } = MathF.E;

    /// <summary>
    /// Set by PrepareColorAlphaBuffer from the counters that the compute shader returns.
    /// </summary>
    public float? AverageVolume { get; private set; }


    public Color MaxVolumeFilterColor { get; set; } = Color.Red;

    /// <summary>
    /// A null value is sent as 0 alongside MaxVolumeFilterColor.
    /// </summary>
    public float? MaxVolumeFilterValue { get; set; }

    #endregion

    public SkiaHeatmapRenderer(decimal priceStep)
    {
        // A zero or negative step would make every price-to-row division meaningless or divide by
        // zero, so it is rejected up front.
        if (priceStep <= 0)
            throw new ArgumentOutOfRangeException(nameof(priceStep));
        PriceStep = priceStep;
    }

    public void EnsureShadersLoaded()
    {
        // If any one of the three programs is missing, all of them are rebuilt, because
        // LoadShaders recreates every program and the quad geometry together.
        if (heatmapColorShaderProgram == null || volumeShaderProgram == null || averageVolumeShaderProgram == null)
            LoadShaders();
    }
    #endregion



    /// <summary>
    /// Keyed by chunk coordinate (bar / 128, floor(price / PriceStep / 128)), as computed by
    /// GetChunk.
    /// </summary>
    private readonly ConcurrentDictionary<Point, VolumeTexture> mapFragments = new();
    /// <summary>
    /// Each entry carries either a full levels array or a single level, never both; ProcessRequests
    /// tells them apart by which one is null.
    /// </summary>
    private readonly ConcurrentQueue<(int bar, HeatmapLevel[]? levels, HeatmapLevel? level, HeatmapMergeMode mode)> queue = new();

    /// <summary>
    /// Stopwatch timestamp of the previous Draw. It is zero before the first call, so the first
    /// elapsed time is measured from timestamp zero.
    /// </summary>
    private long lastTicks;

    /// <summary>
    /// Single-channel 32-bit float textures with nearest magnification, so volumes are sampled
    /// without interpolation between cells.
    /// </summary>
    private readonly OffscreenTexture averageVolumeFramebufferColor = new(InternalFormat.R32f, PixelFormat.Red, PixelType.Float, TextureMagFilter.Nearest);
    private readonly OffscreenTexture averageVolumeFramebufferColorBlurred = new(InternalFormat.R32f, PixelFormat.Red, PixelType.Float, TextureMagFilter.Nearest);
    private readonly VolumeTextureFiller volumeTextureFiller = new();
    /// <summary>
    /// Last processed bar and its merged levels. ProcessRequests merges same-bar updates into it
    /// and rejects any bar older than it.
    /// </summary>
    private BarAndLevels fifo;

    /// <summary>
    /// These ease the shader's volume bounds toward the values read back in PrepareColorAlphaBuffer
    /// instead of jumping to them.
    /// </summary>
    private readonly Animation volumeMinimumAnimation = new();
    private readonly Animation volumeMaximumAnimation = new();

    private Shader heatmapColorShaderProgram;

    private BufferHandle heatmapDataBufferHandle, volumeBoundsBufferHandle;

    private Shader averageVolumeShaderProgram;

    private VertexArrayHandle heatmapVertexArrayHandle;

    private BufferHandle heatmapVertexBufferHandle;
    /// <summary>
    /// Set by ResizeViewport and sent as the "viewport" uniform. The emptiness check in Draw reads
    /// the separate viewport field instead.
    /// </summary>
    private Vector2i heatmapViewportSize = new Vector2i(0, 0);

    /// <summary>
    /// Created lazily by Copy on first use and deleted in Dispose.
    /// </summary>
    private FramebufferHandle tempFramebuffer;

    private float visualMinVolume, visualMaxVolume;

    /// <summary>
    /// IsViewportEmpty reads this; when either dimension is not positive, Draw stops right after
    /// updating the animations.
    /// </summary>
    private Size viewport = Size.Empty;

    /// <summary>
    /// When false, Draw only clears the color buffer and draws nothing.
    /// </summary>
    private bool useSplit;

    /// <summary>
    /// Builds the volume-filler shaders, both render programs, the compute program (its path is
    /// passed as the fourth argument), and a quad VAO shared by the draw calls. It throws once
    /// disposed.
    /// </summary>
    public void LoadShaders()
    {
        if (disposed)
            throw new ObjectDisposedException(nameof(SkiaHeatmapRenderer));


        this.volumeTextureFiller.LoadShaders();

        // Compile shader

        // Render

        heatmapColorShaderProgram = new Shader(
           "Assets/Heatmap/Mesh.vert",
           "Assets/Heatmap/HeatmapColor.frag", null, null);

        // Compute

        averageVolumeShaderProgram = new Shader(null, null, null, "Assets/Heatmap/AverageVolumeBlur.frag");

        // Compile shader
        volumeShaderProgram = new Shader(
            "Assets/Heatmap/Mesh.vert",
            "Assets/Heatmap/VolumeTexture.frag", null, null);

        // Create new vertex array
        heatmapVertexArrayHandle = GL.GenVertexArray();

        heatmapVertexBufferHandle = GL.GenBuffer();

        // Four corners of the full clip-space square, each with x, y, z followed by u, v, so the
        // stride is 5 floats.
        var vertices =
            new[]
            {
                -1f, 1f, 0.0f, /**/ 0.0f, 1.0f,
                1f, 1f, 0.0f, /**/ 1.0f, 1.0f,
                1f, -1f, 0.0f, /**/ 1.0f, 0.0f,
                -1f, -1f, 0.0f, /**/ 0.0f, 0.0f,
            };
        // Two triangles, 0-1-2 and 0-2-3, cover the square; Draw issues exactly these 6 indices.
        var indices = new uint[] { 0, 1, 2, 0, 2, 3 };

        GL.BindVertexArray(heatmapVertexArrayHandle);

        // First (position) vertex pointer
        GL.BindBuffer(BufferTargetARB.ArrayBuffer, heatmapVertexBufferHandle);
        GL.BufferData(BufferTargetARB.ArrayBuffer, vertices, BufferUsageARB.StaticDraw);

        // Position
        GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 5 * sizeof(float), 0);
        // Attribute 0 is the position: 3 floats at byte offset 0.
        GL.EnableVertexAttribArray(0);

        // Texture
        var textureLocation = (uint)heatmapColorShaderProgram.GetAttribLocation("aTexture1");
        // The texture-coordinate location comes from the color program and starts 3 floats (12
        // bytes) into each vertex.
        GL.EnableVertexAttribArray(textureLocation);
        GL.VertexAttribPointer(textureLocation, 2, VertexAttribPointerType.Float, false, 5 * sizeof(float),
            (3 * sizeof(float)));

        // Index element buffer pointer
        heatmapDataBufferHandle = GL.GenBuffer();
        // The element buffer is bound while the VAO is bound, so the VAO records it and Draw needs
        // only to bind the VAO.
        GL.BindBuffer(BufferTargetARB.ElementArrayBuffer, heatmapDataBufferHandle);
        GL.BufferData(BufferTargetARB.ElementArrayBuffer, indices, BufferUsageARB.StaticDraw);

        // Unbinding keeps later buffer binds elsewhere from changing this VAO's state.
        GL.BindVertexArray(VertexArrayHandle.Zero);

        // Replaces the 2048 default with the driver's real limit.
        GL.GetInteger(GetPName.MaxTextureSize, ref this.maxTextureSize);
    }

    public void ResizeViewport(Vector2i size)
    {
        heatmapViewportSize = size;
    }

    /// <summary>
    /// Copies a rectangle from the framebuffer currently bound for reading into dest, pixel for
    /// pixel when src and pos have the same size. A zero-sized source or destination returns before
    /// any GL state is touched.
    /// </summary>
    private void Copy(VolumeTexture dest, Rectangle src, Rectangle pos)
    {
        if (src.Width == 0 || src.Height == 0 || pos.Width == 0 || pos.Height == 0)
            return;

        // Check if we have created a temporary framebuffer
        if (this.tempFramebuffer == FramebufferHandle.Zero)
        {
            // The framebuffer is generated only once. An incomplete status is logged, not thrown.
            this.tempFramebuffer = GL.GenFramebuffer();

            // Check completion status
            var framebufferStatus = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);

            if (framebufferStatus != FramebufferStatus.FramebufferComplete)
                LoggerHelper.LogError(this, $"Blit write framebuffer incomplete, status={framebufferStatus}", Array.Empty<object>());
        }

        GL.BindFramebuffer(FramebufferTarget.DrawFramebuffer, this.tempFramebuffer);
        // The destination texture, mip level 0, becomes color attachment 0 of the draw
        // framebuffer, so the blit writes into it.
        GL.FramebufferTexture2D(FramebufferTarget.DrawFramebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2D, dest.Handle, 0);

        // Source attributes
        var srcX0 = src.X;
        var srcY0 = src.Y;
        // Right and Bottom are X + Width and Y + Height, the exclusive ends that BlitFramebuffer
        // expects.
        var srcX1 = src.Right;
        var srcY1 = src.Bottom;

        // Destination attributes
        var dstX0 = pos.X;
        var dstY0 = pos.Y;
        var dstX1 = pos.Right;
        // The scissor box matches the destination and applies only while scissor testing is
        // enabled. The blit copies the color buffer only, with nearest filtering, so volume values
        // are not blended.
        var dstY1 = pos.Bottom;

        // Apply scissor
        GL.Scissor(dstX0, dstY0, pos.Width, pos.Height);

        // Blit
        GL.BlitFramebuffer(
            srcX0, srcY0, srcX1, srcY1,
            dstX0, dstY0, dstX1, dstY1,
            ClearBufferMask.ColorBufferBit, BlitFramebufferFilter.Nearest);
    }

    /// <summary>
    /// Finds the visible minimum, maximum and average volume on the GPU and reads them back on the
    /// CPU. It throws if the compute program was not loaded, and it needs the chosen volume texture
    /// to be filled already.
    /// </summary>
    private unsafe void PrepareColorAlphaBuffer()
    {
        if (averageVolumeShaderProgram == null)
            throw new InvalidOperationException("Expected shader program to be loaded.");

        if (volumeBoundsBufferHandle == BufferHandle.Zero)
            volumeBoundsBufferHandle = GL.GenBuffer();

        // Four ints shared with the shader as atomic counters: minimum and maximum as float bit
        // patterns, then a sum and a count. The extremes start as sentinels so that any written
        // value replaces them.
        var min = BitConverter.SingleToInt32Bits(Single.MaxValue);
        var max = BitConverter.SingleToInt32Bits(Single.MinValue);

        var data = new[] { min, max, 0, 0 };

        GL.BindBuffer(BufferTargetARB.AtomicCounterBuffer, volumeBoundsBufferHandle);
        GL.BufferData(BufferTargetARB.AtomicCounterBuffer, data, BufferUsageARB.DynamicDraw);

        averageVolumeShaderProgram.Use();

        // Must pick the same texture as Draw does, so the bounds match what is displayed.
        var framebuffer = VerticalBlurValue == null ? this.averageVolumeFramebufferColor : this.averageVolumeFramebufferColorBlurred;

        GL.ActiveTexture(TextureUnit.Texture0);
        framebuffer.Use();

        // The texture is bound to image unit 0 as read-only R32f, and the counters to atomic
        // binding point 1.
        GL.BindImageTexture(0, framebuffer.Handle, 0, false, 0,
            BufferAccessARB.ReadOnly, InternalFormat.R32f);
        GL.BindBufferBase(BufferTargetARB.AtomicCounterBuffer, 1, volumeBoundsBufferHandle);

        // One work group per 16×16 tile, rounded up. For example, a 1000×600 texture gives 63 × 38
        // groups.
        GL.DispatchCompute(
            (uint)MathF.Ceiling(framebuffer.Size.Width / 16f),
            (uint)MathF.Ceiling(framebuffer.Size.Height / 16f),
            1);

        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        GL.BindBuffer(
            BufferTargetARB.AtomicCounterBuffer,
            volumeBoundsBufferHandle);

        // If mapping fails, the results stay all zero and both bounds become 0.
        var ptr = new IntPtr(GL.MapBuffer(
            BufferTargetARB.AtomicCounterBuffer,
            BufferAccessARB.ReadOnly));

        var resultData = new[] { 0, 0, 0, 0 };
        if (ptr != IntPtr.Zero)
            Marshal.Copy(ptr, resultData, 0, 4);

        GL.UnmapBuffer(BufferTargetARB.AtomicCounterBuffer);
        GL.BindBuffer(BufferTargetARB.AtomicCounterBuffer, BufferHandle.Zero);

        averageVolumeShaderProgram.StopUse();
        framebuffer.StopUse();

        // The int counters are turned back into floats by reinterpreting their bits, mirroring the
        // conversion used to seed them.
        this.visualMinVolume = BitConverter.Int32BitsToSingle(resultData[0]);
        this.visualMaxVolume = BitConverter.Int32BitsToSingle(resultData[1]);

        // A sentinel that is still unchanged means nothing was written, and it is reported as 0.
        if (this.visualMinVolume == Single.MaxValue)
            this.visualMinVolume = 0;

        if (this.visualMaxVolume == Single.MinValue)
            this.visualMaxVolume = 0;

        // Only the animation targets change here; Draw advances the animations and uses their
        // current values.
        this.volumeMinimumAnimation.AnimateTo(this.visualMinVolume);
        this.volumeMaximumAnimation.AnimateTo(this.visualMaxVolume);

        // Sum and count come back as ints. With sum 5000 and count 25, the average is 5000 / 10 /
        // 25 = 20. With count 0 the float division yields infinity or NaN rather than throwing.
        var visualAvgVolumeSum = resultData[2];
        var visualAvgVolumeCount = resultData[3];

        SetAverageVolume((visualAvgVolumeSum / 10f / visualAvgVolumeCount));

        GLHelper.CheckError(ErrorCode.NoError);
    }

    /// <summary>
    /// Renders the heatmap quad into the currently bound framebuffer. It throws without
    /// ColorTexture, without the color program, or after disposal.
    /// </summary>
    public void Draw()
    {
        if (this.ColorTexture == null)
            throw new InvalidOperationException("Expected HeatmapColorStep to be loaded.");

        if (heatmapColorShaderProgram == null)
            throw new InvalidOperationException("Expected shader program to be loaded.");

        if (disposed) throw new ObjectDisposedException(nameof(SkiaHeatmapRenderer));

        // The animations advance on every call, even when the method returns early below, so the
        // bounds keep easing while nothing is shown.
        var elapsedTime = Stopwatch.GetElapsedTime(this.lastTicks);
        volumeMinimumAnimation.Update((float)elapsedTime.TotalSeconds);
        volumeMaximumAnimation.Update((float)elapsedTime.TotalSeconds);
        this.lastTicks = Stopwatch.GetTimestamp();

        if (this.IsViewportEmpty())
            return;

        // With split rendering off, the current color buffer is cleared and no quad is drawn.
        if (!useSplit)
        {
            GL.Clear(ClearBufferMask.ColorBufferBit);
            return;
        }

        heatmapColorShaderProgram.Use();

        heatmapColorShaderProgram.SetUniform("viewport", heatmapViewportSize);

        // The animated bounds are sent, not the raw values from the last read-back.
        heatmapColorShaderProgram.SetUniform("volumeMinimum", volumeMinimumAnimation.Value);
        heatmapColorShaderProgram.SetUniform("volumeMaximum", volumeMaximumAnimation.Value);

        heatmapColorShaderProgram.SetUniform("upperCutoff", this.UpperCutOff);
        heatmapColorShaderProgram.SetUniform("lowerCutoff", this.LowerCutOff);

        // Every optional setting falls back to 0 when it is null.
        heatmapColorShaderProgram.SetUniform("colorStep", ColorStep ?? 0);
        heatmapColorShaderProgram.SetUniform("fixedMaxVolume", FixedMaxVolume ?? 0f);
        heatmapColorShaderProgram.SetUniform("split", SplitMode);
        heatmapColorShaderProgram.SetUniform("showLevelSplitter", DisplayLevelSplitter);
        heatmapColorShaderProgram.SetUniform("usePowerScale", UsePowerScale);
        heatmapColorShaderProgram.SetUniform("powBase", PowBase);
        heatmapColorShaderProgram.SetUniform("averageVolume", AverageVolume ?? 0f);

        heatmapColorShaderProgram.SetUniform("filterColor", MaxVolumeFilterColor.ToVector4());
        heatmapColorShaderProgram.SetUniform("filterValue", MaxVolumeFilterValue ?? 0f);

        GL.ActiveTexture(TextureUnit.Texture0);
        // Unit 0 holds the volume data and unit 1 the color lookup; the sampler uniforms below are
        // set to these unit indices.
        var framebuffer = VerticalBlurValue != null ? this.averageVolumeFramebufferColorBlurred : this.averageVolumeFramebufferColor;
        framebuffer.Use();

        heatmapColorShaderProgram.SetUniform("volumeTexture", 0);

        GL.ActiveTexture(TextureUnit.Texture1);
        this.ColorTexture.Use();

        heatmapColorShaderProgram.SetUniform("colorTexture", 1);

        GL.BindVertexArray(heatmapVertexArrayHandle);
        // Draws the two indexed triangles recorded in the VAO by LoadShaders.
        GL.DrawElements(PrimitiveType.Triangles, 6, DrawElementsType.UnsignedInt, 0);
        GL.BindVertexArray(VertexArrayHandle.Zero);

        // ColorTexture is unbound while unit 1 is still active; the volume texture is then unbound
        // after switching back to unit 0.
        this.ColorTexture.StopUse();

        GL.ActiveTexture(TextureUnit.Texture0);
        framebuffer.StopUse();
        heatmapColorShaderProgram.StopUse();

        GLHelper.CheckError(ErrorCode.NoError);
    }

    #region IDisposable

    /// <summary>
    /// Releases chunk textures, pending requests, programs, offscreen textures, the filler and
    /// every GL handle that was created. A second call returns at once, and a current GL context is
    /// needed.
    /// </summary>
    public void Dispose()
    {
        if (this.disposed)
            return;

        // Each chunk texture is disposed before the map is cleared, so none is left only reachable
        // through the GL.
        foreach ((Point key, VolumeTexture volume) in this.mapFragments)
            volume.Dispose();

        this.mapFragments.Clear();
        this.queue.Clear();

        heatmapColorShaderProgram?.Dispose();
        averageVolumeShaderProgram?.Dispose();
        volumeShaderProgram?.Dispose();

        this.averageVolumeFramebufferColor.Dispose();
        this.averageVolumeFramebufferColorBlurred.Dispose();

        this.ColorTexture = null;

        this.volumeTextureFiller.Dispose();

        // Each handle is deleted only if it was created; LoadShaders and Copy create them lazily.
        if (this.volumeBoundsBufferHandle != BufferHandle.Zero)
            GL.DeleteBuffer(ref this.volumeBoundsBufferHandle);

        if (this.heatmapDataBufferHandle != BufferHandle.Zero)
            GL.DeleteBuffer(ref this.heatmapDataBufferHandle);

        if (this.heatmapVertexBufferHandle != BufferHandle.Zero)
            GL.DeleteBuffer(ref this.heatmapVertexBufferHandle);

        if (this.tempFramebuffer != FramebufferHandle.Zero)
            GL.DeleteFramebuffer(ref this.tempFramebuffer);

        if (this.heatmapVertexArrayHandle != VertexArrayHandle.Zero)
            GL.DeleteVertexArray(ref this.heatmapVertexArrayHandle);

        // Set last; LoadShaders and Draw check this flag and throw afterwards.
        this.disposed = true;
    }

    #endregion





    /// <summary>
    /// Only enqueues; the GPU textures change when ProcessRequests runs. An empty array still
    /// raises HighestBar but is not queued, and a null array throws.
    /// </summary>
    public void AddBar(int bar, HeatmapLevel[] levels, HeatmapMergeMode mergeMode)
    {
        if (levels == null)
            throw new ArgumentNullException(nameof(levels));

        HighestBar = Math.Max(bar, HighestBar);

        if (levels.Length > 0)
            this.queue.Enqueue((bar, levels, null, mergeMode));
    }

    /// <summary>
    /// Queues a single price level. ProcessRequests may combine it with the single-level updates
    /// for the same bar that follow it in the queue.
    /// </summary>
    public void AddOrUpdateLevel(int bar, HeatmapLevel level, HeatmapMergeMode mergeMode)
    {
        HighestBar = Math.Max(bar, HighestBar);

        this.queue.Enqueue((bar, null, level, mergeMode));
    }

    #region

    /// <summary>
    ///     The bar before which all stored bars are to be removed.
    /// </summary>
    private int? hideAllBarUntil;

    /// <summary>
    /// Only records the request; EnsureBarsSplit applies it later by dropping whole chunks.
    /// </summary>
    public void RemoveAllBarsUntil(int bar)
    {
        this.hideAllBarUntil = bar;
    }

    private bool IsViewportEmpty()
    {
        // True when either dimension is zero or negative.
        return viewport.Width <= 0 || !(viewport.Height > 0);
    }

    /// <summary>
    /// Applies a pending RemoveAllBarsUntil. Nothing happens if no request is pending, and the
    /// request is dropped if LowestBar is already at or past it.
    /// </summary>
    private void EnsureBarsSplit()
    {
        if (this.hideAllBarUntil == null)
            return;

        var hideUntil = this.hideAllBarUntil.Value;

        if (LowestBar >= hideUntil)
        {
            this.hideAllBarUntil = null;
            return;
        }

        // Only whole chunks are removed. For hideUntil 300, chunkToRemove is 2, so chunks 0 and 1
        // (bars 0–255) go, while bars 256–299 stay in chunk 2 even though LowestBar becomes 300.
        var chunkToRemove = hideUntil / 128;
        // ConcurrentDictionary allows removal during enumeration, and TryRemove makes sure each
        // texture is disposed once.
        foreach ((Point chunk, VolumeTexture volume) in this.mapFragments)
        {
            if (chunk.X < chunkToRemove && this.mapFragments.TryRemove(chunk, out VolumeTexture? volumeTexture))
                volumeTexture.Dispose();
        }
        

        LowestBar = hideUntil;
        this.hideAllBarUntil = null;
    }

    /// <summary>
    /// Drains queued bar updates into the chunk textures. The 50 ms budget is checked before each
    /// dequeue, so one item can run past it. Bars must arrive in non-decreasing order; an older bar
    /// throws.
    /// </summary>
    private void ProcessRequests()
    {
        var start = Stopwatch.GetTimestamp();
        while (Stopwatch.GetElapsedTime(start).TotalMilliseconds < 50 && this.queue.TryDequeue(out var top))
        {
            (int bar, HeatmapLevel[]? arrivingLevels, HeatmapLevel? arrivingsLevel, HeatmapMergeMode mergeMode) = top;

            // fifo starts with Bar 0, so a negative first bar throws here, while a first bar of 0
            // takes the same-bar path below with empty stored levels.
            if (this.fifo.Bar > bar)
                throw new InvalidOperationException($"Already process something greater {this.fifo.Bar} > {bar}");

            Memory<HeatmapLevel> mergedLevels = Memory<HeatmapLevel>.Empty;

            if (this.fifo.Bar == bar)
            {
                // Single-level path: consecutive queued single levels for the same bar are folded
                // into one price-keyed dictionary. Folding stops at the first item for another bar
                // or the first full array.
                if (arrivingLevels == null)
                {
                    var arrivingLevelsDict = new Dictionary<decimal, HeatmapLevel> { { arrivingsLevel!.Value.Price, arrivingsLevel.Value } };

                    while (this.queue.TryPeek(out var levelItem) && levelItem.bar == bar && (levelItem.level != null))
                    {
                        var level = levelItem.level.Value;
                        switch (levelItem.mode)
                        {
                            case HeatmapMergeMode.MergeVolume:
                                // Under MergeVolume, a new price is added. A stored same-side
                                // level with larger volume is kept, and otherwise the newer level
                                // replaces it.
                                if (!arrivingLevelsDict.TryGetValue(level.Price, out HeatmapLevel stored))
                                {
                                    arrivingLevelsDict.Add(level.Price, level);
                                }
                                else
                                {
                                    // This break leaves only the switch, not the while loop, so
                                    // the peeked item is still dequeued below.
                                    if (stored.IsAsk == level.IsAsk && stored.Volume > level.Volume)
                                        break;

                                    arrivingLevelsDict[level.Price] = level;
                                }

                                break;
                            case HeatmapMergeMode.OverrideVolume:
                                arrivingLevelsDict[level.Price] = level;
                                break;
                            case HeatmapMergeMode.None:
                                // This throws before the TryDequeue below, so the item stays at
                                // the head of the queue.
                                throw new NotSupportedException("Not supported");
                        }

                        this.queue.TryDequeue(out _);
                    }

                    // Sorted by descending price, the order that MathSupport and AddToMapFragments
                    // expect.
                    mergedLevels = arrivingLevelsDict.Values.OrderByDescending(x => x.Price).ToArray();

                    Memory<HeatmapLevel> lastStored = this.fifo.Levels;

                    // The folded levels are merged with the stored ones here, and then merged
                    // again by the switch below.
                    mergedLevels = MathSupport(lastStored.Span, mergedLevels.Span,
                        mergeMode == HeatmapMergeMode.MergeVolume);
                }
                else
                {
                    mergedLevels = arrivingLevels;
                }

                // None replaces the stored levels with the incoming ones. OverrideVolume lets the
                // incoming level win at equal prices. MergeVolume keeps the stored level unless
                // the incoming one is on the same side with higher volume.
                var merge = mergeMode switch
                {
                    HeatmapMergeMode.None => mergedLevels,
                    HeatmapMergeMode.OverrideVolume => MathSupport(this.fifo.Levels.Span, mergedLevels.Span, false),
                    HeatmapMergeMode.MergeVolume => MathSupport(this.fifo.Levels.Span, mergedLevels.Span, true),
                    _ => throw new ArgumentOutOfRangeException()
                };

                mergedLevels = merge;
                // Storing the merge means the next update for this bar merges with everything
                // received so far.
                this.fifo.Levels = merge;
            }

            // A newer bar starts a fresh fifo entry, holding either the full array or a
            // one-element array.
            if (this.fifo.Bar < bar)
            {
                this.fifo.Bar = bar;
                if (arrivingLevels == null && arrivingsLevel.HasValue)
                {
                    this.fifo.Levels = new[] { arrivingsLevel.Value };
                }
                else
                {
                    this.fifo.Levels = arrivingLevels;
                }

                mergedLevels = this.fifo.Levels;
            }

            // Set to the bar just processed, which can be lower than the maximum recorded by
            // AddBar while later items are still queued.
            HighestBar = bar;

            this.AddToMapFragments(bar, mergedLevels.Span);
        }
    }

    /// <summary>
    /// Splits levels (descending price) into runs that fall in the same chunk and writes each run
    /// into that chunk's texture at column bar % 128. With step 0.25, prices 32.25, 32.00 and 31.75
    /// map to chunk rows 1, 1 and 0, giving two runs.
    /// </summary>
    private void AddToMapFragments(int bar, Span<HeatmapLevel> levels)
    {
        if (levels.Length == 0)
            return;

        HeatmapLevel firstLevel = levels[0];
        // A level more than one whole price unit above the first level is rejected; with
        // descending input, none is above it.
        var priceLimit = firstLevel.Price + decimal.One;
        var chunk = this.GetChunk(bar, firstLevel.Price);

        var lastBreakpoint = 0;

        for (var i = 0; i < levels.Length; i++)
        {
            HeatmapLevel level = levels[i];

            if (level.Price > priceLimit)
                throw new InvalidDataException($"{level.Price} of stepSize {PriceStep}");

            // LowestPrice only moves down here. Because it starts at 0 unless set through its
            // public setter, only prices below its current value change it.
            if (LowestPrice > level.Price)
                LowestPrice = level.Price;

            if (HighestPrice < level.Price)
                this.SetHighestPrice(level.Price);

            HeatmapLevel? nextLevel = i + 1 < levels.Length ? levels[i + 1] : null;
            // A run ends at the last level or where the next level lies in a different chunk.
            Point? nextChunk = nextLevel != null ? this.GetChunk(bar, nextLevel.Value.Price) : null;

            if (nextChunk == null || nextChunk.Value != chunk)
            {
                Span<HeatmapLevel> arrCopy = levels.Slice(lastBreakpoint, i - lastBreakpoint + 1);
                // A chunk texture is created on first write through CreateVolume.
                VolumeTexture volume = this.mapFragments.GetOrAdd(chunk, this.CreateVolume);
                volume.AddBar(bar % 128, this.PriceStep, arrCopy);
                // At the last level the next chunk is null, so the default point is assigned just
                // as the loop ends.
                chunk = nextChunk.GetValueOrDefault();
                lastBreakpoint = i + 1;
            }
        }
    }
    #endregion


    #region Diagnostic display
    private bool disposed;
    private Shader? volumeShaderProgram;
    /// <summary>
    /// Default until LoadShaders queries the real GL limit.
    /// </summary>
    private int maxTextureSize = 2048;
    #endregion
    /// <summary>
    /// Size of a bar and price range in texels. For example, bars 10 to 74 and prices 100 to 110
    /// with step 0.25 give 64 × 40.
    /// </summary>
    private Size GetChunkedSize(int barMinimum, decimal priceMaximum, int barMaximum, decimal priceMinimum)
    {
        // Transform chunk coordinates into texture coordinates
        var height = (int)Math.Floor((priceMaximum - priceMinimum) / PriceStep);
        var width = barMaximum - barMinimum;

        return new Size(width, height);
    }

    /// <summary>
    /// Each chunk spans 128 bars and 128 price steps. Floor keeps prices just below a boundary in
    /// the lower chunk: with step 0.25, price 32.00 gives row 128 / 128 = 1, and 31.75 gives row 0.
    /// </summary>
    private Point GetChunk(int bar, decimal price)
    {
        // tcBar = 0 - 127, 128 - 255
        // tcPrice = 0 - 127, 128 - 255

        return new Point(bar / 128, (int)Math.Floor(price / PriceStep / 128));
    }

    /// <summary>
    /// Walks the chunks that cover the requested bar and price range. For each one it yields the
    /// chunk key, the rectangle inside that chunk, and where that rectangle lands in the combined
    /// output.
    /// </summary>
    private IEnumerable<(Point key, Rectangle src, Rectangle pos)> SplitIterator(int barMinimum, decimal priceMinimum,
        int barMaximum, decimal priceMaximum)
    {
        // Calculate the chunks
        for (int barStart = barMinimum, barStartTc = barMinimum / 128; barStart < barMaximum; barStartTc++)
        {
            // End of the current bar chunk. With barMinimum 100, the first chunk is 0 and ends at
            // 128, so it yields 28 columns at output x 0; the next chunk yields 128 columns at x
            // 28.
            var barEnd = (barStartTc + 1) * 128;

            // priceStartTc is declared in the same statement as priceStart, so it is a decimal
            // chunk row that starts at the floor of the minimum price's row / 128.
            for (decimal priceStart = priceMinimum, priceStartTc = (int)Math.Floor(priceMinimum / this.PriceStep / 128);
                 priceStart < priceMaximum; priceStartTc++)
            {
                // Price at the top edge of the current price chunk, which is where the next
                // chunk's range begins.
                var priceEnd = (priceStartTc + 1) * 128 * this.PriceStep;

                // Calculate the texture coordinate region
                var barMinimumTc = barStart - barStartTc * 128;
                // Row offset of priceStart inside its chunk. This is non-zero only for the first
                // price chunk, because later ones start exactly on a boundary.
                var priceMinimumTc = (int)Math.Floor(priceStart / this.PriceStep - priceStartTc * 128);
                var barMaximumTc = Math.Min(128, barEnd - barStart) + barMinimumTc;
                // Extent is capped at one chunk (128 rows) or the distance left to the chunk edge,
                // whichever is smaller.
                var priceMaximumTc = (int)(Math.Min(128 * this.PriceStep, priceEnd - priceStart) / this.PriceStep) +
                                     priceMinimumTc;

                // Source (from VolumeTexture)
                var src = new Rectangle(barMinimumTc, priceMinimumTc, barMaximumTc - barMinimumTc,
                    priceMaximumTc - priceMinimumTc);

                // Destination (in global ChunkedTexture (not on the current fragment texture))
                var pos = new Rectangle(barStart - barMinimum,
                    (int)((priceStart - priceMinimum) / this.PriceStep),
                    barMaximumTc - barMinimumTc,
                    priceMaximumTc - priceMinimumTc);
                var key = new Point(barStartTc, (int)priceStartTc);

                yield return (key, src, pos);

                // Steps to the next chunk boundary, not by a fixed 128 rows from priceMinimum, so
                // every later source rectangle starts at row 0.
                priceStart = priceEnd;
            }

            barStart = barEnd;
        }
    }



    /// <summary>
    /// fifo holds the default value until the first bar arrives: Bar 0 and empty Levels.
    /// </summary>
    public record struct BarAndLevels(int Bar, Memory<HeatmapLevel> Levels);


    #region MethodsHidden
    private void SetAverageVolume(float? value)
    {
        AverageVolume = value;
    }

    /// <summary>
    /// The key is not used; the signature just fits the GetOrAdd factory.
    /// </summary>
    private VolumeTexture CreateVolume(Point key)
    {
        return new VolumeTexture(this);
    }

    private void SetHighestPrice(decimal value)
    {
        HighestPrice = value;
    }

    /// <summary>
    /// Merges two lists sorted by descending price into a new array, as in the merge step of merge
    /// sort, and keeps one level per shared price. For example, prices [3, 2] and [2, 1] give [3,
    /// 2, 1]. The array is sized for both inputs, and the returned Memory is trimmed to the merged
    /// count.
    /// </summary>
    private Memory<HeatmapLevel> MathSupport(Span<HeatmapLevel> levels1, Span<HeatmapLevel> levels2, bool keepHigherVolume)
    {
        var index1 = 0;
        var index2 = 0;
        var mergedCount = 0;


        HeatmapLevel[] mergedArray = new HeatmapLevel[levels1.Length + levels2.Length];
        Span<HeatmapLevel> mergedLevels = mergedArray.AsSpan();

        while (index1 < levels1.Length && index2 < levels2.Length)
        {
            if (levels1[index1].Price == levels2[index2].Price)
            {
                if (keepHigherVolume)
                {
                    // When the sides differ, or volumes tie, the first list's level wins;
                    // otherwise the one with the higher volume wins.
                    if (levels1[index1].IsAsk != levels2[index2].IsAsk ||
                        levels1[index1].Volume >= levels2[index2].Volume)
                        mergedLevels[mergedCount++] = levels1[index1];
                    else
                        mergedLevels[mergedCount++] = levels2[index2];
                }
                else
                {
                    // Without keepHigherVolume, the second list always overrides at equal prices.
                    mergedLevels[mergedCount++] = levels2[index2];
                }

                index1++;
                index2++;
            }
            else if (levels1[index1].Price > levels2[index2].Price)
            {
                // The higher price goes first, which keeps the output in descending order.
                mergedLevels[mergedCount++] = levels1[index1++];
            }
            else
            {
                mergedLevels[mergedCount++] = levels2[index2++];
            }
        }

        // At most one of the two remainders is non-empty, because the loop ends as soon as either
        // list runs out.
        Span<HeatmapLevel> arrayRemainingElements = levels1.Slice(index1);
        arrayRemainingElements.CopyTo(mergedLevels.Slice(mergedCount));
        mergedCount += levels1.Length - index1;

        arrayRemainingElements = levels2.Slice(index2);
        arrayRemainingElements.CopyTo(mergedLevels.Slice(mergedCount));
        mergedCount += levels2.Length - index2;


        return new Memory<HeatmapLevel>(mergedArray, 0, mergedCount);
    }

    #endregion

}
