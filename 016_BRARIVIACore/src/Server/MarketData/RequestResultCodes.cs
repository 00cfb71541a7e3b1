/*
 * Byte result of a market data request; 255 means null.
 */
namespace BRARIVIA.Core.Server.MarketData;

public enum RequestResultCodes : byte
{
    Success = 0,
    Error = 1,
    NULL_VALUE = 255
}
