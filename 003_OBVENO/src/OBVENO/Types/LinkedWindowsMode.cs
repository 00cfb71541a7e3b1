namespace OBVENO.Types
{
    /// <summary>
    /// Linked windows follow either live data or history.
    /// </summary>
    public enum LinkedWindowsMode
    {
        RealTime,
        Historical,

        // names the chart renderer (033) reads
        None
    }
}
