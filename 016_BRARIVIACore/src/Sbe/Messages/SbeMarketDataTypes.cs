/*
 * Byte kinds of market data entries, from quotes and trades to session prices and open interest;
 * 255 is null.
 */
namespace BRARIVIA.Core.Sbe.Messages;

public enum SbeMarketDataTypes : byte
{
    Bid = 0,
    Offer = 1,
    Trade = 2,
    OpenPrice = 3,
    HighPrice = 4,
    LowPrice = 5,
    OpenInterest = 6,
    EmprtMarketBook = 7,
    HighBid = 8,
    LowOffer = 9,
    NULL_VALUE = 255
}
