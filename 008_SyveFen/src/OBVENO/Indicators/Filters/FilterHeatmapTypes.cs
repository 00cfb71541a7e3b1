using BRARIVIA.Rendering.Heatmap;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A heatmap type setting that can be switched on and off.
    /// </summary>
    public class FilterHeatmapTypes : FilterBase<FilterHeatmapTypes, HeatmapTypes>
    {
        public FilterHeatmapTypes()
        {
        }

        public FilterHeatmapTypes(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }

        public FilterHeatmapTypes(string name)
            : this(name, false)
        {
        }

        public FilterHeatmapTypes(string name, bool hideEnabled)
            : base(name, hideEnabled)
        {
        }
    }
}
