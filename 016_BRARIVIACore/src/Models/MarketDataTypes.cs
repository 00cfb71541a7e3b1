/*
 * Kind of a market data item: bid, ask or trade.
 */
namespace BRARIVIA.Core.Models;

public enum MarketDataTypes
{
    Bid,
    Ask,
    Trade
}
