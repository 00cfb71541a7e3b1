/*
 * Byte side of a stored market depth level; 255 is null.
 */
namespace BRARIVIA.Core.Storage.Messages;

public enum MarketDepthTypes : byte
{
    Bid = 0,
    Ask = 1,
    NULL_VALUE = 255
}
