namespace SyveFen.Indicators.IndicatorsParameters
{
    /// <summary>
    /// The period of one market profile, in minutes; Custom is not a length.
    /// </summary>
    public enum MarketProfiliesPeriod
    {
        Custom = -1,
        Hourly = 60,
        Daily = 1440,
        Weekly = 10080,
        Monthly = 43200,
    }
}
