/*
 * Kinds of account value, coded as bytes 0 to 6, with 255 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum AccountValueType : byte
    {
        Balance = 0,
        BalancePower = 1,
        BlockedMargin = 2,
        Leverage = 3,
        OpenedPnl = 4,
        ClosedPnl = 5,
        Commission = 6,
        NULL_VALUE = 255
    }
}
