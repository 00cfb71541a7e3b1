/*
 * Currency codes as bytes 0 to 4, with 255 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum CurrencyType : byte
    {
        USD = 0,
        EUR = 1,
        GBP = 2,
        JPY = 3,
        RUB = 4,
        NULL_VALUE = 255
    }
}
