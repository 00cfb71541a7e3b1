using System.Drawing;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The panel indicators are drawn in; the chart tells it its window and region.
    /// </summary>
    public interface IIndicatorContainer : IContainer
    {
        void SetChartWindow(IChart chartInfo);

        void SetRenderingRegion(Rectangle region);
    }
}
