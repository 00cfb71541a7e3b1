/*
 * Binds the ticker request, response, update and converter types into one channel subscriber,
 * which reports ticker snapshots and ticker updates under their own channel types.
 */
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Ticker
{
    internal class Channel :
      ChannelSubscriber<
        RequestRaw,
        ResponseRaw,
        UpdateRaw,
        Converter>
    {
        public Channel() : base(SystemMessages.MessageChannelTypes.TickerSnapshot, SystemMessages.MessageChannelTypes.TickerUpdate)
        {
        }

        public override string ChannelName => ResourceStrings.LookupString(106668583);
    }
}
