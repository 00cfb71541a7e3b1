using System.Linq;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

namespace BRARIVIA.Rendering.SharpDX
{
    public partial class Direct2DRenderSurfaceWinForms
    {
        /// <summary>
        /// Makes what a disposed or new surface lacks: the Direct3D device, on the adapter chosen
        /// by <see cref="VideoAdapterId"/> (or <see cref="PreferredVideoAdapterId"/>, else the
        /// default one), the resource cache and the text renderer, both at the surface's DPI
        /// scales. Render targets are made later, by size.
        /// </summary>
        private void EnsureResourcesInitialized()
        {
            if (this.device == null || this.device.IsDisposed)
            {
                this.dxgiFactory ??= new global::SharpDX.DXGI.Factory1();
                Adapter adapter = this.dxgiFactory.Adapters.FirstOrDefault(this.CheckAdapterIsValid)
                    ?? this.dxgiFactory.Adapters.FirstOrDefault(a => a.Description.DeviceId == PreferredVideoAdapterId);
                this.device = adapter != null
                    ? new Device(adapter, DeviceCreationFlags.BgraSupport)
                    : new Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport);
            }

            if (this.ResourcesCache == null || this.ResourcesCache.D2DFactory == null)
            {
                this.SetResources(new Direct2DResourcesCache(this.dpiXScale, this.dpiYScale));
                this.SetTextRenderer(new TextRendererProxy(new DirectWriteTextRenderer(this.ResourcesCache.DwFactory, this.dpiXScale, this.dpiYScale)));
            }
        }
    }
}
