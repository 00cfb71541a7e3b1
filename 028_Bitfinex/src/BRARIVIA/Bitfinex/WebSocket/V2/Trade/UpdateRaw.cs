/*
 * Holds one trade: id, millisecond timestamp, amount and price.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.Trade;

internal class UpdateRaw
{
    public long Id { get; set; }

    public long MillisecondTimeStamp { get; set; }

    public decimal Amount { get; set; }

    public decimal Price { get; set; }
}
