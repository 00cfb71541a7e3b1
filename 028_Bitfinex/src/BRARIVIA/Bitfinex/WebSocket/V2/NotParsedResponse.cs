/*
 * Carries a Response text and a Reason text under the NotParsedResponse channel type; both start
 * null and are plain settable properties.
 */
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2
{
    internal class NotParsedResponse : BaseWebSocketResponse
    {
        public NotParsedResponse() : base(SystemMessages.MessageChannelTypes.NotParsedResponse)
        {
        }

        private string _response;

        public string Response
        {
            get { return _response; }
            set { _response = value; }
        }

        private string _reason;

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }
    }
}
