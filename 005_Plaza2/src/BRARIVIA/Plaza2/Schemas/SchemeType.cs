#pragma warning disable CS1591

namespace BRARIVIA.Plaza2.Schemas
{
    public enum SchemeType
    {
        /// <summary>
        /// Zero is FutSession, so a default SchemeType reads as FutSession, not as Null (-2).
        /// </summary>
        FutSession = 0,
        FutSessContents = 1,
        FutCommon = 2,
        FutAllTrades = 3,
        FutDeals = 4,
        FutOrders = 5,
        FutTrades = 6,
        FutPortfolios = 7,
        FutPositions = 8,
        FutAggr5 = 9,
        FutAggr20 = 10,
        FutAggr50 = 11,
        FutMargin = 12,
        FutOrdLog = 13,
        FutOrdBook = 14,
        FutOrdInfo = 15,
        McxSecurities = 16,
        McxCommon = 17,
        McxTrades = 18,
        McxAggr = 19,
        McxCcSecurities = 20,
        McxCcCommon = 21,
        McxCcTrades = 22,
        McxCcAggr = 23,
        /// <summary>
        /// FutAggrNone is 24, placed after the Mcx entries rather than next to FutAggr5 (9).
        /// </summary>
        FutAggrNone = 24,
        OptSessContents = 25,
        // The connector's own messages, put in its queue beside the tables' records (PlazaConnector's message-type
        // constants): negative, apart from the tables' types.
        EnsureMarketDepthReplScheme = -1,
        Null = -2,
        EnsureMarketDepthSubscriber = -3,
        EnsureMarketDepthProcessorScemaSubscriptionRequest = -4,
        EnsureMarketDepthSubscriptionScema = -5,
        StreamData = -6,
        OnlineChanged = -7,
        EnsureMarketDepthReplYAMLScheme = -8,
        RouterError = -9,
        OrderError = -10,
    }
}
