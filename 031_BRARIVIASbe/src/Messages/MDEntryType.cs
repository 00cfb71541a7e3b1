/*
 * Kinds of market data entry, coded as bytes from 48 to 57, with 0 as the null value.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum MDEntryType : byte
    {
        BID = 48,
        OFFER = 49,
        TRADE = 50,
        OPENING_PRICE = 51,
        TRADING_SESSION_HIGH_PRICE = 52,
        TRADING_SESSION_LOW_PRICE = 53,
        OPEN_INTEREST = 54,
        EMPTY_THE_BOOK = 55,
        SESSION_HIGH_BID = 56,
        SESSION_LOW_OFFER = 57,
        NULL_VALUE = 0
    }
}
