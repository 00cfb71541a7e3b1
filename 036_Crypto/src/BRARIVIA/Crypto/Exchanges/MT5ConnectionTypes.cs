/*
 * Lists the MT5 connection types, each with a fixed integer value.
 */
namespace BRARIVIA.Crypto.Exchanges
{
    public enum MT5ConnectionTypes
    {
        AMP = 0,
        BCS = 1,
        OpenBroker = 2,
        FXFlat = 3,
        Just2Trade = 4,
    }
}
