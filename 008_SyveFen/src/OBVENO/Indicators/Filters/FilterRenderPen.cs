using BRARIVIA.Rendering.Settings;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A pen setting that can be switched on and off.
    /// </summary>
    public class FilterRenderPen : FilterBase<FilterRenderPen, PenSettings>
    {
        public FilterRenderPen()
        {
        }

        public FilterRenderPen(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }

        public FilterRenderPen(string name, bool hideEnabled)
            : base(name, hideEnabled)
        {
        }
    }
}
