namespace OBVENO.Types
{
    /// <summary>
    /// Linked windows follow either live data or history.
    /// </summary>
    public enum LinkedWindowsMode
    {
        RealTime,
        Historical,
        None
    }
}
