using System.Drawing;

namespace OBVENO.Indicators
{
    /// <summary>
    /// Where the mouse is on the chart.
    /// </summary>
    public interface IMouseLocationInfo
    {
        Point LastPosition { get; }

        decimal PriceBelowMouse { get; }

        bool IsMouseLeave { get; }

        bool IsMovingChartUsingMouse { get; }
    }
}
