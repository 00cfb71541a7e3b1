/*
 * Identifies which market data source a feed comes from.
 */
namespace OBVENO.Types
{
    public enum DataProviderType
    {
        ZenFire,
        /// <summary>
        /// Plaza is pinned to 2, so ZenFire stays 0, USAStocks becomes 3 and 1 is unused.
        /// </summary>
        Plaza = 2,
        USAStocks
    }
}
