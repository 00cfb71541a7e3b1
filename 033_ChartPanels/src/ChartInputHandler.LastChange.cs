using static SyveFen.Chartingg.ChartControl;

public sealed partial class ChartInputHandler
{
    private ChartChangedArgs lastChange;

    /// <summary>
    /// The last change this handler reported to the chart; the renderer picks its redraw pass by it.
    /// </summary>
    public ChartChangedArgs GetLastChange()
    {
        return lastChange;
    }
}
