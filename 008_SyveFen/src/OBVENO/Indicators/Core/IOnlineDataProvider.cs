namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart's live side as an indicator reaches it.
    /// </summary>
    public partial interface IOnlineDataProvider
    {
        void RedrawChart(RedrawArg arg);

        bool IsNewSession(System.DateTime time, System.DateTime prevBarDate);

        bool IsNewWeek(System.DateTime time, System.DateTime prevBarDate);

        bool IsNewMonth(System.DateTime time, System.DateTime prevBarDate);
    }
}
