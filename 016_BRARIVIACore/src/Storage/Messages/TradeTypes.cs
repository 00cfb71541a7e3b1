/*
 * Byte side of a stored trade, with the same values as SbeSides; 255 is null.
 */
namespace BRARIVIA.Core.Storage.Messages;

public enum TradeTypes : byte
{
    None = 0,
    Buy = 1,
    Sell = 2,
    NULL_VALUE = 255
}
