/*
 * Actions on a market data entry: new, change or delete.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum MDUpdateAction : byte
    {
        New = 0,
        Change = 1,
        Delete = 2,
        NULL_VALUE = 255
    }
}
