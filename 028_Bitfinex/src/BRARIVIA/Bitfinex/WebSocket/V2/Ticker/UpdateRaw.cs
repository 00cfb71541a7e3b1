/*
 * Holds best bid and ask prices and sizes; null marks an absent value.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.Ticker;

internal class UpdateRaw
{
    public decimal? BestBid { get; set; }

    public decimal? BidSize { get; set; }

    public decimal? BestAsk { get; set; }

    public decimal? AskSize { get; set; }
}
