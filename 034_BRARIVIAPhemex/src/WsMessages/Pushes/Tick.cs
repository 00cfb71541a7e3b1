/*
 * Holds one tick that Newtonsoft.Json fills from the "tick" field of a WsIndexTickPush.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class Tick
    {
        [JsonProperty("last")]
        public long Last { get; set; }

        /// <summary>
        /// Kept as a raw integer beside Last; nothing here converts one using the other.
        /// </summary>
        [JsonProperty("scale")]
        public long Scale { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }
    }
}
