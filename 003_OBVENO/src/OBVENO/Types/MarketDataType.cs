/*
 * Marks a market data entry as belonging to the bid or ask side.
 */
namespace OBVENO.Types
{
    public enum MarketDataType
    {
        Bid,
        Ask
    }
}
