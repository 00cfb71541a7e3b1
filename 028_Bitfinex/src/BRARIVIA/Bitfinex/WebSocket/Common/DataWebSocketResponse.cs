/*
 * Wraps a parsed payload together with the event, channel id and symbol code taken from the raw
 * response that carried it. Every value is fixed at construction.
 */
namespace BRARIVIA.Bitfinex.WebSocket.Common
{
    using SystemMessages;
    using System;
    using WebSocket.Common.Raw;

    internal class DataWebSocketResponse<T> : ChannelWebSocketResponse
    {
        private readonly T data;
        private readonly string symbolCode;

        public DataWebSocketResponse(MessageChannelTypes channelType, BaseResponseRaw response, T data) : base(channelType)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            // When T is a non-nullable value type, this comparison is always false, so only a null
            // reference or an empty nullable payload is rejected.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            Event = response.Event;
            ChanId = response.ChanId;
            // SymbolCode is virtual on BaseResponseRaw and is empty there, so a symbol appears
            // here only when a raw subclass supplies one.
            this.symbolCode = response.SymbolCode;
            this.data = data;
        }

        public T Data => this.data;

        public string SymbolCode => this.symbolCode;
    }
}
