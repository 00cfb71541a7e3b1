namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart's live side as an indicator reaches it.
    /// </summary>
    public interface IOnlineDataProvider
    {
        void RedrawChart(RedrawArg arg);
    }
}
