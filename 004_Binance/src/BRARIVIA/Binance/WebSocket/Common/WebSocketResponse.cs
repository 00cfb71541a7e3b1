/*
 * Web-socket responses: the base fixes the channel to WebSocket and stores the payload as object,
 * and the generic subclass exposes it typed.
 */
using BRARIVIA.Binance.SystemMessages;

namespace BRARIVIA.Binance.WebSocket.Common
{
    internal class WebSocketResponse : BaseResponse
    {
        protected WebSocketResponse() : base(MessageChannelTypes.WebSocket)
        {
        }

        public object Data { get; set; }
    }

    internal class WebSocketResponse<TData> : WebSocketResponse
    {
        /// <summary>
        /// Shares storage with base Data; the cast throws if that holds an object of another type.
        /// </summary>
        public new TData Data { get => (TData)base.Data; set => base.Data = value; }
    }
}
