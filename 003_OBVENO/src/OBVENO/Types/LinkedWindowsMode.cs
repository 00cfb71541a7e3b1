namespace OBVENO.Types
{
    /// <summary>
    /// Linked windows follow either live data or history.
    /// </summary>
    public enum LinkedWindowsMode
    {
        RealTime,
        Historical,

        // The names the chart panel, model, input and renderer (033) give the two modes: none
        // (live), or linked to history, where drawing tools are copied and ranges synchronized.
        None = RealTime,
        Linked = Historical,
        Synchronize = Historical,
        CopyForDrawingTool = Historical
    }
}
