namespace OBVENO.FixServer
{
    /// <summary>Where FixServer is in its life: Start sets Starting, the listening loop Running, Stop Stopping, the loop's end Stopped.</summary>
    public enum ServerStates
    {
        Stopped,
        Starting,
        Running,
        Stopping,
    }
}
