/*
 * Tick categories: previous or new best bid and ask, and prints at buy, sell or between.
 */
namespace OBVENO.Types
{
    public enum ZenFireTickType
    {
        PrevAsk,
        PrevBid,
        PrintBetween,
        NewAsk,
        NewBid,
        PrintBuy,
        PrintSell
    }
}
