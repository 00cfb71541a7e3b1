/*
 * Signed-byte logout result; -1 rejects the session token and -128 is null.
 */
namespace BRARIVIA.Core.Server.MarketData;

public enum LogoutResultCodes : sbyte
{
    Success = 0,
    WrongSessionToken = -1,
    NULL_VALUE = -128
}
