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
    Spot
}
