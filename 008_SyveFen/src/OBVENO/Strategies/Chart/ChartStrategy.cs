using OBVENO.Indicators;

namespace OBVENO.Strategies.Chart
{
    /// <summary>
    /// A trading strategy that runs on a chart: an indicator the chart's panels hold beside the others.
    /// </summary>
    public abstract class ChartStrategy : Indicator
    {
    }
}
