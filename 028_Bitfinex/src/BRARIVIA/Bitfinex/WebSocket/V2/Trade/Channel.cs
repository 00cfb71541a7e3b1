/*
 * Ties the trade request, response, record and converter types into one channel subscriber.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.Trade;

internal class Channel : ChannelSubscriber<RequestRaw, ResponseRaw, UpdateRaw, Converter>
{
    /// <summary>
    /// Snapshot and update messages are tagged TradeSnapshot and TradeUpdate.
    /// </summary>
    public Channel() : base(SystemMessages.MessageChannelTypes.TradeSnapshot, SystemMessages.MessageChannelTypes.TradeUpdate)
    {
    }

    /// <summary>
    /// Uses the same lookup id as the request's second base argument.
    /// </summary>
    public override string ChannelName => ResourceStrings.LookupString(106668596);
}
