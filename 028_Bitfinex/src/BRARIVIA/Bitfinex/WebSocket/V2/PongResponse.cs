/*
 * Pong response of the Pong channel type, read from the cid and ts keys; cid is the same key name
 * PingRequest sends. Both properties are non-nullable, so an absent key leaves 0.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2
{
    internal class PongResponse : BaseWebSocketResponse
    {
        public PongResponse() : base(SystemMessages.MessageChannelTypes.Pong)
        {
        }

        private int _cid;

        [JsonProperty(PropertyName = "cid", NullValueHandling = NullValueHandling.Ignore)]
        public int Cid
        {
            get { return _cid; }
            set { _cid = value; }
        }

        private long _ts;

        [JsonProperty(PropertyName = "ts", NullValueHandling = NullValueHandling.Ignore)]
        public long Ts
        {
            get { return _ts; }
            set { _ts = value; }
        }
    }
}
