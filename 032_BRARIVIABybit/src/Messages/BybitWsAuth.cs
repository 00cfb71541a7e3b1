/*
 * Builds the WebSocket auth request: only op and args are serialized, and args packs key, expiry
 * and signature in that fixed order.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Messages
{
    public class BybitWsAuth
    {
        [JsonProperty("op")]
        public string Operation => "auth";
        [JsonProperty("args")]
        public string[] Args => new[] { ApiKey, Expires, Signature };
        [JsonIgnore]
        public string ApiKey { get; set; }
        [JsonIgnore]
        public string Expires { get; set; }
        [JsonIgnore]
        public string Signature { get; set; }
    }
}
