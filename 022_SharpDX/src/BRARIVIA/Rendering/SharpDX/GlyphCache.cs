using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.SharpDX;
using BRARIVIA.Rendering.Tools;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.WIC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Rectangle = System.Drawing.Rectangle;
using RenderTarget = SharpDX.Direct2D1.RenderTarget;

internal sealed partial class GlyphCache : IDisposable
{
	private SharpDX.Direct3D11.Device device;

	private Direct2DResourcesCache resourcesCache;

	private volatile int processing;

	private DirectWriteTextRenderer renderContext;

	private readonly object syncRoot = new object();

	/// <summary>
	/// Maps each key to its atlas. A new key first gets an empty placeholder, which the background
	/// worker later swaps for a finished atlas. All reads and writes hold syncRoot.
	/// </summary>
	private readonly Dictionary<TextCacheKey, GlyphAtlas> atlases = new Dictionary<TextCacheKey, GlyphAtlas>();

	/// <summary>
	/// Keys waiting for an atlas build. Only GetOrCreateEntry enqueues them, so each distinct key
	/// is queued at most once.
	/// </summary>
	private readonly ConcurrentQueue<TextCacheKey> pendingKeys = new ConcurrentQueue<TextCacheKey>();

	public GlyphCache()
	{
	}

	public DirectWriteTextRenderer GetRenderContext()
	{
		return renderContext;
	}

	public void SetRenderContext(DirectWriteTextRenderer renderer)
	{
		renderContext = renderer;
	}

	private void Release()
	{
		Dispose();
	}

	public void Dispose()
	{
		device?.Dispose();
		resourcesCache?.Dispose();
		GetRenderContext()?.Dispose();
	}

	/// <summary>
	/// Returns null until the atlas for this key has a texture. The first call for a key registers
	/// a placeholder, queues the key and starts a worker task. Later calls return null until the
	/// worker has swapped in the finished atlas, so callers must handle null and ask again on a
	/// later frame.
	/// </summary>
	public GlyphAtlas GetOrCreateEntry(TextCacheKey key)
	{
		GlyphAtlas atlas;
		lock (syncRoot)
		{
			if (!atlases.TryGetValue(key, out atlas))
			{
				atlas = new GlyphAtlas();
				pendingKeys.Enqueue(key);
				atlases.Add(key, atlas);
				Task.Run(ProcessQueue);
			}
		}
		if (atlas.AtlasTexture() != null)
		{
			return atlas;
		}
		return null;
	}

