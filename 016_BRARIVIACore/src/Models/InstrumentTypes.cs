namespace BRARIVIA.Core.Models;

/// <summary>
/// Same numbers as SbeInstrumentTypes for Unknown through RusPerpetualFutures, so changes must be
/// made in both.
/// </summary>
public enum InstrumentTypes
{
    Unknown = -1,
    UsFutures,
    UsStocks,
    RusFutures,
    RusStocks,
    RusCurrency,
    Forex,
    Crypto,
    CryptoFutures,
    EuStocks,
    Indexes,
    RusPerpetualFutures,
    Option,
    MoexOption,
    Spot,
    // The kinds the platform program converts to security types and checks (033's EntityExtensions,
    // DataFeedAdapter).
    Cash,
    Futures,
    Currency,
    CFD,
    Commodity,
    CryptoCurrency,
    Stocks,
    Bonds,
    Options,
    Future,
    Warrant,
    // The leaf kinds the instrument selection tree shows besides stocks, forex, crypto, indexes,
    // CFDs and bonds.
    Etf,
    Spread,
    Fund
}
