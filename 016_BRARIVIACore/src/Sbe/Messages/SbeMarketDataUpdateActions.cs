/*
 * Byte action of a market data update: new, change or delete; 255 is null.
 */
namespace BRARIVIA.Core.Sbe.Messages;

public enum SbeMarketDataUpdateActions : byte
{
    New = 0,
    Change = 1,
    Delete = 2,
    NULL_VALUE = 255
}