	private void ProcessQueue()
	{
		// The processing flag lets only one worker build atlases at a time. Extra tasks started by
		// GetOrCreateEntry exit here at once.
		if (Interlocked.CompareExchange(ref processing, 1, 0) != 0)
		{
			return;
		}
		try
		{
		while (true)
		{
			TextCacheKey key;
			object lockObject;
			if (pendingKeys.TryDequeue(out key))
			{
				lockObject = syncRoot;
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject, ref lockTaken);
					// EnsureDevice runs under syncRoot with the key's scale before any device or
					// resourcesCache use below.
					EnsureDevice(key.GetScale());
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockObject);
					}
				}
				int width = 0;
				int height = 0;
				GlyphAtlas atlas = new GlyphAtlas();
				// Glyphs are laid out in one row, left to right, at y = 0. For example, widths 5
				// and 7 give rectangles (0,0,5,h1) and (5,0,7,h2). The texture is then 12 wide and
				// max(h1,h2) high.
				foreach (char c in GetNonControlChars())
				{
					Size size = GetRenderContext().MeasureString(key.IsAntialiased() ? RenderTextRenderingHint.ClearType : RenderTextRenderingHint.Auto, c.ToString(), key.GetFont());
					width += size.Width;
					height = Math.Max(height, size.Height);
					atlas.GlyphRects.Add(c, new System.Drawing.Rectangle(width - size.Width, 0, size.Width, size.Height));
				}
				SharpDX.Direct3D11.Device d3dDevice = device;
				// A single BGRA texture that can be both a Direct2D render target and a shader
				// resource, sized to the measured row of glyphs.
				Texture2DDescription desc = new Texture2DDescription
				{
					Height = height,
					Width = width,
					ArraySize = 1,
					MipLevels = 1,
					Format = Format.B8G8R8A8_UNorm,
					SampleDescription = 
					{
						Count = 1,
						Quality = 0
					},
					Usage = ResourceUsage.Default,
					OptionFlags = ResourceOptionFlags.Shared,
					BindFlags = (BindFlags.ShaderResource | BindFlags.RenderTarget),
					CpuAccessFlags = CpuAccessFlags.None
				};
				atlas.SetAtlasTexture(new SharpDX.Direct3D11.Texture2D(d3dDevice, desc));
				// Direct2D draws into the texture through its DXGI surface, at 96 DPI with
				// premultiplied alpha.
				Surface surface = atlas.AtlasTexture().QueryInterface<Surface>();
				Direct2DResourcesCache direct2DResourcesCache = resourcesCache;
				SharpDX.Direct2D1.RenderTargetProperties renderTargetProperties = new SharpDX.Direct2D1.RenderTargetProperties
				{
					Type = SharpDX.Direct2D1.RenderTargetType.Default,
					PixelFormat = new SharpDX.Direct2D1.PixelFormat(Format.Unknown, SharpDX.Direct2D1.AlphaMode.Premultiplied),
					DpiX = 96f,
					DpiY = 96f,
					Usage = SharpDX.Direct2D1.RenderTargetUsage.None,
					MinLevel = SharpDX.Direct2D1.FeatureLevel.Level_DEFAULT
				};
				using RenderTarget renderTarget = new RenderTarget(direct2DResourcesCache.D2DFactory, surface, renderTargetProperties);
				// The shared text renderer is pointed at this atlas target, so every glyph below
				// is drawn into the texture.
				GetRenderContext().UpdateRenderTarget(renderTarget);
				foreach (var item in atlas.GlyphRects)
				{
					item.Deconstruct(out var glyph, out var bounds);
					renderTarget.TextAntialiasMode = (key.IsAntialiased() ? SharpDX.Direct2D1.TextAntialiasMode.Grayscale : SharpDX.Direct2D1.TextAntialiasMode.Aliased);
					GetRenderContext().DrawString(glyph.ToString(), key.GetFont(), resourcesCache.GetBrush(System.Drawing.Color.Black), bounds, null);
				}
				lockObject = syncRoot;
				lockTaken = false;
				try
				{
					Monitor.Enter(lockObject, ref lockTaken);
					// The finished atlas replaces the placeholder under the lock, so readers see
					// either the empty placeholder or the complete atlas. The continue still
					// passes through the finally, which releases the lock.
					atlases[key] = atlas;
					continue;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			// The flag is cleared first and the queue checked after. A key enqueued after the last
			// TryDequeue but before the reset would otherwise wait until some later key started a
			// worker.
			processing = 0;
			if (!pendingKeys.IsEmpty)
			{
				Task.Run(ProcessQueue);
			}
			break;
		}
		}
		catch
		{
			// On failure the flag is cleared and any remaining keys get a new worker before the
			// exception is rethrown. The failed key keeps its empty placeholder, so
			// GetOrCreateEntry keeps returning null for it.
			processing = 0;
			if (!pendingKeys.IsEmpty)
			{
				Task.Run(ProcessQueue);
			}
			throw;
		}
	}

	private IEnumerable<char> GetNonControlChars()
	{
		// An int counter is used so the loop can end after 65535; a ushort counter would wrap
		// around and never stop.
		for (int i = 0; i <= ushort.MaxValue; i++)
		{
			char c = Convert.ToChar(i);
			if (!char.IsControl(c))
			{
				yield return c;
			}
		}
	}
}

internal struct TextCacheKey
{
	private readonly bool antialiased;

	private readonly string familyName;

	private readonly float fontSize;

	private readonly System.Drawing.FontStyle fontStyle;

	private readonly double scale;

	private readonly BRARIVIA.Rendering.Tools.RenderFont font;

