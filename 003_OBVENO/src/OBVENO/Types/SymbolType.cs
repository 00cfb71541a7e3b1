namespace OBVENO.Types
{
    /// <summary>
    /// Member numbers follow declaration order, so add new members only at the end.
    /// </summary>
    public enum SymbolType
    {
        USFutures,
        USStocks,
        RUSFutures,
        RUSStocks,
        RUSCurrency,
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
        Custom
    }
}
