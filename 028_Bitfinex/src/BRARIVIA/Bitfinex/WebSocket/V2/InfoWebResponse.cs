/*
 * Info response read from the version, code and msg keys. It shares the code and msg key names
 * with ErrorResponse and differs from it by the Info channel type passed to the base and by the
 * version key. Code is kept as a string, and an absent key leaves its property null.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2
{
    internal class InfoWebResponse : BaseWebSocketResponse
    {
        public InfoWebResponse() : base(SystemMessages.MessageChannelTypes.Info)
        {
        }

        private string _version;

        [JsonProperty(PropertyName = "version", NullValueHandling = NullValueHandling.Ignore)]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _code;

        [JsonProperty(PropertyName = "code", NullValueHandling = NullValueHandling.Ignore)]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        private string _message;

        [JsonProperty(PropertyName = "msg", NullValueHandling = NullValueHandling.Ignore)]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}
