/*
 * Market data subscription kinds, coded as bytes, with 255 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum MDSubscriptionType : byte
    {
        None = 0,
        Prints = 1,
        Best = 2,
        Quotes = 4,
        NULL_VALUE = 255
    }
}
