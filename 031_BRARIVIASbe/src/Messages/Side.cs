/*
 * Order side codes, 49 for buy and 50 for sell, with 0 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum Side : byte
    {
        BUY = 49,
        SELL = 50,
        NULL_VALUE = 0
    }
}
