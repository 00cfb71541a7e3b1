/*
 * Classifies instruments by market and kind, covering futures, stocks, currencies, crypto,
 * options, indexes, CFDs and several continuous-futures variants.
 */
namespace OBVENO.Types
{
    public enum SymbolType
    {
        USFutures,
        USStocks,
        RUSFutures,
        RUSStocks,
        RUSCurrency,
        /// <summary>
        /// Unknown sits mid-list at value 5, so the members after it count on from 6.
        /// </summary>
        Unknown,
        Forex,
        Bitcoins,
        CryptoFutures,
        EuStocks,
        Indexes,
        RusPerpetualFutures,
        Option,
        MoexOption,
        Currency,
        CFD,
        // The kinds 033's spreads look their legs up by.
        EquityContinuousFutures,
        ContinuousFutures,
        FuturesContinuousCarryAdjusted,
        FuturesNonCommodity,
        Future,
        Index,
        Custom
    }
}
