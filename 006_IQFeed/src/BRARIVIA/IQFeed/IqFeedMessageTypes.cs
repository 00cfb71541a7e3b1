namespace BRARIVIA.IQFeed
{
    public enum IqFeedMessageTypes
    {
        /// <summary>
        /// Стакан.
        /// </summary>
        MarketDepth,

        /// <summary>
        /// Level1-данные.
        /// </summary>
        Level1,

        /// <summary>
        /// Исторические данные.
        /// </summary>
        LookupData,

        /// <summary>
        /// The last three kinds carry no data payload in IqFeedMessage, which holds only its type.
        /// </summary>
        SearchSecurities,

        Connected,

        Disconnected
    }
}
