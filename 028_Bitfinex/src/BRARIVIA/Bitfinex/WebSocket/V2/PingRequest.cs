/*
 * Ping request with a cid key. Cid is a non-nullable int, so NullValueHandling.Ignore never drops
 * it, and an unset Cid serializes as 0.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2
{
    internal class PingRequest : BaseWebSocketRequest
    {
        public PingRequest() : base("ping")
        {
        }

        private int _cid;

        [JsonProperty(PropertyName = "cid", NullValueHandling = NullValueHandling.Ignore)]
        public int Cid
        {
            get { return _cid; }
            set { _cid = value; }
        }
    }
}
