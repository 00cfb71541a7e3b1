using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using BRARIVIA.Rendering.SharpDX;

internal sealed partial class GlyphCache
{
    /// <summary>
    /// Makes, once, the Direct3D device that the atlases are drawn on, the resource cache whose
    /// factory makes their render targets, and the text renderer that draws into them, at the
    /// given DPI scale.
    /// </summary>
    private void EnsureDevice(double scale)
    {
        if (device == null || device.IsDisposed)
            device = new Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport);

        resourcesCache ??= new Direct2DResourcesCache(scale, scale);

        if (GetRenderContext() == null)
            SetRenderContext(new DirectWriteTextRenderer(resourcesCache.DwFactory, scale, scale));
    }
}
