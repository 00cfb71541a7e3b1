/*
 * Signed-byte wire form of the instrument types: -1 and 0–10 match InstrumentTypes from Unknown
 * through RusPerpetualFutures, and -128 means null.
 */
namespace BRARIVIA.Core.Sbe.Messages;

public enum SbeInstrumentTypes : sbyte
{
    Unknown = -1,
    UsFutures = 0,
    UsStocks = 1,
    RusFutures = 2,
    RusStocks = 3,
    RusCurrency = 4,
    Forex = 5,
    Crypto = 6,
    CryptoFutures = 7,
    EuStocks = 8,
    Indexes = 9,
    RusPerpetualFutures = 10,
    NULL_VALUE = -128
}
