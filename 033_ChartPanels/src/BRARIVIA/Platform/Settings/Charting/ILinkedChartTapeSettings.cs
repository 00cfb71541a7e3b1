/*
 * Settings contract whose settable ParentChartId string links to a parent chart.
 */
namespace BRARIVIA.Platform.Settings.Charting
{
    public interface ILinkedChartTapeSettings
    {
        string ParentChartId { get; set; }
    }
}
