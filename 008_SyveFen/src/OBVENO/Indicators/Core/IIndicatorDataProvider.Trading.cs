namespace OBVENO.Indicators
{
    public partial interface IIndicatorDataProvider
    {
        /// <summary>
        /// The chart's trading; none where the chart does not trade.
        /// </summary>
        ITradingManager TradingManager => null;
    }
}
