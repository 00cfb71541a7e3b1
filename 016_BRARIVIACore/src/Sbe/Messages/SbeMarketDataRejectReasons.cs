/*
 * Byte codes for the outcome of a market data request; 255 means no value.
 */
namespace BRARIVIA.Core.Sbe.Messages;

public enum SbeMarketDataRejectReasons : byte
{
    Success = 0,
    UnknownSymbol = 1,
    MultipleSymbols = 2,
    InsufficientPermissions = 3,
    UnsupportedMarketDataType = 4,
    SubscriptionNotExist = 5,
    InternalError = 6,
    NULL_VALUE = 255
}
