/*
 * Byte kind of a big-trade record: a trade side or a bid/ask change; 255 is null.
 */
namespace BRARIVIA.Core.Storage.Messages;

public enum BigTradeDataTypes : byte
{
    None = 0,
    Buy = 1,
    Sell = 2,
    PrevBid = 3,
    PrevAsk = 4,
    NewBid = 5,
    NewAsk = 6,
    NULL_VALUE = 255
}
