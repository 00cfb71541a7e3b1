/*
 * Maps an order book push whose ask and bid levels arrive as integer arrays.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class Book
    {
        [JsonProperty("asks")]
        public long[][] Asks { get; set; }

        [JsonProperty("bids")]
        public long[][] Bids { get; set; }
    }
}
