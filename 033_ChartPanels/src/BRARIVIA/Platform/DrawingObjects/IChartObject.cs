namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// A drawing object that takes the chart's mouse-down itself (ProcessChartMouseDown) before the
    /// chart's own handling.
    /// </summary>
    public interface IChartObject
    {
    }
}
