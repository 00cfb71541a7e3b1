/*
 * Error response tagged with the ChannelError channel type, carrying the message from the msg key
 * and the code from the code key, both stored as strings.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2
{
    internal class ErrorResponse : BaseWebSocketResponse
    {
        public ErrorResponse() : base(SystemMessages.MessageChannelTypes.ChannelError)
        {
        }

        private string _message;

        [JsonProperty(PropertyName = "msg", NullValueHandling = NullValueHandling.Ignore)]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private string _errorCode;

        [JsonProperty(PropertyName = "code", NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }

        #region [ Additional information ]

        private string _rawResponse;

        /// <summary>
        /// JsonIgnore means deserialization never fills this, so it holds raw text only when code
        /// assigns it after parsing.
        /// </summary>
        [JsonIgnore]
        public string RawResponse
        {
            get { return _rawResponse; }
            set { _rawResponse = value; }
        }

        #endregion [ Additional information ]
    }
}