	public TextCacheKey(bool antialiased, BRARIVIA.Rendering.Tools.RenderFont font, double scale)
	{
		this.antialiased = antialiased;
		familyName = font.FontFamily;
		fontSize = font.Size;
		fontStyle = font.Style;
		this.scale = scale;
		this.font = font;
	}

	public readonly bool IsAntialiased()
	{
		return antialiased;
	}

	public readonly string GetFamilyName()
	{
		return familyName;
	}

	public readonly float GetFontSize()
	{
		return fontSize;
	}

	public readonly System.Drawing.FontStyle GetFontStyle()
	{
		return fontStyle;
	}

	public readonly double GetScale()
	{
		return scale;
	}

	public readonly BRARIVIA.Rendering.Tools.RenderFont GetFont()
	{
		return font;
	}

	/// <summary>
	/// Equality covers antialiasing, family name, size, style and scale, but not the RenderFont
	/// reference. Two keys with equal values share one atlas, drawn with the font of whichever key
	/// was queued first.
	/// </summary>
	public bool IsEqualTo(TextCacheKey other)
	{
		if (IsAntialiased() == other.IsAntialiased() && GetFamilyName() == other.GetFamilyName() && GetFontSize().Equals(other.GetFontSize()) && GetFontStyle() == other.GetFontStyle())
		{
			return GetScale().Equals(other.GetScale());
		}
		return false;
	}

	public override bool Equals(object obj)
	{
		return obj is TextCacheKey && IsEqualTo((TextCacheKey)obj);
	}

	public override int GetHashCode()
	{
		// Combines the same fields as IsEqualTo with the multiplier 397, so equal keys hash
		// equally. In an unchecked context the products wrap on overflow.
		return (((((((IsAntialiased().GetHashCode() * 397) ^ ((GetFamilyName() != null) ? GetFamilyName().GetHashCode() : 0)) * 397) ^ GetFontSize().GetHashCode()) * 397) ^ (int)GetFontStyle()) * 397) ^ GetScale().GetHashCode();
	}
}

namespace BRARIVIA.Rendering.SharpDX
{
    public static class Direct2DExtensions
    {
        public static void SaveToFile(this BitmapRenderTarget rt, string fileName = null)
        {
            if (fileName == null)
            {
                // Without a name, the file is written relative to the current directory. The name
                // uses the local time as a Windows file time.
                fileName = $"RenderHostSnapshot_{DateTime.Now.ToFileTime()}.png";
            }

            // The device context is queried only to reach its Direct2D device, which the WIC
            // ImageEncoder needs to read the GPU bitmap.
            global::SharpDX.Direct2D1.DeviceContext dc = rt.QueryInterface<global::SharpDX.Direct2D1.DeviceContext>();
            global::SharpDX.Direct2D1.Bitmap bitmap = rt.Bitmap;
            using ImagingFactory2 iFactory = new ImagingFactory2();
            using WICStream wicStream = new WICStream(iFactory, fileName, global::SharpDX.IO.NativeFileAccess.Write);
            using PngBitmapEncoder pngEncoder = new PngBitmapEncoder(iFactory);
            pngEncoder.Initialize(wicStream);
            using BitmapFrameEncode encodeFrame = new BitmapFrameEncode(pngEncoder);
            encodeFrame.Initialize();

            int width = bitmap.PixelSize.Width;
            int height = bitmap.PixelSize.Height;

            encodeFrame.SetSize(width, height);

            // The frame is declared as 32-bit premultiplied BGRA, the layout Direct2D bitmaps
            // commonly use.
            Guid pixelFormat = global::SharpDX.WIC.PixelFormat.Format32bppPBGRA;
            encodeFrame.SetPixelFormat(ref pixelFormat);

            using ImageEncoder imageEncoder = new ImageEncoder(iFactory, dc.Device);

            ImageParameters imageEncodeParams = new ImageParameters(
                bitmap.PixelFormat,
                96.0f,
                96.0f,
                0.0f,
                0.0f,
                width,
                height
            );

            imageEncoder.WriteFrame(bitmap, encodeFrame, imageEncodeParams);

            // The frame must be committed before the encoder, or the PNG stream is left
            // incomplete.
            encodeFrame.Commit();
            pngEncoder.Commit();
        }
    }
}
