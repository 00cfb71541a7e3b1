namespace BRARIVIA.Rendering.SharpDX
{
    public sealed partial class Direct2DResourcesCache
    {
        /// <summary>
        /// A cache for a layout's own target: it shares the parent's factories and DPI scales, and
        /// leaves the factories to the parent when disposed.
        /// </summary>
        public Direct2DResourcesCache(Direct2DResourcesCache parent)
            : this(parent.DpiXScale, parent.DpiYScale, parent.D2DFactory, parent.DwFactory)
        {
        }
    }
}
