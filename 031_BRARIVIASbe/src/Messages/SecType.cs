/*
 * Security type codes from 49 to 53, with 0 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum SecType : byte
    {
        Future = 49,
        Forex = 50,
        Stock = 51,
        Crypto = 52,
        CryptoFutures = 53,
        NULL_VALUE = 0
    }
}
