/*
 * Order type codes from 49 to 52, with 0 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum OrdType : byte
    {
        MARKET_ORDER = 49,
        LIMIT_ORDER = 50,
        STOP_ORDER = 51,
        STOP_LIMIT_ORDER = 52,
        NULL_VALUE = 0
    }
}
