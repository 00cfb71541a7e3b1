/*
 * Binds the order book request, response, update and converter types into one channel subscriber,
 * which reports book snapshots and book updates under their own channel types.
 */
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Book
{
    internal class Channel :
      ChannelSubscriber<
        RequestRaw,
        ResponseRaw,
        UpdateRaw,
        Converter>
    {
        public Channel() : base(SystemMessages.MessageChannelTypes.BookSnapshot, SystemMessages.MessageChannelTypes.BookUpdate)
        {
        }

        public override string ChannelName => ResourceStrings.LookupString(106668495);
    }
}
