using System;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;

namespace BRARIVIA.Rendering.SharpDX
{
    public static partial class DirectXHelper
    {
        /// <summary>
        /// True when a hardware Direct3D device that Direct2D can draw on (BGRA support) can be
        /// made, at feature level 11 when <paramref name="requireDirectX11"/>, else at level 10.
        /// </summary>
        public static bool IsDirectXRenderingSupported(bool requireDirectX11)
        {
            FeatureLevel level = requireDirectX11 ? FeatureLevel.Level_11_0 : FeatureLevel.Level_10_0;
            try
            {
                using var device = new Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport, level);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
