namespace OBVENO.Indicators
{
    /// <summary>
    /// The periods a fixed profile (one profile candle over the period) can be asked for.
    /// </summary>
    public enum FixedProfilePeriods
    {
        CurrentDay,
        LastDay,
        CurrentWeek,
        LastWeek,
        CurrentMonth,
        LastMonth,
        Contract,
    }

    /// <summary>
    /// An indicator's request for the fixed profile of a period; the instrument answers it with the
    /// period's candle once that is ready.
    /// </summary>
    public class FixedProfileRequest
    {
        public FixedProfilePeriods Period { get; set; }
    }
}
