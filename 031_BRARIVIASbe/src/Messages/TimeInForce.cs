/*
 * Time-in-force codes from 48 to 51, with 0 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum TimeInForce : byte
    {
        FILL_OR_KILL = 48,
        DAY = 49,
        GOOD_TILL_DATE = 50,
        GOOD_TILL_CANCEL = 51,
        NULL_VALUE = 0
    }
}
