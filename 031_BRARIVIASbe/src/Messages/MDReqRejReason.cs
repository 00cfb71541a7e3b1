/*
 * Reasons a market data request can be rejected, with 255 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum MDReqRejReason : byte
    {
        UNKNOWN_SYMBOL = 0,
        INSUFFICIENT_PERMISSIONS = 1,
        UNSUPPORTED_SUBSCRIPTIONREQUESTTYPE = 2,
        NULL_VALUE = 255
    }
}
