/*
 * Which side, if any, was the aggressor, with 255 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum AggressorSide : byte
    {
        NoAggressor = 0,
        Buy = 1,
        Sell = 2,
        NULL_VALUE = 255
    }
}
