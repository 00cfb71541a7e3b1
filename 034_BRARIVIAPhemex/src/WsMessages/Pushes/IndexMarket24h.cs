/*
 * Holds high, last, low and open values plus a symbol from a websocket push, bound by
 * Newtonsoft.Json through JsonProperty keys; absent keys leave 0 or null.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class IndexMarket24h
    {
        [JsonProperty("highEp")]
        public long HighEp { get; set; }

        [JsonProperty("lastEp")]
        public long LastEp { get; set; }

        [JsonProperty("lowEp")]
        public long LowEp { get; set; }

        [JsonProperty("openEp")]
        public long OpenEp { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }
    }
}
